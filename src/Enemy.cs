/*
 * Holds one enemy's tunable stats and effect prefabs, which EnemyController reads.
 */
using UnityEngine;

[System.Serializable]
public class Enemy
{
    public int health;
    public int damage;
    public float attackSpeed;
    public float movementSpeed;
    public GameObject weaponEffect;
    public GameObject hitEffect;
}
