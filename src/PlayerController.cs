using UnityEngine;

/// <summary>
/// Reads input every frame and writes the Rigidbody2D velocity directly. Update samples ground and
/// ladder state first, so every handler sees the same frame's state.
/// </summary>
public class PlayerController : MonoBehaviour
{
    [Header("Ground and Jumps")]
    public Transform groundCheck;
    public LayerMask groundLayer;
    private bool isGrounded;
    private bool wasGrounded;

    [Header("Staircase")]
    public LayerMask ladderLayer;
    private bool isClimbing;
    private bool isTouchingLadder;
    private float highestPoint;


    [Header("Movement")]
    public float moveSpeed = 5f;
    public float jumpForce = 13f;
    public float groundCheckRadius = 0.2f;
    public float climbSpeed = 4f;
    public float ladderCheckRadius = 0.5f;

    [Header("Gravity")]
    public float normalGravity = 3f;

    [Header("Fall damage")]
    public float safeFallDistance = 4f;

    [Header("Attack")]
    public Transform attackPoint;
    public float attackRange = 0.5f;
    public int attackDamage = 1;
    public float attackCooldown = 0.4f;
    public float attackAnimDuration = 0.4f;
    public LayerMask enemyLayer;

    [Header("Debugging")]
    public bool showLogs = false;
    private int facingDirection = 1;
    private float nextAttackTime;
    private float attackVisualEndTime;

    private Rigidbody2D rb;
    private Animator anim;
    private SpriteRenderer sr;
    private PlayerStats stats;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
        stats = GetComponent<PlayerStats>();

        rb.gravityScale = normalGravity;
        highestPoint = transform.position.y;

        if (groundCheck == null)
        {
            Debug.LogError("ERROR: not assigned GroundCheck!");
        }

