/*
 * Hands its object back to SmartPool instead of destroying it when AutoDestroy is called.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour {

    public void AutoDestroy() {
        SmartPool.Despawn(gameObject);
    }
}
