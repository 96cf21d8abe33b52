/// <summary>
/// EnemyController's states; Idle matches no FixedUpdate case, so the enemy stands still.
/// </summary>
public enum State { Find, Move, Attack, Idle }

/// <summary>
/// The value indexes characterSkill and is PlayerCastSkill's index.
/// </summary>
public enum Skills { UniqueSkill, AOESkill, JumpAttack }

public enum Items { Coin, Potion }

/// <summary>
/// Each value is the build index of its scene.
/// </summary>
public enum Scenes { Loading, Home, LevelSelect, Shop, Level }

/// <summary>
/// SceneController's loading: a timed fake count or the real asynchronous load.
/// </summary>
public enum LoadSceneMode { LoadSceneFake, LoadSceneReal }
