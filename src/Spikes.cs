/*
 * Damages the player on entry and on every physics step spent inside the trigger; the
 * invulnerability window in PlayerStats limits how often that damage lands.
 */
using UnityEngine;

public class Spikes : MonoBehaviour
{
    [Header("Damage settings")]
    [SerializeField] private int damage = 1;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        TryDamage(collision);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        TryDamage(collision);
    }

    private void TryDamage(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerStats stats = collision.GetComponent<PlayerStats>();
            if (stats == null)
            {
                // Covers a tagged collider on a child object whose PlayerStats sits on a parent.
                stats = collision.GetComponentInParent<PlayerStats>();
            }

            if (stats != null)
            {
                stats.TakeDamage(damage);
            }
        }
    }
}
