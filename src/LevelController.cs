using UnityEngine;

/// <summary>
/// The level's controller: spawns the level's enemies, counts their deaths, drops an item where
/// each one dies, fills the fury bar and wins the round when no enemy is left.
/// </summary>
public class LevelController : MonoBehaviour {

    [SerializeField] private GameObject[] enemyPrefabs;
    [SerializeField] private Vector3[] enemyPositions;
    [SerializeField] private GameObject[] itemPrefabs;
    [SerializeField] private float furyShare;

    private int enemyLeft;
    private float fury;

    private System.Action<object> enemyDead;
    private System.Action<object> playerUltimate;

    private void Awake() {
        enemyDead = parameter => EnemyDead((Vector3)parameter);
        playerUltimate = parameter => PlayerUltimate();

        EventManager.Register(EventID.EnemyDead, enemyDead);
        EventManager.Register(EventID.PlayerUltimate, playerUltimate);
    }

    private void OnDestroy() {
        EventManager.Remove(EventID.EnemyDead, enemyDead);
        EventManager.Remove(EventID.PlayerUltimate, playerUltimate);
    }

    // Started after every Awake, so GameUI already listens.
    private void Start() {
        EventManager.Trigger(EventID.LoadLevelReceive, null);

        for (int i = 0; i < enemyPrefabs.Length; i++) {
            SmartPool.Spawn(enemyPrefabs[i], enemyPositions[i], Quaternion.identity);
        }
        enemyLeft = enemyPrefabs.Length;
        EventManager.Trigger(EventID.LoadTotalEnemy, enemyLeft);
    }

    private void EnemyDead(Vector3 position) {
        enemyLeft--;
        EventManager.Trigger(EventID.UpdateEnemyText, enemyLeft);
        SmartPool.Spawn(itemPrefabs[Random.Range(0, itemPrefabs.Length)], position, Quaternion.identity);

        fury = Mathf.Clamp(fury + furyShare, 0, 1);
        EventManager.Trigger(EventID.UpdateFuryBar, fury);
        if (fury >= 1) {
            EventManager.Trigger(EventID.TriggerUltimate, true);
        }

        if (enemyLeft == 0) {
            EventManager.Trigger(EventID.WinRound, null);
        }
    }

    private void PlayerUltimate() {
        fury = 0;
        EventManager.Trigger(EventID.UpdateFuryBar, fury);
    }
}
