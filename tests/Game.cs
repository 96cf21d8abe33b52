using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine, EventManager and GameManager keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, with the test's own PlayerPrefs file and Random seed, and
/// plays it by the player's typed commands.
/// </summary>
static class Game
{
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Start(int seed = 1, string prefs = null)
    {
        PlayerPrefs.path = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        UnityEngine.Random.InitState(seed);
        ((IDictionary)typeof(EventManager).GetField("events", Any).GetValue(null)).Clear();
        GameManager.instance = null;
        typeof(AudioManager).GetField("instance", Any).SetValue(null, null);
        GameScenes.Register();
        Engine.Boot((int)Scenes.Loading);
    }

    public static void ToLevel(int level = 1, int seed = 1)
    {
        Start(seed);
        Run("wait 2.2", "tap Play", "wait 0.1", "tap Level" + level, "wait 0.1");
    }

    public static string Run(params string[] commands) => string.Concat(commands.Select(Commands.Run));

    /// <summary>Lets game time pass until the condition holds; false if it never does.</summary>
    public static bool Until(Func<bool> condition, float seconds = 10)
    {
        for (int i = 0; i < seconds / Engine.StepTime; i++)
        {
            if (condition()) return true;
            Engine.Step();
        }
        return condition();
    }

    public static GameObject Find(string name) => Engine.Objects.First(o => o.name == name && o.activeInHierarchy);
    public static bool Shown(string name) => Engine.Objects.Any(o => o.name == name && o.activeInHierarchy);
    public static string Text(string name) => Find(name).GetComponent<Text>().text;
    public static float Value(string name) => Find(name).GetComponent<Slider>().value;
    public static float X(string name) => Find(name).transform.position.x;

    /// <summary>A private field of a script, as the inspector shows it.</summary>
    public static object Field(object target, string name) => target.GetType().GetField(name, Any).GetValue(target);
}
