// The start: does the engine's part for the game's scripts. It builds each scene in code
// (GameScenes), runs the engine's steps and takes the player's taps as typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        GameScenes.Register();
        Engine.Boot((int)Scenes.Loading);
        Console.WriteLine("commands: tap NAME, hold NAME SECONDS, drag NAME VALUE, wait SECONDS, show");
        string line;
        while (!Engine.quitCalled && (line = Console.ReadLine()) != null)
        {
            Console.Write(Commands.Run(line));
        }
    }
}

/// <summary>The player's typed commands; each returns what it prints.</summary>
public static class Commands
{
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null: return "";
                case "tap": return Tap(words[1]);
                case "hold": return Hold(words[1], Number(words[2]));
                case "drag": return Drag(words[1], Number(words[2]));
                case "wait": Wait(Number(words[1])); return "";
                case "show": return Show();
            }
        }
        catch (IndexOutOfRangeException) { }
        return "say: tap NAME, hold NAME SECONDS, drag NAME VALUE, wait SECONDS or show\n";
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>Lets game time pass, one engine step at a time.</summary>
    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Engine.StepTime) && !Engine.quitCalled; i++) Engine.Step();
    }

    // The widget named so on screen, or why there is none to use.
    private static T Find<T>(string name, out string refusal) where T : Component
    {
        var named = Engine.Objects.Where(o => o.name == name && o.GetComponent<T>() != null).ToList();
        GameObject shown = named.FirstOrDefault(o => o.activeInHierarchy);
        refusal = named.Count == 0 ? "there is no " + name + " here\n" : shown == null ? name + " is hidden\n" : null;
        return shown?.GetComponent<T>();
    }

    private static string Tap(string name)
    {
        Button button = Find<Button>(name, out string refusal);
        if (refusal != null || !button.interactable) return refusal ?? name + " can't be tapped now\n";
        button.onClick.Invoke();
        return "";
    }

    private static string Hold(string name, float seconds)
    {
        PointerEvents pointer = Find<PointerEvents>(name, out string refusal);
        if (refusal != null) return refusal;
        pointer.down();
        Wait(seconds);
        pointer.up();
        return "";
    }

    private static string Drag(string name, float value)
    {
        Slider slider = Find<Slider>(name, out string refusal);
        if (refusal != null || !slider.interactable) return refusal ?? name + " can't be moved\n";
        slider.value = value;
        return "";
    }

    public static string Show()
    {
        var screen = new StringWriter();
        screen.WriteLine("scene " + (Scenes)Engine.scene + (Time.timeScale == 0 ? " (paused)" : ""));
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            Vector3 p = o.transform.position;
            screen.Write(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.##}, {2:0.##})", o.name, p.x, p.y));
            if (o.GetComponent<Text>() is Text text) screen.Write(" \"" + text.text + "\"");
            if (o.GetComponent<Slider>() is Slider slider) screen.Write(" value " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            if (o.GetComponent<Image>() is Image image) screen.Write(" fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + (image.sprite == null ? "" : " " + image.sprite.name));
            if (o.GetComponent<Button>() is Button button && !button.interactable) screen.Write(" (locked)");
            if (o.GetComponent<ParticleSystem>() is ParticleSystem particles && particles.isPlaying) screen.Write(" (playing)");
            screen.WriteLine();
        }
        screen.WriteLine("last sound: " + (Engine.lastSound ?? "none"));
        return screen.ToString();
    }
}

/// <summary>A button's pointer-down and pointer-up events, as the inspector wires the arrows.</summary>
public class PointerEvents : Component
{
    public Action down, up;
}
