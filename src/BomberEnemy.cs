using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flying enemy: follows the player's x and drops its bomb every attackSpeed seconds.
/// </summary>
public class BomberEnemy : MonoBehaviour
{
    private int maxHealth;
    private int currentHealth;

    [SerializeField] private Enemy enemyInfo;
    [SerializeField] private GameObject bomb;

    [SerializeField] private Text textDamage;
    [SerializeField] private Transform healthBar;
    [SerializeField] private Animator animatorTextDamage;

    private bool alive = true;
    private bool roundLost;
    private Transform player;
    private Rigidbody2D rigidBody2D;

    private System.Action<object> loseRound;

    private void Awake()
    {
        rigidBody2D = GetComponent<Rigidbody2D>();
        maxHealth = enemyInfo.health;

        loseRound = (object parameter) =>
        {
            LoseRound();
        };

        EventManager.Register(EventID.LoseRound, loseRound);
    }

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void OnEnable()
    {
        // Runs on every pool respawn, so a despawned bomber comes back whole.
        currentHealth = maxHealth;
        alive = true;
        healthBar.localScale = Vector3.one;
        StartCoroutine("DropBomb");
    }

    private void OnDestroy()
    {
        EventManager.Remove(EventID.LoseRound, loseRound);
    }

    private void FixedUpdate()
    {
        if (alive && !roundLost)
        {
            // Slows down within one unit of the player's x instead of passing it.
            float distance = Mathf.Clamp(player.position.x - transform.position.x, -1, 1);
            rigidBody2D.velocity = new Vector2(distance * enemyInfo.movementSpeed, 0);
        }
    }

    private IEnumerator DropBomb()
    {
        while (alive && !roundLost)
        {
            yield return new WaitForSeconds(enemyInfo.attackSpeed);

            if (alive && !roundLost)
            {
                SmartPool.Spawn(bomb, transform.position, Quaternion.identity);
            }
        }
    }

    private void LoseRound()
    {
        roundLost = true;
        rigidBody2D.velocity = Vector2.zero;
    }

    public void TakeDamage(int damage, int knockBackForce, float playerPosition, bool critical)
    {
        if (!alive) return;

        // As EnemyController: the number shown is at most the health left.
        damage = (currentHealth > damage) ? damage : currentHealth;
        currentHealth -= damage;
        textDamage.text = damage.ToString();
        animatorTextDamage.SetTrigger(critical ? "Critical" : "Show");

        Vector3 healthScale = healthBar.localScale;
        healthScale.x = (float)currentHealth / maxHealth;
        healthBar.localScale = healthScale;

        int directionOffset = (playerPosition > transform.position.x) ? -1 : 1;

        if (currentHealth > 0)
        {
            if (knockBackForce != 0)
                rigidBody2D.AddForce(new Vector2(directionOffset * knockBackForce, 0));
        }
        else
        {
            alive = false;
            EventManager.Trigger(EventID.EnemyDead, transform.position);
            SmartPool.Despawn(gameObject);
        }
    }
}
