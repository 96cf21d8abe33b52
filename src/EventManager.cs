using System;
using System.Collections.Generic;

/// <summary>
/// Every event that scripts register for and trigger through EventManager.
/// </summary>
public enum EventID
{
    AddCoin,
    BuyCharacter,
    ChangeMusicVolume,
    ChangeSoundVolume,
    CoolDownSkill,
    EnemyDead,
    Healling,
    HoldingObstacle,
    LoadLevel,
    LoadLevelReceive,
    LoadSelect,
    LoadSelectReceive,
    LoadShop,
    LoadShopReceive,
    LoadTotalEnemy,
    LoseRound,
    MinusCoin,
    ObstacleHandDown,
    ObstacleHandUp,
    PlaySoundEffect,
    PlayerCastSkill,
    PlayerComboAttack,
    PlayerMovement,
    PlayerUltimate,
    SelectCharacter,
    SelectLevel,
    ThrowObstacle,
    TriggerHoldButton,
    TriggerUltimate,
    UpdateCoinText,
    UpdateEnemyText,
    UpdateFuryBar,
    UpdateHoldingStatus,
    UpdatePlayerHealth,
    WinRound
}

/// <summary>
/// Static event hub: scripts register handlers per EventID and trigger them with one payload.
/// Remove needs the same delegate instance that was registered.
/// </summary>
public static class EventManager
{
    private static readonly Dictionary<EventID, Action<object>> events = new Dictionary<EventID, Action<object>>();

    public static void Register(EventID eventID, Action<object> callback)
    {
        Action<object> callbacks;
        events.TryGetValue(eventID, out callbacks);
        events[eventID] = callbacks + callback;
    }

    public static void Remove(EventID eventID, Action<object> callback)
    {
        Action<object> callbacks;
        if (events.TryGetValue(eventID, out callbacks))
        {
            events[eventID] = callbacks - callback;
        }
    }

    public static void Trigger(EventID eventID, object parameter)
    {
        Action<object> callbacks;
        if (events.TryGetValue(eventID, out callbacks) && callbacks != null)
        {
            callbacks(parameter);
        }
    }
}
