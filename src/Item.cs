/*
 * A pickup collected when the player touches it. A Coin raises AddCoin, a Potion raises Healling
 * with its heal amount, both send their sound, and the item goes back to the pool. An item that
 * isn't picked up returns to the pool after timeLife seconds through the DestroySelf coroutine,
 * which pickup stops before despawning.
 */
using System.Collections;
using UnityEngine;

public class Item : MonoBehaviour {

    public Items items;
    public float timeLife;
    public int healRegenation;
    public AudioClip soundEffect;

    private void OnEnable() {
        // Items pass through each other and through enemy hit boxes; these settings cover whole
        // layers.
        Physics2D.IgnoreLayerCollision(gameObject.layer, gameObject.layer, true);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Enemy Hit Box"), true);
        // OnEnable runs on every spawn from the pool, so each spawned item gets its lifetime.
        StartCoroutine("DestroySelf");
    }

    private void OnCollisionEnter2D(Collision2D collider) {
        if (collider.gameObject.tag == "Player") {
            StopCoroutine("DestroySelf");

            if (items == Items.Coin) {
                EventManager.Trigger(EventID.AddCoin, null);
                EventManager.Trigger(EventID.PlaySoundEffect, soundEffect);
            }
            if (items == Items.Potion) {
                EventManager.Trigger(EventID.Healling, healRegenation);
                EventManager.Trigger(EventID.PlaySoundEffect, soundEffect);
            }
            SmartPool.Despawn(gameObject);
        }
    }

    private IEnumerator DestroySelf() {
        yield return new WaitForSeconds(timeLife);
        SmartPool.Despawn(gameObject);
    }
}
