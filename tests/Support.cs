using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the scene that play/ builds, as a player would: keys held for a number of frames.</summary>
public static class Play
{
    public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "platformer-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void UseTemporarySaveFolder()
    {
        Directory.CreateDirectory(SaveFolder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
    }

    public static void Keys(string keys, int frames)
    {
        Engine.SetKeys(keys == "-" ? new KeyCode[0] : keys.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray());
        Engine.Run(frames);
    }

    /// <summary>From a fresh scene: the title, Space, the walk-in; ends with the player in control.</summary>
    public static PlayerManager StartRun()
    {
        ActionManager.ActiveActions.Clear();
        GameScene.Build();
        Keys("-", 250);
        Keys("Space", 1);
        Keys("-", 300);
        return PlayerManager.Instance;
    }

    /// <summary>Runs an action and returns what the game logged meanwhile.</summary>
    public static string Logged(Action action)
    {
        var previous = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(previous); }
        return writer.ToString();
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
}
