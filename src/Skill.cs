/*
 * Holds a skill's damage, cooldown, knockback and effect prefab.
 */
using UnityEngine;

[System.Serializable]
public class Skill
{
    public int damage;
    public int cooldown;
    public int knockBack;
    public GameObject effect;
}
