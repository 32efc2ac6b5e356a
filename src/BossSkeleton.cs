using UnityEngine;

/// <summary>
/// Takes the player's hits on its own health. Its death shows the victory screen.
/// </summary>
public class BossSkeleton : MonoBehaviour
{
    [Header("Health settings")]
    public int maxHealth = 5;

    private int currentHealth;
    private bool isDead;

    void Start()
    {
        currentHealth = maxHealth;
    }

    // Function of damage reception
    public void TakeDamage(int damageAmount)
    {
        if (isDead == true)
        {
            return;
        }

        currentHealth = currentHealth - damageAmount;
        Debug.Log("The boss has taken damage! HP remaining: " + currentHealth);

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    // Boss death function
    private void Die()
    {
        isDead = true;

        Debug.Log("The boss is dead!");

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySkeletonDeath();
        }

        VictoryManager victory = Object.FindFirstObjectByType<VictoryManager>();

        if (victory != null)
        {
            victory.ShowVictory();
        }
    }
}
