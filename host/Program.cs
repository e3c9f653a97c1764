/*
 * The start of the game, headless: plays Unity's part. It points the engine stand-in at the views
 * (002_part), loads the first scene, then runs frames and applies typed commands, one a line:
 *   frames N | wait SECONDS | tap NAME | touch X Y [X2 Y2] | move X Y [X2 Y2] | release
 *   drag NAME TARGET | type TEXT | key CODE | show | pause | resume | quit
 * Debug output goes to standard error, what show prints to standard output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public class Session
{
    public const string FIRST_SCENE = "Title";

    /// <summary>When set, wait lets the clock pass with the frames, as on a phone (the game times
    /// some things by DateTime.Now); the program sets it, the tests leave it off.</summary>
    public bool Paced;

    public static string FindDataRoot()
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (Directory.Exists(Path.Combine(dir, "002_part", "Scenes"))) return Path.Combine(dir, "002_part");
            }
        }
        throw new DirectoryNotFoundException("002_part/Scenes not found above " + AppContext.BaseDirectory);
    }

    /// <summary>Starts the engine on the views with this prefs file and loads the first scene.</summary>
    public Session(string prefsFile, IDictionary<string, string> settings = null)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Dictionary<string, string> given = settings == null ? new Dictionary<string, string>() : new Dictionary<string, string>(settings);
        Engine.Start(FindDataRoot(), prefsFile);
        Engine.Settings.Clear();
        foreach (KeyValuePair<string, string> s in given) Engine.Settings[s.Key] = s.Value;
        Engine.LoadScene(FIRST_SCENE);
    }

    /// <summary>Applies one command; returns what it prints (null when it prints nothing).</summary>
    public string Run(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return null;
        string rest = line.Trim().Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "frames": Engine.Frames(int.Parse(w[1])); return null;
            case "wait":
                float seconds = float.Parse(w[1], CultureInfo.InvariantCulture);
                if (!Paced) { Engine.Seconds(seconds); return null; }
                Stopwatch clock = Stopwatch.StartNew();
                for (int i = 1; i <= (int)Math.Round(seconds * 30f); i++)
                {
                    Engine.Frame();
                    TimeSpan left = TimeSpan.FromSeconds(i / 30.0) - clock.Elapsed;
                    if (left > TimeSpan.Zero) Thread.Sleep(left);
                }
                return null;
            case "tap":
                if (!GuiDriver.Tap(rest)) return "no button " + rest;
                Engine.Frame();
                return null;
            case "drag":
                if (!GuiDriver.Drag(w[1], w[2])) return "cannot drag " + w[1] + " to " + w[2];
                Engine.Frame();
                return null;
            case "touch": Engine.Touch(Points(w)); Engine.Flush(); return null;
            case "move": Engine.Move(Points(w)); Engine.Flush(); return null;
            case "release": Engine.Release(); Engine.Flush(); return null;
            case "type":
                if (!Engine.Type(rest)) return "no keyboard open";
                Engine.Frame();
                return null;
            case "key": Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Engine.Flush(); return null;
            case "show": return Show();
            case "pause": Engine.Pause(true); return null;
            case "resume": Engine.Pause(false); return null;
            case "quit": Engine.Quit(); return null;
            default: return "unknown command " + w[0];
        }
    }

    private static Vector2[] Points(string[] w)
    {
        List<Vector2> points = new List<Vector2>();
        for (int i = 1; i + 1 < w.Length; i += 2)
        {
            points.Add(new Vector2(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture)));
        }
        return points.ToArray();
    }

    /// <summary>The scene, the booted menus, every shown text and the buttons a finger can reach.</summary>
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine("scene: " + Application.loadedLevelName);
        IEnumerable<string> menus = Engine.LiveObjects().Where(go => go.active)
            .Select(go => go.GetComponent<GARRILIX_Menu>()).Where(m => m != null && m.IsBoot()).Select(m => m.name);
        s.AppendLine("menus: " + string.Join(", ", menus));
        foreach (string text in GuiDriver.Texts()) s.AppendLine("  " + text);
        s.Append("buttons: " + string.Join(", ", GuiDriver.Reachable().Select(b => b.name).Distinct()));
        string board = Board();
        if (board != null) s.Append("\n" + board);
        return s.ToString();
    }

    /// <summary>The battle board as it looks, top row first: a letter per panel (Attack, Heal, Coin,
    /// Draft, Special, Petrified, time Bomb, Wild, . while empty), # when locked, - when disabled,
    /// * while in the chain being traced.
    /// Panel Line_NN/Panel_MM is at pixel x = 30 + 60*NN, y = 40 + 68*MM (+34 on odd lines).</summary>
    public static string Board()
    {
        GameObject go = GameObject.FindGameObjectWithTag("PuzzleBoard");
        if (go == null || go.transform.FindChild("Line_00/Panel_00")?.GetComponent<Panel>() == null) return null;
        const string LETTERS = ".AHCDS?PBW";
        StringBuilder s = new StringBuilder("board: lines 0-7 across (odd lines half a panel up), panels 7-0 down");
        for (int y = 7; y >= 0; y--)
        {
            s.Append("\n  " + y + " ");
            for (int x = 0; x < 8; x++)
            {
                Panel p = go.transform.FindChild(string.Format("Line_{0:00}/Panel_{1:00}", x, y)).GetComponent<Panel>();
                s.Append(" " + LETTERS[(int)p.GetPanelType()]);
                s.Append(p.GetPanelState() == PanelState.LOCKED ? '#' : p.IsNeutralized() ? '-' : p.IsSelected() ? '*' : ' ');
            }
        }
        return s.ToString();
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "player.prefs";
        Dictionary<string, string> settings = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--prefs": prefs = args[i + 1]; break;
                case "--facebook-id": settings["facebook-id"] = args[i + 1]; break;
                case "--facebook-friends": settings["facebook-friends"] = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        Session session = new Session(prefs, settings) { Paced = true };
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = session.Run(line);
            if (output != null) Console.WriteLine(output);
            if (line.Trim() == "quit") return 0;
        }
        Engine.Quit();
        return 0;
    }
}
