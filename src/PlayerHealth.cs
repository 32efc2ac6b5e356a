/*
 * Counts down hit points, hides one heart per hit, and reloads the active scene by name once
 * health reaches zero; trap triggers are one damage source.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerHealth : MonoBehaviour
{
    public int maxHealth = 3;
    private int currentHealth;
    public GameObject[] hearts;

    private void Start()
    {
        currentHealth = maxHealth;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Trap") == true)
        {
            TakeDamage();
        }
    }

    public void TakeDamage()
    {
        currentHealth--;

        // Skips hiding a heart when health went negative or the hearts array is shorter than
        // maxHealth.
        if (currentHealth >= 0 && currentHealth < hearts.Length)
        {
            hearts[currentHealth].SetActive(false);
        }

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    void Die()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
