// The start: the engine's part of the program (scene set-ups, the loop, typed input). No game logic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--data") data = args[i + 1];
        Runner.Start(data);
        string line;
        while (!Runner.Quit && (line = Console.ReadLine()) != null)
            Runner.Execute(line);
        return 0;
    }
}

/// <summary>Starts the game headless and carries out the typed lines of README.</summary>
public static class Runner
{
    public const string FIRST_SCENE = "Init";
    public static readonly List<string> Output = new List<string>();
    public static bool Quit { get; private set; }

    /// <summary>Sets up the engine stand-in and loads the first scene; dataFolder keeps the saved values.</summary>
    public static void Start(string dataFolder = null, int frames = 30)
    {
        Quit = false;
        Output.Clear();
        EngineHost.Log = Print;
        EngineHost.Reset();
        if (dataFolder != null) EngineHost.DataFolder = dataFolder;
        EngineHost.ResourcesFolder = FindResources();
        Scenes.Register();
        Application.LoadLevel(FIRST_SCENE);
        Step(frames);
    }

    public static void Print(string text)
    {
        Output.Add(text);
        Console.WriteLine(text);
    }

    public static void Step(int frames)
    {
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) EngineHost.Step();
        if (EngineHost.QuitRequested) Quit = true;
    }

    /// <summary>Carries out one typed line: frames N, key NAME, click PATH, touch PATH, drag PATH DX DY [HOLD], console TEXT, partner KEY=VALUE...|leave, network on|off, state, quit.</summary>
    public static void Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0) return;
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (verb)
        {
            case "frames":
                Step(int.TryParse(rest, out int n) ? n : 1);
                break;
            case "key":
                if (Enum.TryParse(rest, true, out KeyCode key)) { Input.PressKey(key); Step(1); }
                else Print("unknown key: " + rest);
                break;
            case "click":
                Click(rest);
                break;
            case "touch":
                Touch(rest);
                break;
            case "drag":
                Drag(rest);
                break;
            case "console":
                ZenmeNix.Console.Type(rest);
                Step(1);
                break;
            case "partner":
                Partner(rest);
                break;
            case "network":
                Application.internetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                Step(1);
                break;
            case "state":
                State();
                break;
            case "quit":
                Quit = true;
                break;
            default:
                Print("lines: frames N | key NAME | click PATH | touch PATH | drag PATH DX DY [HOLD] | console TEXT | partner KEY=VALUE...|leave | network on|off | state | quit");
                break;
        }
    }

    static void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        bool done = go != null ? UnityEngine.EventSystems.PointerInput.Click(go) : pumpkin.display.MovieClipInput.Click(path);
        if (!done) Print("nothing to click at " + path);
        Step(2);
    }

    /// <summary>A finger on the object at the path, moved by (dx, dy) screen pixels (20 a frame), held for the
    /// given frames, then lifted; with no move and no hold, a tap.</summary>
    static void Touch(string path, float dx = 0f, float dy = 0f, int hold = 0)
    {
        // Generated pieces share names: the one nearest the left edge is touched, on screen first.
        Camera camera = Camera.main;
        GameObject go = camera == null ? null : UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && (PathOf(t) == path || PathOf(t).EndsWith("/" + path)))
            .Select(t => t.gameObject)
            .OrderBy(g => { Vector3 p = camera.WorldToViewportPoint(g.transform.position); return p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1 ? 0 : 1; })
            .ThenBy(g => camera.WorldToScreenPoint(g.transform.position).x)
            .FirstOrDefault();
        if (go == null) { Print("nothing to touch at " + path); return; }
        Vector2 screen = camera.WorldToScreenPoint(go.transform.position);
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began, tapCount = 1 });
        Step(1);
        Vector2 move = new Vector2(dx, dy);
        int steps = Mathf.CeilToInt(move.magnitude / 20f);
        for (int i = 0; i < steps; i++)
        {
            screen += move / steps;
            Input.SetTouches(new Touch { fingerId = 0, position = screen, deltaPosition = move / steps, phase = TouchPhase.Moved, tapCount = 1 });
            Step(1);
        }
        for (int i = 0; i < hold; i++)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Stationary, tapCount = 1 });
            Step(1);
        }
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Ended, tapCount = 1 });
        Step(1);
        Input.SetTouches();
        Step(1);
    }

    /// <summary>drag PATH DX DY [HOLD]: the finger moves by DX, DY screen pixels (y up) and stays HOLD frames.</summary>
    static void Drag(string line)
    {
        string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var invariant = System.Globalization.CultureInfo.InvariantCulture;
        if (parts.Length < 3 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, invariant, out float dx)
            || !float.TryParse(parts[2], System.Globalization.NumberStyles.Float, invariant, out float dy))
        {
            Print("drag PATH DX DY [HOLD]");
            return;
        }
        Touch(parts[0], dx, dy, parts.Length > 3 && int.TryParse(parts[3], out int hold) ? hold : 0);
    }

    /// <summary>The player of another device in the Photon room (joined on its first line) sets its shared values, as its game would; `leave` takes it out of the room.</summary>
    static void Partner(string values)
    {
        PhotonPlayer partner = PhotonNetwork.playerList.FirstOrDefault(p => !p.isLocal);
        if (values == "leave") { if (!PhotonNetwork.LeaveOtherPlayer(partner)) Print("partner: not in a room"); Step(1); return; }
        partner ??= PhotonNetwork.JoinOtherPlayer("Partner");
        if (partner == null) { Print("partner: not in a room"); return; }
        var properties = new ExitGames.Client.Photon.Hashtable();
        foreach (string pair in values.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            string text = kv.Length > 1 ? kv[1] : "true";
            properties[kv[0]] = bool.TryParse(text, out bool b) ? b : int.TryParse(text, out int i) ? i
                : float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : (object)text;
        }
        partner.SetCustomProperties(properties);
        Step(1);
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static void State()
    {
        Print("scene: " + Application.loadedLevelName);
        Print("roots: " + string.Join(", ", EngineHost.RootObjects().Select(o => o.name)));
        Print("page: " + (Reference.gui != null ? Reference.gui.TopActivePage : "-"));
        Print("saved: " + string.Join(", ", EngineHost.PlayerPrefsValues().Select(p => p.Key + "=" + p.Value)));
        if (Reference.storage != null) // the manual items a run shows, with their stock
            Print("items: " + string.Join(", ", Reference.storage.gameItems.Where(p => p.isGameEnable && p.isManualActivate).Select(p => p.name + "=" + p.amount)));
    }

    static string FindResources()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, "src", "Resources");
            if (Directory.Exists(candidate)) return candidate;
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
    }
}
