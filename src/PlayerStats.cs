using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds hearts and crystals. Once isDead is set, damage, healing and crystal pickups are all
/// ignored.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    [Header("Player health")]
    [SerializeField] private int maxHp = 5; // Maximum number of hearts
    private int currentHp;

    [Header("UI hearts")]
    [SerializeField] private GameObject[] hearts; // Links the heart objects from the Inspector

    [Header("Invulnerability")]
    [SerializeField] private float invincibilityDuration = 1.0f; // 1 second of invincibility
    /// <summary>
    /// This starts at 0, so the first hit is never blocked.
    /// </summary>
    private float invincibilityEndTime;

    [Header("Collecting items")]
    private int crystalsCollected;

    private bool isDead = false; // Prevents dying a second time

    public int CurrentHp => currentHp;
    public int MaxHp => maxHp;
    public int CrystalsCollected => crystalsCollected;

    void Start()
    {
        currentHp = maxHp; // Start with full health
        isDead = false;
        UpdateHeartsUI();
    }

    // Crystal collection
    public void AddCrystal()
    {
        if (isDead == true)
        {
            return;
        }

        crystalsCollected++;
        Debug.Log($"The crystal has been assembled. Total: {crystalsCollected}");
    }

    // Healing function
    public void Heal(int amount)
    {
        if (isDead == true)
        {
            return;
        }

        currentHp = currentHp + amount;

        // Health cannot be more than "Max HP"
        if (currentHp > maxHp)
        {
            // Healing 3 at 4 of 5 HP gives 7, clamped to 5.
            currentHp = maxHp;
        }

        Debug.Log($"Cured by {amount}. HP: {currentHp}/{maxHp}");
        UpdateHeartsUI();
    }

    // A function for hitting a player (Enemies call this function)
    public void TakeDamage(int damage)
    {
        if (isDead == true)
        {
            return;
        }

        // Invulnerability check
        if (Time.time < invincibilityEndTime)
        {
            return;
        }

        // HP is not clamped and may go below zero. In that case UpdateHeartsUI hides every heart.
        currentHp = currentHp - damage;

        // The window restarts only on hits that get through. Blocked hits don't extend it, so
        // staying on spikes costs one heart per invincibilityDuration.
        invincibilityEndTime = Time.time + invincibilityDuration;
        Debug.Log($"Damage taken: {damage}. HP: {currentHp}/{maxHp}");

        UpdateHeartsUI();

        if (currentHp <= 0)
        {
            // isDead is set before Die, so a second lethal hit cannot schedule another Invoke.
            isDead = true;
            Die();
        }
    }

    // Function of updating the user interface (HP)
    void UpdateHeartsUI()
    {
        if (hearts == null)
        {
            return;
        }

        for (int i = 0; i < hearts.Length; i++)
        {
            // With currentHp 3 and 5 hearts, hearts[0..2] show and hearts[3..4] hide. Null slots
            // are skipped.
            if (hearts[i] != null)
            {
                // If the index of the heart is less than our current HP, we're showing it.
                // Otherwise, we're hiding it.
                hearts[i].SetActive(i < currentHp);
            }
        }
    }

    // Character death function
    void Die()
    {
        Debug.Log("The player has died.");

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayPlayerDeath();
            AudioManager.Instance.PlayGameOver();
        }

        HidePlayer();

        // GameOverManager is looked up here to pick the path, and again when the delay ends.
        if (Object.FindFirstObjectByType<GameOverManager>() != null)
        {
            // Invoke runs on scaled time, so with timeScale 0 neither method fires.
            Invoke("ShowGameOverScreen", 1.0f);
        }
        else
        {
            Invoke("ReloadScene", 1.5f);
        }
    }

    private void HidePlayer()
    {
        // 1. Turn off the appearance (so that the player is not visible)
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }

        // 2. Turn off management (so that the player does not move after death)
        PlayerController controller = GetComponent<PlayerController>();
        if (controller != null)
        {
            // Disabling the controller stops its Update from reading input.
            controller.enabled = false;
        }

        // 3. We disable physics (gravity) so that the player stops completely.
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // Velocity is zeroed first because a Kinematic body keeps moving at its current
            // velocity.
            rb.linearVelocity = Vector2.zero; // Stop moving
            rb.bodyType = RigidbodyType2D.Kinematic; // Stop falling
        }

        // 4. Turn off the collider
        Collider2D col = GetComponent<Collider2D>();
        if (col != null)
        {
            col.enabled = false;
        }
    }

    // A function for showing the Game Over screen (if there is one)
    void ShowGameOverScreen()
    {
        GameOverManager manager = Object.FindFirstObjectByType<GameOverManager>();

        if (manager != null)
        {
            manager.ShowGameOver();
        }
    }

    // Fallback scene reboot function (if there is no Game Over screen)
    void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
