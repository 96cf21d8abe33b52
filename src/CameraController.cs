/*
 * Makes the camera follow the player on X with SmoothDamp, clamped between two limits, and shake
 * on request. Other code shakes it through the static shake delegate. CameraShake stores the
 * strength and length and starts the Shake coroutine. Shake offsets the camera each frame until
 * the time runs out, then puts it back at the player's X and the saved Y and Z.
 */
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour {

    [SerializeField] private float smoothTime;
    [SerializeField] private float cameraMinPositionX;
    [SerializeField] private float cameraMaxPositionX;
    
    private float shakeAmount;
    private float shakeDuration;
    private Vector3 shakePosition;
    private Vector3 savedPosition;
    private Vector2 velocity;
    private GameObject player;
    
    /// <summary>
    /// This field is static, so callers can shake the camera without a reference to it; it is null
    /// until a camera subscribes in Start.
    /// </summary>
    public static CameraEffect shake;   // delegate

    private void Start() {
        savedPosition = transform.position;
        player = GameObject.FindGameObjectWithTag("Player");
        shake += new CameraEffect(CameraShake);
    }

    private void OnDestroy() {
        // A new delegate made from the same target and method compares equal, so this removes the
        // one added in Start and the static field keeps no destroyed camera.
        shake -= new CameraEffect(CameraShake);   
    }

    private void FixedUpdate() {
        float posX = Mathf.SmoothDamp(transform.position.x, player.transform.position.x, ref velocity.x, smoothTime);
        Vector3 targetPos = new Vector3(posX, transform.position.y, transform.position.z);
        // With limits 0 and 20, a player at x = 25 leaves the camera at 20, so it never shows past
        // the level edges.
        targetPos.x = Mathf.Clamp(targetPos.x, cameraMinPositionX, cameraMaxPositionX);
        transform.position = targetPos;
    }

    // Camera rung lac
    private void CameraShake(float amount, float duration) {
        shakeAmount = amount;
        shakeDuration = duration;
        StartCoroutine("Shake");
    }

    // Camera rung (Hiệu ứng trúng đòn, ...)
    private IEnumerator Shake() {
        while (shakeDuration > 0) {      
            shakePosition = Random.insideUnitCircle * shakeAmount;
            transform.position = new Vector3(transform.position.x + shakePosition.x, transform.position.y + shakePosition.y, savedPosition.z);
            yield return new WaitForEndOfFrame();
            // Scaled frame time drains the duration; for example, 0.5 lasts about 30 frames at 60
            // fps, and a time scale of 0 stops it.
            shakeDuration -= Time.deltaTime;
        }
        // Resetting to the player's X, not the pre-shake X, stops the camera from jumping back
        // before FixedUpdate smooths again.
        transform.position = new Vector3(player.transform.position.x, savedPosition.y, savedPosition.z);
    }
    // Delegate CameraEffect
    public delegate void CameraEffect(float amount, float duration);
}
