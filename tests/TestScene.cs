// Runs the game in process as the start does: the same stand-in set-up, builders and frame loop.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests run one at a time because Engine, Exchange and the log are static and shared.
/// </summary>
public static class TestScene {
    /// <summary>A fresh phone (new data folder, or the given one: the next start), boot scene built and run until `home` is loaded.</summary>
    public static void Boot(SystemLanguage language = SystemLanguage.ChineseSimplified, string dataDir = null) {
        // A new GUID folder means no saved data; passing an old folder boots it again as the next
        // start.
        string dir = dataDir ?? Path.Combine(Path.GetTempPath(), "kidsmusic-test-" + System.Guid.NewGuid().ToString("N"));
        Builders.Start(dir, language);
        Run(1.5f);
    }

    /// <summary>Boots, then loads a scene as the game would.</summary>
    public static void Open(string scene) {
        Boot();
        Application.LoadLevel(scene);
        Run(0.5f);
    }

    public static void Run(float seconds) { Engine.Run(seconds); }

    /// <summary>
    /// Engine.log is read under its own lock.
    /// </summary>
    public static bool Logged(string text) { lock (Engine.log) return Engine.log.Any(l => l.Contains(text)); }
    public static int Count(string text) { lock (Engine.log) return Engine.log.Count(l => l.Contains(text)); }
    public static void ClearLog() { lock (Engine.log) Engine.log.Clear(); }

    public static GameObject Find(string name) { return Touch.Find(name); }
    public static void Tap(string name) { Touch.Tap(Touch.Point(name)); }
}
