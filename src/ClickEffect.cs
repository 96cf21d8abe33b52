/*
 * Plays the assigned click particle system when a UI callback calls PlayEffect.
 */
using UnityEngine;

public class ClickEffect : MonoBehaviour {

    [SerializeField] private ParticleSystem clickEffect;
	
	public void PlayEffect() {
        clickEffect.Play();
    }
}
