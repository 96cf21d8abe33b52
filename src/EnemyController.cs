/*
 * Drives one enemy as a small state machine stepped in FixedUpdate. Find turns it around until a
 * forward raycast sees the player, Move walks it forward, and Attack runs as a coroutine that
 * fires the attack trigger while the player stays in reach. Damage arrives through TakeDamage,
 * which updates health, the damage text and the health bar, and on death schedules Dead. OnEnable
 * resets health, physics and state so the object can be enabled again after dying, and a LoseRound
 * event parks it in Idle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour
{
    private int damage;
    private int maxHealth;
    /// <summary>
    /// Reset to maxHealth in OnEnable and never driven below zero by TakeDamage.
    /// </summary>
    private int currentHealth;
    private float attackSpeed;
    private float movementSpeed;

    [SerializeField] private Enemy enemyInfo;

    [SerializeField] private Text textDamage;
    /// <summary>
    /// Animator trigger name fired on each attack in AttackState, so each enemy can use its own
    /// attack animation.
    /// </summary>
    [SerializeField] private string keyTrigger;

    [SerializeField] private Transform healthBar;
    [SerializeField] private Transform raycastOrigin;
    [SerializeField] private Animator animatorTextDamage;

    [SerializeField] private CircleCollider2D enemyHitBox;

    /// <summary>
    /// Cleared when health reaches zero; while false, FixedUpdate and TakeDamage do nothing, and
    /// OnEnable sets it again.
    /// </summary>
    private bool alive = true;
    private bool facingRight = true;
    private Animator animator;
    private State currentState;
    private Rigidbody2D rigidBody2D;
    private LayerMask playerLayerHitBox;
    private BoxCollider2D hitBoxCollider;

    /// <summary>
    /// Kept in a field so OnDestroy can remove the same delegate instance that EventRegister added.
    /// </summary>
    System.Action<object> loseRound;
    System.Action<object> playerUltimate;

    private void Awake()
    {
        // OnEnable runs after Awake and reads hitBoxCollider, rigidBody2D and maxHealth, so
        // caching and Initialize must happen here first.
        CacheComponent();
        EventRegister();
        Initialize();
    }

    private void FixedUpdate()
    {
        if (alive)
        {
            // Attack and Idle have no case: Attack is run by the AttackState coroutine, and in
            // Idle nothing happens each step.
            switch (currentState)
            {
                case State.Find:
                    FindState();
                    break;
                case State.Move:
                    MoveState();
                    break;
            }
        }
    }

    private void FindState()
    {
        // Looks 30 units ahead in the facing direction; while nothing is there, Flip runs every
        // physics step, so the enemy alternates sides while scanning.
        if (FindPlayer(30).collider != null)
        {
            animator.SetBool("Walk", true);
            currentState = State.Move;
        }
        else
        {
            Flip();
        }
    }

    private void MoveState()
    {
        // Speed takes its sign from localScale.x: scale x of -1 and movementSpeed 2 give x
        // velocity -2, and y is kept so gravity still applies.
        rigidBody2D.velocity = new Vector2(transform.localScale.x * movementSpeed, rigidBody2D.velocity.y);

        // 1.3 units is the attack reach, the same distance AttackState keeps checking.
        RaycastHit2D hit = FindPlayer(1.3f);
        if (hit.collider != null)
        {
            animator.SetBool("Walk", false);
            // Leaving Move before starting the coroutine keeps FixedUpdate from calling MoveState
            // again, so one coroutine starts per approach.
            currentState = State.Attack;
            StartCoroutine("AttackState");
        }
    }

    private IEnumerator AttackState()
    {
        // The loop ends when the player leaves reach, which sends the enemy back to Find, or when
        // currentState is changed elsewhere, such as Idle from LoseRound; that change is only seen
        // after the current wait.
        while (currentState == State.Attack)
        {
            RaycastHit2D hit = FindPlayer(1.3f);
            if (hit.collider != null)
            {
                animator.SetTrigger(keyTrigger);
                // attackSpeed is the pause in seconds between attacks, so a larger value means
                // slower attacks.
                yield return new WaitForSeconds(attackSpeed);
            }
            else currentState = State.Find;
        }
    }

    private void EventRegister()
    {
        loseRound = (object parameter) =>
        {
            LoseRound();
        };

        EventManager.Register(EventID.LoseRound, loseRound);
    }

    private void CacheComponent()
    {
        animator = GetComponent<Animator>();
        rigidBody2D = GetComponent<Rigidbody2D>();
        hitBoxCollider = GetComponent<BoxCollider2D>();
    }

    private void Initialize()
    {
        damage = enemyInfo.damage;
        maxHealth = enemyInfo.health;
        attackSpeed = enemyInfo.attackSpeed;
        movementSpeed = enemyInfo.movementSpeed;
        playerLayerHitBox = LayerMask.GetMask("Player Hit Box");

        // Enemies pass through each other and through the layer named Block Player Wall.
        Physics2D.IgnoreLayerCollision(gameObject.layer, gameObject.layer, true);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Block Player Wall"), true);
    }

    private void OnEnable()
    {
        // Restores what TakeDamage and Dead changed, so an enemy enabled again after dying starts
        // with full health, an active body and hit box, a full health bar and the Find state.
        currentHealth = maxHealth;

        if (!hitBoxCollider.enabled)
        {
            hitBoxCollider.enabled = true;
        }

        if (rigidBody2D.isKinematic)
        {
            rigidBody2D.isKinematic = false;
        }

        if (!alive)
        {
            alive = true;
        }

        healthBar.localScale = Vector3.one;

        currentState = State.Find;
    }

    private void OnDestroy()
    {
        EventManager.Remove(EventID.LoseRound, loseRound);
    }

    private void LoseRound()
    {
        // Idle ends the AttackState loop after its current wait; Walk is cleared only for a living
        // enemy, since a dead one is already in its death animation.
        currentState = State.Idle;

        if (alive)
        {
            animator.SetBool("Walk", false);
        }
    }

    private void LauchAttack()
    {
        // The player is looked up inside the enemyHitBox circle at the moment of the call; the
        // weapon effect below spawns whether or not anything is hit.
        Collider2D hit = Physics2D.OverlapCircle(enemyHitBox.bounds.center, enemyHitBox.radius, playerLayerHitBox);

        if (enemyInfo.weaponEffect != null)
        {
            GameObject weaponEffectSpawnner = SmartPool.Spawn(enemyInfo.weaponEffect, transform.position, Quaternion.identity);
            // Copying the enemy's scale mirrors the effect to the side the enemy faces.
            weaponEffectSpawnner.transform.localScale = transform.localScale;
        }

        if (hit != null)
        {
            PlayerController player = hit.gameObject.GetComponent<PlayerController>();

            if (player != null)
            {
                // damage is the value copied from enemyInfo in Initialize.
                player.TakeDamage(damage);

                GameObject hitEffectSpawnner = SmartPool.Spawn(enemyInfo.hitEffect, transform.position, Quaternion.identity);
                hitEffectSpawnner.transform.localScale = transform.localScale;
            }
        }
    }

    private void DespawnSelf()
    {
        SmartPool.Despawn(gameObject);
    }

    public void TakeDamage(int damage, int knockBackForce, float playerPosition, bool critical)
    {
        // Hits on a dead enemy are ignored, so one death schedules Dead only once.
        if (!alive) return;

        // Damage is clamped to remaining health, so the shown number never exceeds it: with 30
        // health left, a 50-point hit shows 30 and leaves 0.
        damage = (currentHealth > damage) ? damage : currentHealth;
        currentHealth -= damage;
        textDamage.text = damage.ToString();
        if (!critical)
        {
            animatorTextDamage.SetTrigger("Show");
        }
        else
        {
            animatorTextDamage.SetTrigger("Critical");
        }

        Vector3 healthScale = healthBar.localScale;
        // The bar's width is the health fraction: 30 of 120 gives x scale 0.25.
        healthScale.x = (float)currentHealth / maxHealth;
        healthBar.localScale = healthScale;

        // Pushes away from the attacker: a player to the right gives -1, a push to the left.
        int directionOffset = (playerPosition > transform.position.x) ? -1 : 1;

        if (currentHealth > 0)
        {
            animator.SetTrigger("Take Damage");

            // A zero knockBackForce adds no force, as with combo hits and the ultimate.
            if (knockBackForce != 0)
                rigidBody2D.AddForce(new Vector2(directionOffset * knockBackForce, 0));
        }
        else
        {
            alive = false;
            // Death uses a fixed 2000 push regardless of knockBackForce, and Dead runs 0.1 seconds
            // later through Invoke.
            rigidBody2D.AddForce(new Vector2(directionOffset * 2000, 0));
            Invoke("Dead", 0.1f);
        }
    }

    private void Flip()
    {
        // Mirrors the root and sets the first two children's local scale to the same value, so the
        // object needs at least two children.
        facingRight = !facingRight;
        Vector3 scaler = transform.localScale;
        scaler.x *= -1;
        transform.localScale = scaler;
        transform.GetChild(0).localScale = scaler;
        transform.GetChild(1).localScale = scaler;
    }

    private void Dead()
    {
        // A kinematic body and a disabled box collider keep the body from moving or colliding;
        // EnemyDead carries the death position.
        rigidBody2D.isKinematic = true;
        hitBoxCollider.enabled = false;
        animator.SetTrigger("Death");

        EventManager.Trigger(EventID.EnemyDead, transform.position);
    }

    private RaycastHit2D FindPlayer(float distance)
    {
        // Casts from raycastOrigin along the facing direction taken from localScale.x, hitting
        // only the Player Hit Box layer.
        return Physics2D.Raycast(raycastOrigin.position, new Vector2(transform.localScale.x, 0), distance, playerLayerHitBox);
    }
}
