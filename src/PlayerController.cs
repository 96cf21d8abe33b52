/*
 * Controls the player character through events rather than direct input: EventRegister subscribes
 * handlers for movement, combo attacks, skills, the ultimate, healing, carrying obstacles and
 * winning the round, and OnDestroy removes the same delegates. Handlers mostly set animator
 * parameters and spawn effects, while LauchComboAttack, LauchSkill and UltimateEffect do the hit
 * checks by overlapping shapes on the Enemy Hit Box layer and calling TakeDamage on
 * EnemyController or BomberEnemy. Health changes go out as UpdatePlayerHealth fractions, and
 * reaching zero health raises LoseRound. Carrying is a two-step cycle: Holding picks up, then
 * Throw releases.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// A threshold compared with Random.Range(0, 100) in LauchComboAttack to decide critical hits.
    /// </summary>
    private int critical;
    private int maxHealth;
    private int basicDamage;
    private int currentHealth;
    private float comboFactor;
    private float movementSpeed;

    [HideInInspector]
    public int skillIndex;
    [HideInInspector]
    public int timeCoolDown;
    public Transform obstaclePosition;

    [SerializeField]
    private GameObject ultimateEffect;
    [SerializeField]
    private Skill[] characterSkill;
    [SerializeField]
    private Character characterInfo;

    [SerializeField]
    private BoxCollider2D ultimateHitBox;
    [SerializeField]
    private CircleCollider2D comboHitBox;
    [SerializeField]
    private CircleCollider2D skillAOEHitBox;
    [SerializeField]
    private CircleCollider2D skillUniqueHitBox;

    private bool facingRight = true;
    /// <summary>
    /// True while an obstacle is carried; set by Holding and cleared by Throw or by taking damage.
    /// </summary>
    private bool holding;
    /// <summary>
    /// Combo step from 0 to 3, set in PlayerComboAttack and used as the exponent base in
    /// LauchComboAttack and as the comboEffect index.
    /// </summary>
    private int combo;
    /// <summary>
    /// The last direction from Move, applied on every physics step in FixedUpdate.
    /// </summary>
    private int horizontalDirection;
    private float lastTimeCombo;
    /// <summary>
    /// Set on winning a round or on death; once set, TakeDamage ignores all damage, and nothing in
    /// this class clears it.
    /// </summary>
    private bool invulnerable;

    private Animator animator;
    private Rigidbody2D rigidBody2D;
    private LayerMask enemyLayerHitBox;

    /// <summary>
    /// Each handler is kept in a field so OnDestroy can remove the same delegate instance it
    /// registered.
    /// </summary>
    private System.Action<object> healling;
    private System.Action<object> winRound;
    private System.Action<object> playerUltimate;
    private System.Action<object> holdingObstacle;
    private System.Action<object> playerMovement;
    private System.Action<object> playerCastSkill;
    private System.Action<object> playerComboAttack;
    
    private void Awake()
    {
        // Handlers registered next use animator and rigidBody2D, so components are cached first.
        CacheComponent();
        EventRegister();
        Initialize();
    }

    private void CacheComponent()
    {
        animator = GetComponent<Animator>();
        rigidBody2D = GetComponent<Rigidbody2D>();
    }

    private void Initialize()
    {
        critical = characterInfo.critical;
        comboFactor = characterInfo.comboFactor;
        basicDamage = characterInfo.basicDamage;
        movementSpeed = characterInfo.movementSpeed;
        // Health starts full, and maxHealth is the divisor for every health fraction sent out.
        currentHealth = maxHealth = characterInfo.health;
        enemyLayerHitBox = LayerMask.GetMask("Enemy Hit Box");
        // The player's body does not collide physically with enemy hit boxes; hits are found
        // through overlap queries instead.
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Enemy Hit Box"), true);
    }

    private void EventRegister()
    {
        winRound = (object parameter) =>
        {
            WinRound();
        };

        holdingObstacle = (object parameter) =>
        {
            Holding();
        };

        playerUltimate = (object parameter) =>
        {
            PlayerUltimate();
        };

        healling = (object parameter) =>
        {
            // Healing, movement and skill events must carry a boxed int; unboxing throws on null
            // or any other type.
            Healling((int)parameter);
        };

        playerMovement = (object parameter) =>
        {
            Move((int)parameter);
        };

        playerComboAttack = (object parameter) =>
        {
            PlayerComboAttack();
        };

        playerCastSkill = (object parameter) =>
        {
            PlayerCastSkill((int)parameter);
        };

        EventManager.Register(EventID.WinRound, winRound);
        EventManager.Register(EventID.Healling, healling);
        EventManager.Register(EventID.PlayerUltimate, playerUltimate);
        EventManager.Register(EventID.PlayerMovement, playerMovement);
        EventManager.Register(EventID.HoldingObstacle, holdingObstacle);
        EventManager.Register(EventID.PlayerCastSkill, playerCastSkill);
        EventManager.Register(EventID.PlayerComboAttack, playerComboAttack);
    }

    private void OnDestroy()
    {
        EventManager.Remove(EventID.WinRound, winRound);
        EventManager.Remove(EventID.Healling, healling);
        EventManager.Remove(EventID.PlayerUltimate, playerUltimate);
        EventManager.Remove(EventID.PlayerMovement, playerMovement);
        EventManager.Remove(EventID.HoldingObstacle, holdingObstacle);
        EventManager.Remove(EventID.PlayerCastSkill, playerCastSkill);
        EventManager.Remove(EventID.PlayerComboAttack, playerComboAttack);
    }

    private void FixedUpdate()
    {
        // Direction -1, 0 or 1 times movementSpeed: speed 5 and direction -1 give x velocity -5,
        // while y is kept so gravity is not overwritten.
        rigidBody2D.velocity = new Vector2(horizontalDirection * movementSpeed, rigidBody2D.velocity.y);
    }

    private void UltimateEffect()
    {
        SmartPool.Spawn(ultimateEffect, transform.position, Quaternion.identity);

        // Builds corners from the collider's world center and size, so the area follows the player.
        Vector2 overlapPoint1 = new Vector2(ultimateHitBox.bounds.center.x - (ultimateHitBox.size.x / 2), ultimateHitBox.bounds.center.y + (ultimateHitBox.size.y / 2));
        Vector2 overlapPoint2 = new Vector2(ultimateHitBox.bounds.center.x + (ultimateHitBox.size.x / 2), ultimateHitBox.bounds.center.y - (ultimateHitBox.size.y / 2));
        // Every collider on the Enemy Hit Box layer inside the rectangle takes 1000 damage with no
        // knockback, and EnemyController clamps it to remaining health.
        Collider2D[] hitTargets = Physics2D.OverlapAreaAll(overlapPoint1, overlapPoint2, enemyLayerHitBox);

        foreach (Collider2D target in hitTargets)
        {
            EnemyController enemy = target.gameObject.GetComponent<EnemyController>();
            if (enemy != null)
            {
                enemy.TakeDamage(1000, 0, transform.position.x, false);
            }

            BomberEnemy bomberEnemy = target.gameObject.GetComponent<BomberEnemy>();
            if (bomberEnemy != null)
            {
                bomberEnemy.TakeDamage(1000, 0, transform.position.x, false);
            }
        }
    }

    private void PlayerUltimate()
    {
        animator.SetTrigger("Ultimate");
    }

    private void PlayerComboAttack()
    {
        // Presses within 0.3 seconds of the last accepted one are dropped and leave lastTimeCombo
        // unchanged, so rapid pressing cannot skip steps.
        if (Time.time - lastTimeCombo < 0.3f)
        {
            return;
        }

        // Presses at 10.0, 10.5 and 11.0 seconds give steps 0, 1 and 2, since the first gap
        // exceeds 0.8 seconds; a later press at 12.0 resets to 0, and step 3 wraps to 0.
        if (Time.time - lastTimeCombo < 0.8f)
        {
            if (combo < 3)
            {
                combo++;
            }
            else
            {
                combo = 0;
            }
        }
        else
        {
            combo = 0;
        }

        lastTimeCombo = Time.time;
        animator.SetInteger("Combo", combo);
        animator.SetTrigger("Attack");

        // comboEffect is indexed by step, so a non-empty array needs an entry for each step
        // reached, up to index 3; null entries simply skip the effect.
        if (characterInfo.comboEffect.Length > 0)
        {
            if (characterInfo.comboEffect[combo] != null)
            {
                GameObject comboEffectSpawnner = SmartPool.Spawn(characterInfo.comboEffect[combo], transform.position, Quaternion.identity);
                // Copying the player's scale mirrors the effect to the side the player faces.
                comboEffectSpawnner.transform.localScale = transform.localScale;
            }
        }
    }

    private void Healling(int value)
    {
        // Healing stops at maxHealth: 80 of 100 healed by 30 ends at 100, not 110.
        if (currentHealth + value < maxHealth)
        {
            currentHealth += value;
        }
        else
        {
            currentHealth = maxHealth;
        }

        // Health is sent as a fraction from 0 to 1, so 100 of 100 sends 1.
        EventManager.Trigger(EventID.UpdatePlayerHealth, (float)(currentHealth) / maxHealth);
    }

    private void WinRound()
    {
        invulnerable = true;
    }

    private void CameraShake()
    {
        CameraController.shake(0.2f, 0.2f);
    }

    private void PlayerCastSkill(int index)
    {
        skillIndex = index;
        // characterSkill[index] is read before any branch, so index must lie within the array; an
        // index above 2 sets the cooldown but plays no animation or effect.
        timeCoolDown = characterSkill[index].cooldown;
        if (index == 0)
        {
            animator.SetTrigger("Unique Skill");
            GameObject skillSpawnner = SmartPool.Spawn(characterSkill[index].effect, transform.position, Quaternion.identity);
            skillSpawnner.transform.localScale = transform.localScale;
        }
        else if (index == 1)
        {
            animator.SetTrigger("AOE Skill");
            // The AOE effect keeps its own scale instead of copying the player's, and this branch
            // also plays skillAOESound.
            SmartPool.Spawn(characterSkill[index].effect, transform.position, Quaternion.identity);
            EventManager.Trigger(EventID.PlaySoundEffect, characterInfo.skillAOESound);
        }
        else if (index == 2)
        {
            animator.SetTrigger("Jump Attack");
            GameObject skillSpawnner = SmartPool.Spawn(characterSkill[index].effect, transform.position, Quaternion.identity);
            skillSpawnner.transform.localScale = transform.localScale;
        }

        // Raised for every cast, carrying this object so skillIndex and timeCoolDown can be read
        // from it.
        EventManager.Trigger(EventID.CoolDownSkill, this);
    }

    private void LauchSkill(Skills skill)
    {
        // Starts empty, so a skill matching no branch plays the miss sound and damages nothing.
        Collider2D[] hitTargets = new Collider2D[0];
        if (skill == Skills.AOESkill)
        {
            hitTargets = Physics2D.OverlapCircleAll(skillAOEHitBox.bounds.center, skillAOEHitBox.radius, enemyLayerHitBox);
        }

        if (skill == Skills.UniqueSkill)
        {
            hitTargets = Physics2D.OverlapCircleAll(skillUniqueHitBox.bounds.center, skillUniqueHitBox.radius, enemyLayerHitBox);
        }

        if (skill == Skills.JumpAttack)
        {
            // JumpAttack queries the same circle as UniqueSkill.
            hitTargets = Physics2D.OverlapCircleAll(skillUniqueHitBox.bounds.center, skillUniqueHitBox.radius, enemyLayerHitBox);
        }

        // Hit or miss depends only on overlapping colliders, including ones that carry neither
        // controller.
        if (hitTargets.Length > 0)
        {
            EventManager.Trigger(EventID.PlaySoundEffect, characterInfo.hitSoundEffect);
        }
        else
        {
            EventManager.Trigger(EventID.PlaySoundEffect, characterInfo.hitMissEffect);
        }

        foreach (Collider2D target in hitTargets)
        {
            EnemyController enemy = target.gameObject.GetComponent<EnemyController>();
            if (enemy != null)
            {
                // The Skills value cast to int picks the Skill entry for damage and knockback,
                // using the same 0 to 2 order as PlayerCastSkill.
                enemy.TakeDamage(characterSkill[(int)skill].damage, characterSkill[(int)skill].knockBack, transform.position.x, false);
            }

            BomberEnemy bomberEnemy = target.gameObject.GetComponent<BomberEnemy>();
            if (bomberEnemy != null)
            {
                bomberEnemy.TakeDamage(characterSkill[(int)skill].damage, characterSkill[(int)skill].knockBack, transform.position.x, false);
            }
        }
    }

    private void LauchComboAttack()
    {
        // Every enemy hit box inside the combo circle at the moment of the call is hit.
        Collider2D[] hitTargets = Physics2D.OverlapCircleAll(comboHitBox.bounds.center, comboHitBox.radius, enemyLayerHitBox);

        if (hitTargets.Length > 0)
        {
            EventManager.Trigger(EventID.PlaySoundEffect, characterInfo.hitSoundEffect);
        }
        else
        {
            EventManager.Trigger(EventID.PlaySoundEffect, characterInfo.hitMissEffect);
        }

        foreach (Collider2D target in hitTargets)
        {
            EnemyController enemy = target.gameObject.GetComponent<EnemyController>();
            if (enemy != null)
            {
                // Random.Range with ints returns 0 to 99 and the test is <=, so critical 20
                // succeeds on 21 of 100 outcomes; each target rolls on its own, and a critical
                // doubles basicDamage before the combo scaling.
                bool critical = Random.Range(0, 100) <= this.critical;
                int damage = (critical) ? (basicDamage * 2) : basicDamage;
                // The damage is scaled and then truncated: factor 1.5 at combo 1 gives (int)(2.25 *
                // 10) = 22.
                enemy.TakeDamage((int)(Mathf.Pow(comboFactor, combo + 1) * damage), 0, transform.position.x, critical);
                if (characterInfo.hitEffect != null)
                {
                    GameObject hitEffectSpawnner = SmartPool.Spawn(characterInfo.hitEffect, transform.position, Quaternion.identity);
                    hitEffectSpawnner.transform.localScale = transform.localScale;
                }
            }
            BomberEnemy bomberEnemy = target.gameObject.GetComponent<BomberEnemy>();
            if (bomberEnemy != null)
            {
                // Bomber enemies get the same roll and scaling as EnemyController targets.
                bool critical = Random.Range(0, 100) <= this.critical;
                int damage = (critical) ? (basicDamage * 2) : basicDamage;
                bomberEnemy.TakeDamage((int)(Mathf.Pow(comboFactor, combo + 1) * damage), 0, transform.position.x, critical);
                if (characterInfo.hitEffect != null)
                {
                    GameObject hitEffectSpawnner = SmartPool.Spawn(characterInfo.hitEffect, transform.position, Quaternion.identity);
                    hitEffectSpawnner.transform.localScale = transform.localScale;
                }
            }
        }
    }

    public void TakeDamage(int damage)
    {
        if (invulnerable)
        {
            return;
        }

        // A hit while carrying drops the obstacle: the hand-down, hold-button and status events
        // are raised and holding is cleared before health changes.
        if (holding)
        {
            EventManager.Trigger(EventID.ObstacleHandDown, null);
            EventManager.Trigger(EventID.TriggerHoldButton, false);
            EventManager.Trigger(EventID.UpdateHoldingStatus, false);
            holding = false;
            animator.SetBool("Carry", holding);
        }

        // Health floors at 0 instead of going negative: 15 health hit for 40 ends at 0.
        currentHealth = (currentHealth > damage) ? (currentHealth - damage) : 0;
        EventManager.Trigger(EventID.UpdatePlayerHealth, (float)(currentHealth) / maxHealth);
        if (currentHealth > 0)
        {
            animator.SetTrigger("Take Damage");
        }
        else
        {
            // Set before the death events, so later damage is ignored and LoseRound is raised only
            // once.
            invulnerable = true;
            animator.SetTrigger("Death");
            EventManager.Trigger(EventID.PlaySoundEffect, characterInfo.playerDead);
            EventManager.Trigger(EventID.LoseRound, null);
        }
    }

    private void Move(int direction)
    {
        horizontalDirection = direction;
        animator.SetInteger("Horizontal", horizontalDirection);

        // Direction 0 stops movement but keeps the current facing.
        if ((horizontalDirection == 1 && !facingRight) || (horizontalDirection == -1 && facingRight))
        {
            Flip();
        }
    }

    private void Flip()
    {
        facingRight = !facingRight;
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        // Negating scale x mirrors the whole hierarchy, and the spawned effects copy this scale to
        // face the same way.
        transform.localScale = scale;
    }

    private void Holding()
    {
        // The first call picks up, raising ObstacleHandUp with this player; a second call only
        // starts the Throw animation, and the release itself happens in Throw.
        if (!holding)
        {
            EventManager.Trigger(EventID.ObstacleHandUp, this);
            EventManager.Trigger(EventID.UpdateHoldingStatus, true);
            holding = true;
            animator.SetBool("Carry", holding);
        }
        else
        {
            animator.SetTrigger("Throw");
        }
    }

    private void Throw()
    {
        EventManager.Trigger(EventID.UpdateHoldingStatus, false);
        holding = false;
        animator.SetBool("Carry", holding);

        // The throw follows the facing: scale x of -1 gives direction (-1, 0, 0).
        Vector3 throwDirection = Vector3.right * transform.localScale.x;
        EventManager.Trigger(EventID.ThrowObstacle, throwDirection);
        EventManager.Trigger(EventID.TriggerHoldButton, false);
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        // Leaving an obstacle hides the hold button only when nothing is carried, so walking away
        // while holding leaves it unchanged.
        if (collider.gameObject.tag == "Obstacle" && !holding)
        {
            EventManager.Trigger(EventID.TriggerHoldButton, false);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Any object tagged Obstacle shows the hold button on entry, whether or not one is already
        // carried.
        if (collider.gameObject.tag == "Obstacle")
        {
            EventManager.Trigger(EventID.TriggerHoldButton, true);
        }
    }
}