        if (attackPoint == null)
        {
            Debug.LogError("ERROR: not assigned AttackPoint!");
        }
    }


    void Update()
    {
        // This must run first. It copies isGrounded into wasGrounded, and HandleFallDamage relies
        // on that to detect the landing frame.
        CheckSurroundings();

        HandleMovement();
        HandleJumping();
        HandleLadder();
        HandleFallDamage();
        HandleAttack();
    }


    // Checking the ground with OverlapCircle instead of collisions.
    // This works more reliably for platforms, where the player walks on the edge.
    void CheckSurroundings()
    {
        // wasGrounded keeps last frame's value. Without a groundCheck, isGrounded stays false, so
        // jumps and landings never register.
        wasGrounded = isGrounded;

        if (groundCheck != null)
        {
            isGrounded = Physics2D.OverlapCircle(groundCheck.position, groundCheckRadius, groundLayer);
        }

        // The ladder is sampled around the transform's centre rather than around groundCheck.
        isTouchingLadder = Physics2D.OverlapCircle(transform.position, ladderCheckRadius, ladderLayer);
    }

    // Horizontal movement and turning to face a certain direction
    void HandleMovement()
    {
        float moveInput = Input.GetAxisRaw("Horizontal");

        // Only x is overwritten. Keeping y leaves vertical speed to gravity, jumps and climbing.
        rb.linearVelocity = new Vector2(moveInput * moveSpeed, rb.linearVelocity.y);

        // Zero input leaves facingDirection unchanged, so the player keeps facing the last
        // direction pressed.
        if (moveInput > 0)
        {
            facingDirection = 1;
        }
        else if (moveInput < 0)
        {
            facingDirection = -1;
        }

        // Turning the sprite
        // During the attack, we keep the facing direction of attack for some time
        if (Time.time < attackVisualEndTime)
        {
            // For attackAnimDuration seconds after an attack the flip rule is inverted, so flipX
            // is true while facing right.
            sr.flipX = (facingDirection == 1);
        }
        else
        {
            sr.flipX = (facingDirection == -1);
        }

        if (anim != null)
        {
            anim.SetFloat("speed", Mathf.Abs(moveInput));
        }
    }

    // Only jump from the ground and when not climbing.
    // This prevents jumping when exiting the staircase by the top or bottom.
    void HandleJumping()
    {
        if (Input.GetButtonDown("Jump"))
        {
            if (showLogs)
            {
                Debug.Log($"Jump pressed. isGrounded={isGrounded}, isClimbing={isClimbing}");
            }

            if (isGrounded == true && isClimbing == false)
            {
                // The jump sets y velocity outright, so jump height does not depend on the current
                // fall speed.
                rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpForce);

                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayPlayerJump();
                }
            }
        }
    }

    // Staircase climbing.
    // When the player is on the ladder and presses up or down, they climb.
    void HandleLadder()
    {
        float vertical = Input.GetAxisRaw("Vertical");

        // Climbing starts only with vertical input above 0.1 on a ladder. It then lasts until the
        // ladder is left, and with gravity at 0 no input holds the player in place.
        if (isTouchingLadder == true && Mathf.Abs(vertical) > 0.1f)
        {
            isClimbing = true;
        }

        if (isTouchingLadder == false)
        {
            isClimbing = false;
        }

        if (isClimbing == true)
        {
            rb.gravityScale = 0f;
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, vertical * climbSpeed);
        }
        else
        {
            rb.gravityScale = normalGravity;
        }
    }

    // Fall damage.
    // We store the highest point reached while the player is in the air.
    // When the player lands, the fall height is calculated. If it exceeds the safe value, we hit them.
    void HandleFallDamage()
    {
        if (isClimbing == true)
        {
            // While climbing, the reference height follows the player. A climb down never counts
            // as a fall, and a fall is measured from where the ladder was left.
            highestPoint = transform.position.y;
            return;
        }

        // This tracks the jump's apex. Jumping from y=0, peaking at 3 and landing at -2 gives a
        // fall of 5, which exceeds 4 and costs one heart.
        if (isGrounded == false && transform.position.y > highestPoint)
        {
            highestPoint = transform.position.y;
        }

        if (isGrounded == true && wasGrounded == false)
        {
            float fallDistance = highestPoint - transform.position.y;

            // The damage is always 1 whatever the height, and it still passes through PlayerStats
            // invincibility.
            if (fallDistance > safeFallDistance && stats != null)
            {
                Debug.Log("Fall damage: " + fallDistance);
                stats.TakeDamage(1);
            }

            // The next fall is measured from the new ground height.
            highestPoint = transform.position.y;
        }
    }

    // Player's attack.
    // We use custom logic OverlapCircle, so that we can:
    // 1) set the cooldown between attacks
    // 2) Hold the "attack" mode until the end of the animation.
    void HandleAttack()
    {
        if (Input.GetButtonDown("Fire1") == true && Time.time >= nextAttackTime)
        {
            // With the defaults (0.4 and 0.4), the next attack becomes possible exactly as the
            // inverted flip ends.
            nextAttackTime = Time.time + attackCooldown;
            attackVisualEndTime = Time.time + attackAnimDuration;

            if (anim != null)
            {
                anim.SetTrigger("attack");
            }

            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayPlayerAttack();
            }

            // The attack point is mirrored to the side the player is facing
            float normalOffset = Mathf.Abs(attackPoint.localPosition.x);
            // attackPoint must be assigned, since Start only logs its absence. Its local x is used
            // unsigned, so it may sit on either side: local x -0.6 while facing left attacks at x
            // - 0.6.
            Vector2 attackPos = new Vector2(transform.position.x + (facingDirection * normalOffset), attackPoint.position.y);

            if (showLogs)
            {
                Debug.Log($"Attack! facing={facingDirection}, pos={attackPos}");
            }

            // Hit the area around attackPos.
            // We check different types of enemies:
            // Regular Skeleton and Boss Skeleton.
            Collider2D[] hitEnemies = Physics2D.OverlapCircleAll(attackPos, attackRange, enemyLayer);

            // Each collider found counts on its own, so an object with two colliders in range
            // takes damage twice.
            foreach (Collider2D enemy in hitEnemies)
            {
                SkeletonEnemy skeleton = enemy.GetComponent<SkeletonEnemy>();

                if (skeleton != null)
                {
                    skeleton.TakeDamage(attackDamage);

                    if (showLogs)
                    {
                        Debug.Log("Hit the mark!");
                    }
                }

                // A collider carrying both components is damaged by each of them.
                BossSkeleton boss = enemy.GetComponent<BossSkeleton>();

                if (boss != null)
                {
                    boss.TakeDamage(attackDamage);

                    if (showLogs)
                    {
                        Debug.Log("I've got the boss!");
                    }
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Ground check zone
        if (groundCheck != null)
        {
            Gizmos.color = isGrounded ? Color.green : Color.red;
            Gizmos.DrawWireSphere(groundCheck.position, groundCheckRadius);
        }

        // Zone of attack, taking into account the flip of the sprite
        if (attackPoint != null)
        {
            // The point is the same as the one calculated upon attack
            float normalOffset = Mathf.Abs(attackPoint.localPosition.x);

            // The side is read from the sprite flip. facingDirection is the fallback when no
            // renderer is found.
            int dir = facingDirection;
            if (sr == null)
            {
                sr = GetComponent<SpriteRenderer>();
            }

            if (sr != null)
            {
                dir = sr.flipX ? -1 : 1;
            }

            Vector3 attackPos = new Vector3(
            transform.position.x + (dir * normalOffset),
                attackPoint.position.y,
                attackPoint.position.z
            );

            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(attackPos, attackRange);

        }
    }
}
