using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host's own code, as a fresh app launch in this process, with a temporary save and cloud.
public static class Game
{
    static Dictionary<FieldInfo, object> initial;
    public static string SaveDir, CloudFile;

    /// <summary>A fresh process' statics, then the launch; runs frames until the main screen (or the intro).</summary>
    public static void Boot(string saveDir = null, string cloudFile = null)
    {
        // Statics are reset first, so the launch starts from first values, as a new process would.
        Relaunch();
        SaveDir = saveDir ?? Temp();
        // By default the cloud file sits in its own new dir, so it does not exist yet.
        CloudFile = cloudFile ?? Path.Combine(Temp(), "cloud.json");
        Host.Boot(SaveDir, CloudFile);
        // This also returns on the intro. Play waits past it.
        Until(() => Director.initialized && UIController.uiState != UIState.PreGame, 20);
    }

    /// <summary>A launch with these save values (JSON members) and cloud store, run past the intro.</summary>
    public static void Play(string prefs, string cloud = null)
    {
        var save = Temp();
        // The members are wrapped into one JSON object, so prefs must be members separated by
        // commas, or empty.
        File.WriteAllText(Path.Combine(save, "playerprefs.json"), "{" + prefs + "}");
        if (cloud != null) File.WriteAllText(Path.Combine(save, "cloud.json"), cloud);
        Boot(save, cloud == null ? null : Path.Combine(save, "cloud.json"));
        Until(() => UIController.uiState != UIState.IntroFX, 10);
    }

    public static string Temp()
    {
        var dir = Path.Combine(Path.GetTempPath(), "sailorcats-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Frames until the condition holds; fails after the given seconds of game time.</summary>
    public static void Until(Func<bool> condition, float seconds)
    {
        // t grows by FrameTime per frame, so the limit is game time. A condition that already
        // holds runs no frame.
        for (float t = 0; !condition(); t += Host.FrameTime)
        {
            Assert.True(t < seconds, "timed out in " + UIController.uiState + ", exceptions: " + Debug.exceptions + ", initialized: " + Director.initialized);
            Host.Frame();
        }
    }

    /// <summary>
    /// One second of slack lets the frame that passes end still run.
    /// </summary>
    public static void Wait(float seconds) { float end = Time.time + seconds; Until(() => Time.time >= end, seconds + 1); }

    /// <summary>Typed host commands, each run to its end; returns what they print.</summary>
    public static string Run(params string[] commands)
    {
        var output = "";
        // Each command settles and gets one frame before the next command runs.
        foreach (var c in commands) { output += Host.Do(c); Host.Settle(); Host.Frame(); }
        return output;
    }

    // As if the process had ended: the game's and the stand-ins' statics back to their first values, the objects gone.
    static void Relaunch()
    {
        // Saved before the reset, so a relaunch on the same dir sees the last session.
        PlayerPrefs.Save();
        EngineLoop.Reset();
        // Class constructors run first, so the snapshot holds the initialiser values. Open generic
        // types are skipped, and consts cannot be set.
        var fields = new[] { typeof(Director).Assembly, typeof(GameObject).Assembly }
            .SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => { RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly); })
            .Where(f => !f.IsLiteral).ToArray();
        // The snapshot is taken once, on the first relaunch, before any game code has run.
        if (initial == null) initial = fields.ToDictionary(f => f, f => f.GetValue(null));
        foreach (var f in fields)
        {
            var value = f.GetValue(null);
            var clear = value?.GetType().GetMethod("Clear", Type.EmptyTypes);
            // Collections are emptied in place, keeping the instance a readonly field or another
            // object holds. Any other field goes back to its snapshot value.
            if (clear != null && value is IEnumerable && !(value is string) && !(value is Array)) clear.Invoke(value, null);
            else if (!f.IsInitOnly) f.SetValue(null, initial[f]);
        }
    }
}
