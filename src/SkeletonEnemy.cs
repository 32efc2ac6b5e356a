using System.Collections;
using UnityEngine;

/// <summary>
/// Patrols between TurnPoint triggers, faces the player within sightRange and attacks within
/// attackRange. Attacks are checked only inside sight, so an attackRange above sightRange has no
/// effect beyond it.
/// </summary>
public class SkeletonEnemy : MonoBehaviour
{
    [Header("Patrol settings")]
    public float speed = 2f;

    [Header("Vision and Attack Settings")]
    public float sightRange = 4f; // How close should the player be to start an attack?
    public float attackRange = 2.5f; // How close should the player be to hit?
    public float attackCooldown = 1.5f; // Pause between hits
    public float damageDelay = 0.5f; // Delay of damage

    public int attackDamage = 1; // Damage (in hearts)

    [Header("Health settings")]
    public int maxHealth = 3;

    [Header("Animation of Death")]
    public float deathAnimLength = 1.3f; // Animation of death

    private float nextAttackTime;
    private int currentHealth;

    private int direction = 1;
    private Rigidbody2D rb;
    private Animator anim;
    private SpriteRenderer sr;
    private Transform player;

    private bool isDead;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();

        currentHealth = maxHealth;

        // The player is found once, by tag. Without one, the skeleton neither patrols nor attacks.
        GameObject p = GameObject.FindGameObjectWithTag("Player");
        if (p != null)
        {
            player = p.transform;
        }
    }

    void Update()
    {
        if (player == null || isDead == true)
        {
            return;
        }

        // Check the distance to the player
        float distance = Vector2.Distance(transform.position, player.position);

        // In sight, x velocity is zeroed every frame. FixedUpdate only patrols beyond sightRange,
        // so the two never set x in the same state.
        if (distance <= sightRange)
        {
            // 1. Stop the movement
            rb.linearVelocity = new Vector2(0, rb.linearVelocity.y);

            // 2. Turn towards the player
            if (player.position.x > transform.position.x)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }

            // Facing updates every frame in sight, so the skeleton turns when the player jumps
            // over it.
            sr.flipX = (direction == -1);

            // 3. Check the distance to attack
            if (distance <= attackRange)
            {
                // Animation of the attack
                if (anim != null)
                {
                    anim.SetBool("isAttacking", true);
                }

                // Check the cooldown to cause the next attack
                if (Time.time >= nextAttackTime)
                {
                    // The cooldown starts at the swing, not at the hit. With 1.5 s cooldown and
                    // 0.5 s delay, hits land at most every 1.5 s.
                    nextAttackTime = Time.time + attackCooldown;
                    // If damageDelay exceeds attackCooldown, several delayed hits can be pending
                    // at once.
                    StartCoroutine(DealDamageWithDelay());
                }
            }
            else
            {
                // Turn off the attack animation if we've gone far away
                if (anim != null)
                {
                    anim.SetBool("isAttacking", false);
                }
            }
        }
        else
        {
            // If the player is far away, turn off the animation so as not to hit the air
            if (anim != null)
            {
                anim.SetBool("isAttacking", false);
            }
        }
    }

    void FixedUpdate()
    {
        // If we don't see the player, we keep patrolling.
        if (player != null)
        {
            float distance = Vector2.Distance(transform.position, player.position);

            if (distance > sightRange && isDead == false)
            {
                // After the player leaves sight, patrol resumes in whatever direction the skeleton
                // last faced the player.
                rb.linearVelocity = new Vector2(direction * speed, rb.linearVelocity.y);
            }
        }
    }

    // Damage delay coroutine
    IEnumerator DealDamageWithDelay()
    {
        // Wait a little to hit strictly in the middle of the animation
        yield return new WaitForSeconds(damageDelay);

        // Make sure that the enemy is alive and the player still gets into it.
        if (isDead == false && player != null)
        {
            // Distance is rechecked after the delay, so stepping out of range dodges the hit.
            // PlayerStats invincibility may still absorb it.
            float distance = Vector2.Distance(transform.position, player.position);

            if (distance <= attackRange)
            {
                PlayerStats stats = player.GetComponent<PlayerStats>();
                if (stats != null)
                {
                    // We pass to TakeDamage how many damage points to deal
                    stats.TakeDamage(attackDamage);
                    Debug.Log("The skeleton has dealt damage!");

                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlaySkeletonAttack();
                    }
                }
            }
            else
            {
                // If the player managed to back off during this pause, the attack was dodged
                Debug.Log("The player managed to dodge the shot!");
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("TurnPoint") && isDead == false)
        {
            // Each trigger entry flips once, so touching two TurnPoints at once flips twice.
            direction *= -1;
            sr.flipX = (direction == -1);
        }
    }

    // Function of damage reception
    public void TakeDamage(int damageAmount)
    {
        if (isDead == true)
        {
            return;
        }

        // Overkill leaves health negative. Die still runs only once.
        currentHealth = currentHealth - damageAmount;
        Debug.Log("The skeleton has taken damage! HP remaining: " + currentHealth);

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    // Skeleton Death Function
    private void Die()
    {
        if (isDead == true)
        {
            return;
        }

        isDead = true;

        Debug.Log("The skeleton is dead!");

        // Play the death sound
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySkeletonDeath();
        }

        // Launch the death animation
        if (anim != null)
        {
            anim.SetBool("isAttacking", false);
            anim.SetTrigger("death");
        }

        // We turn off the collision and physics so that the body no longer interacts with anything.
        rb.linearVelocity = Vector2.zero;
        GetComponent<Collider2D>().enabled = false;
        // Velocity was zeroed above because a Kinematic body keeps its current velocity.
        rb.bodyType = RigidbodyType2D.Kinematic;

        // Stopping all coroutines and starting a deletion countdown
        StopAllCoroutines();
        // StopAllCoroutines above cancels any pending DealDamageWithDelay. It must come before
        // this timer starts, or it would cancel the timer too.
        StartCoroutine(FreezeAndDestroy());
    }

    // Coroutine for freezing and deletion
    IEnumerator FreezeAndDestroy()
    {
        // 1. Wait until the animation has come to an end (95% of the total animation time).
        yield return new WaitForSeconds(deathAnimLength * 0.95f);

        // 2. Freezing the animation exactly on the last frame
        if (anim != null)
        {
            // The freeze happens at 1.3 × 0.95 = 1.235 s. With the 0.7 s hold, the object is
            // removed about 1.94 s after death, in scaled time.
            anim.speed = 0f; // Freeze
        }

        // 3. Let the dead skeleton hang in this pose for another 0.7 seconds.
        yield return new WaitForSeconds(0.7f);

        // 4. Delete from the level
        Destroy(gameObject);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, sightRange);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackRange);
    }
}
