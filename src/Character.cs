/*
 * Holds a player character's tuning values and effect and sound assets, read by PlayerController
 * at startup and during attacks.
 */
using UnityEngine;

[System.Serializable]
public class Character
{
    public int health;
    public int critical;
    public int basicDamage;
    public float comboFactor;
    public float movementSpeed;
    public GameObject hitEffect;
    public GameObject[] comboEffect;
    public AudioClip hitSoundEffect;
    public AudioClip hitMissEffect;
    public AudioClip playerDead;
    public AudioClip skillAOESound;
}
