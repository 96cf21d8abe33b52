/*
 * A pooled bomb that explodes on contact. Touching an object tagged Ground, or one tagged Player
 * (which first takes the serialized damage), spawns the explosion effect at the bomb's position
 * and returns the bomb to SmartPool.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
    
    [SerializeField] private int damage;
    [SerializeField] private GameObject explosionEffect;

    private void Start() {
        // The ignore setting applies to the whole pair of layers, so every object on this layer
        // passes through enemy hit boxes, not just this bomb.
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Enemy Hit Box"), true);
    }

    private void OnCollisionEnter2D(Collision2D collider) {
        if (collider.gameObject.tag == "Ground") {
            SmartPool.Spawn(explosionEffect, transform.position, Quaternion.identity);
            SmartPool.Despawn(gameObject);
        }
        if (collider.gameObject.tag == "Player") {
            PlayerController player = collider.gameObject.GetComponent<PlayerController>();
            player.TakeDamage(damage);
            SmartPool.Spawn(explosionEffect, transform.position, Quaternion.identity);
            SmartPool.Despawn(gameObject);
        }
    }
}
