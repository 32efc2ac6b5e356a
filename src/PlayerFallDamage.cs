/*
 * Sets a flag once downward velocity reaches dangerousFallSpeed, then spends it on the next
 * collision as one PlayerHealth.TakeDamage call.
 */
using UnityEngine;

public class PlayerFallDamage : MonoBehaviour
{
    Rigidbody2D rb;
    PlayerHealth healthScript;

    public float dangerousFallSpeed = -15f;
    private bool isFallingFast = false;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        healthScript = GetComponent<PlayerHealth>();
    }

    void Update()
    {
        // Falling speed is negative, so -20 meets the -15 threshold and -10 does not.
        if (rb.linearVelocity.y <= dangerousFallSpeed)
        {
            isFallingFast = true;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (isFallingFast == true)
        {
            healthScript.TakeDamage();
            isFallingFast = false;
        }
    }
}
