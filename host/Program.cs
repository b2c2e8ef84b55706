// The start: does what Unity and the phone do for the game, and no more. It sets the stand-in
// engine up as an Android phone, builds the boot scene, registers the scene builders and runs the
// frame loop, acting out typed lines as touches and keys and printing the log.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program {
    public static int Main(string[] args) {
        Engine.echo = true;
        // the phone's language: a SystemLanguage name as the first argument, Chinese when none is given
        SystemLanguage language = args.Length > 0 ? (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[0], true) : SystemLanguage.ChineseSimplified;
        Builders.Start(Path.Combine(Path.GetTempPath(), "kidsmusic-data"), language);
        string line;
        while (!Application.isQuit && (line = Console.ReadLine()) != null) {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try { Console.Write(Act(line)); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
        }
        return 0;
    }

    /// <summary>Acts out one typed line; returns what it prints besides the log.</summary>
    public static string Act(string line) {
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (w[0]) {
            case "tap": Touch.Tap(Touch.Point(w[1])); return "";
            case "drag": Touch.Drag(w[1], w[2]); return "";
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); Engine.Step(); return "";
            case "wait":   // in real time, so that downloads can arrive meanwhile
                for (int i = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * 60); i > 0; i--) { Engine.Step(); System.Threading.Thread.Sleep(16); }
                return "";
            case "send":
                Android.Activity.UnitySendMessage(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : "");
                Engine.Step(); Engine.Step();
                return "";
            case "pause": Engine.ApplicationPause(true); Engine.ApplicationPause(false); Engine.Step(); return "";
            case "look": return Engine.Dump();
            default: return "? tap NAME | drag NAME NAME | key Escape | wait SECONDS | send OBJECT METHOD [TEXT] | pause | look | quit\n";
        }
    }
}

/// <summary>Pointer input the way a finger gives it: press, move, release on screen points.</summary>
public static class Touch {
    /// <summary>A screen point: "x,y", or the name of a live object (NAME#k for the k-th of that name).</summary>
    public static Vector3 Point(string s) {
        string[] xy = s.Split(',');
        if (xy.Length == 2) return new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
        GameObject go = Find(s);
        if (go == null) throw new ArgumentException("no object " + s);
        Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
        return new Vector3(p.x, p.y, 0);
    }

    public static GameObject Find(string s) {
        int k = 0, hash = s.IndexOf('#');
        if (hash > 0) { k = int.Parse(s.Substring(hash + 1)); s = s.Substring(0, hash); }
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == s).Skip(k).FirstOrDefault();
    }

    public static void Tap(Vector3 p) {
        Input.SetMousePosition(p); Input.PressMouse(); Engine.Step();
        Input.ReleaseMouse(); Engine.Step();
    }

    /// <summary>Drags a onto b (names or points). A sliced piece keeps the whole picture's centre as its position, so it is
    /// gripped inside its polygon and dropped with its position on b's: where it fits against b.</summary>
    public static void Drag(string a, string b) {
        Vector3 from = Point(a), to = Point(b);
        GameObject go = Find(a);
        PolygonCollider2D col = go != null ? go.GetComponent<PolygonCollider2D>() : null;
        if (col != null && col.points.Length > 0) {
            Vector2 c = Vector2.zero;
            foreach (Vector2 p in col.points) c += p;
            Vector3 grip = Camera.main.WorldToScreenPoint(go.transform.TransformPoint(c / col.points.Length + col.offset)) - Camera.main.WorldToScreenPoint(go.transform.position);
            grip.z = 0;
            from += grip; to += grip;
        }
        Drag(from, to);
    }

    public static void Drag(Vector3 from, Vector3 to, int steps = 10) {
        Input.SetMousePosition(from); Input.PressMouse(); Engine.Step();
        for (int i = 1; i <= steps; i++) { Input.SetMousePosition(Vector3.Lerp(from, to, (float)i / steps)); Engine.Step(); }
        Input.ReleaseMouse(); Engine.Step();
    }
}
