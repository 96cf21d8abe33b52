/*
 * A throwable obstacle the player can lift, put down or throw, driven by EventManager events
 * instead of direct calls. Trigger enter and exit with the player's Holding-layer sensor keep
 * inReach current. ObstacleHandUp lifts only a box in reach and parents it to the player, while
 * Throw and ObstacleHandDown act only on the held one. A thrown box deals damage to enemies it
 * touches and plays its Destroy animation on hitting Ground. OnEnable resets all state for pooled
 * reuse and starts a 15-second lifetime that ends in the same animation.
 */
using System.Collections;
using UnityEngine;


public class MailBox : MonoBehaviour {

    private bool hasThrow;
    private bool held;
    private bool inReach;
    private float timeLife;
    private Animator animator;
    private Rigidbody2D rigidBody2D;
    private SpriteRenderer spriteRenderer;

    private void Awake() {
        animator = GetComponent<Animator>();
        rigidBody2D = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        
        // These are layer-pair settings, so they hold for every object on this layer, not only
        // this box.
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Skill Box"), true);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Enemy Hit Box"), true);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Player Hit Box"), true);
    }

    private void Start() {
        // Every MailBox hears each event: only the one in the player's reach is lifted, and only
        // the held one is thrown or put down.
        obstacleHandDown = parameter => ObstacleHandDown();
        // The payload must be a boxed Vector3; Throw scales it by 1000, so (1, 0.5, 0) pushes with
        // (1000, 500, 0).
        throwObstacle = parameter => Throw((Vector3)parameter);
        obstacleHandUp = parameter => ObstacleHandUp((PlayerController)parameter);

        // Every box hears each event; the inReach and held checks in the handlers pick which box
        // reacts.
        EventManager.Register(EventID.ThrowObstacle, throwObstacle);
        EventManager.Register(EventID.ObstacleHandUp, obstacleHandUp);
        EventManager.Register(EventID.ObstacleHandDown, obstacleHandDown);
    }

    private void OnEnable() {
        // Thiết lập thời gian tồn tại
        timeLife = 15f;
        // A pooled box may come back after being thrown, held or dropped, so every flag is cleared
        // here.
        hasThrow = false;
        held = inReach = false;
        rigidBody2D.isKinematic = false;
        spriteRenderer.sortingOrder = 1; 
        // Throw, put-down and timeout switch this layer pair off, and the switch is shared by all
        // boxes, so it is switched back on when a box is reused.
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Holding"), false);
        StartCoroutine("AutoDestroy");
    }

    private void OnDestroy() {
        EventManager.Remove(EventID.ThrowObstacle, throwObstacle);     
        EventManager.Remove(EventID.ObstacleHandUp, obstacleHandUp);
        EventManager.Remove(EventID.ObstacleHandDown, obstacleHandDown);
    }

    // distinct EventManager
    #region EventRegister
    private System.Action<object> throwObstacle;
    private System.Action<object> obstacleHandUp;
    private System.Action<object> obstacleHandDown;
    #endregion

    // Ném chướng ngại vật
    private void Throw(Vector3 direction) {
        if (!held) return;
        held = false;
        // The hold button is hidden because the player no longer carries anything.
        EventManager.Trigger(EventID.TriggerHoldButton, false);
        hasThrow = true;
        // The box is detached before the force is applied so it stops following the player's
        // transform.
        transform.parent = null;
        rigidBody2D.isKinematic = false;
        rigidBody2D.AddForce(direction * 1000);
        // Bỏ va chạm giữa chướng ngại vật và nhân vật
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Holding"), true);
    }

    // Khi nhấc bỏ chướng ngại vật lên
    private void ObstacleHandUp(PlayerController player) {
        if (!inReach) return;
        held = true;
        // The lifetime is stopped so the box can't break while carried; it is started by name, so
        // stopping by name works.
        StopCoroutine("AutoDestroy");
        // Sorting order 4 draws the box in front while carried; 1 is its normal order.
        spriteRenderer.sortingOrder = 4;       
        // Kinematic keeps gravity and collisions from pulling the box out of the player's hands.
        rigidBody2D.isKinematic = true;

        transform.position = player.obstaclePosition.position;
        // The box snaps to the hold point first and then becomes the player's child, so it moves
        // with them.
        transform.SetParent(player.transform);   
    }

    // Khi đặt chướng ngại vật xuống
    private void ObstacleHandDown() {
        if (!held) return;
        held = false;
        EventManager.Trigger(EventID.TriggerHoldButton, false);
        spriteRenderer.sortingOrder = 1;
        rigidBody2D.isKinematic = false;
        transform.parent = null;

        // The dropped box stops colliding with the player and goes straight into its Destroy
        // animation.
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Holding"), true);
        animator.SetTrigger("Destroy");
    }

    // Tự hủy sau 1 khoảng thời gian timeLife
    private IEnumerator AutoDestroy() {
        yield return new WaitForSeconds(timeLife);

        // A box that times out while the hold button is visible hides it as well.
        EventManager.Trigger(EventID.TriggerHoldButton, false);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Holding"), true);
        animator.SetTrigger("Destroy");
    }

    // Va chạm với tường => tự hủy
    private void OnCollisionEnter2D(Collision2D collider) {
        // Only a thrown box breaks on Ground; hasThrow is cleared first, so a second ground
        // contact does nothing.
        if (collider.gameObject.tag == "Ground" && hasThrow) {
            hasThrow = false;
            rigidBody2D.isKinematic = true;
            spriteRenderer.sortingOrder = 1;
            animator.SetTrigger("Destroy");
        }
    }

    // The player's sensor for obstacles is on the "Holding" layer.
    private void OnTriggerExit2D(Collider2D collider) {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Holding")) inReach = false;
    }

    // Va chạm với nhân vật, gây sát thương
    private void OnTriggerEnter2D(Collider2D collider) {
        // One trigger callback both tracks reach and applies damage.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Holding")) inReach = true;
        // Damage applies only after a throw, so carrying a box or dropping one doesn't hurt
        // enemies.
        if (collider.gameObject.tag == "Enemy" && hasThrow) {
            EnemyController enemyController = collider.gameObject.GetComponent<EnemyController>();
            if (enemyController != null) {
                enemyController.TakeDamage(1000, 0, transform.position.x, false);
            }

            // Both component types are checked, and each one found takes the same 1000 damage.
            BomberEnemy bomberEnemy = collider.gameObject.GetComponent<BomberEnemy>();
            if (bomberEnemy != null)
            {
                bomberEnemy.TakeDamage(1000, 0, transform.position.x, false);
            }
        }
    }
}
