// The start, in place of Unity's player: registers the scene builders, loads "startGame" and runs
// frames, fed by an input script.
//   dotnet run --project host -- [--data DIR] [input-script]
// Script commands, one a line ('#' starts a comment):
//   click X Y          a click at (X, Y), screen pixels from the top left
//   click NAME         a click on the control whose text or texture name is NAME
//   hold NAME SECONDS  press on the control NAME, keep the button down SECONDS of game time, release
//   down X Y           press at (X, Y) and keep the button down (wait and show run while it is down)
//   up X Y             move to (X, Y) and release there (a drag: down at one point, up at another)
//   key KEYCODE        a key press (a UnityEngine.KeyCode name: F9, Return, UpArrow, Alpha1, Space, ...)
//   type TEXT          text typed into the focused text field, one character a frame
//   pause              the app loses focus and comes back (OnApplicationPause true, a frame, false)
//   wait FRAMES        run FRAMES frames
//   show               print the screen: each control drawn in the last frame, its rect and text
//   quit               close the game (OnApplicationQuit) and stop
// Without a script the game runs until it is closed (Ctrl+C) and the screen is shown every second.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

static class Program
{
    static int errorsShown;

    static int Main(string[] args)
    {
        string data = null, script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (script == null) script = args[i];
            else { Console.Error.WriteLine("usage: Host [--data DIR] [input-script]"); return 2; }
        }
        if (data == null) data = Path.Combine(Path.GetTempPath(), "game-data");
        StandIn.SetDataPath(Path.GetFullPath(data));
        Console.WriteLine("saves in " + Application.persistentDataPath + ", data from " + StandIn.root);

        Scenes.Register();
        StandIn.LoadScene("startGame");

        if (script == null) return RunInteractive();
        return RunScript(File.ReadAllLines(script));
    }

    static int RunScript(string[] lines)
    {
        for (int n = 0; n < lines.Length; n++)
        {
            string line = lines[n].Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            switch (cmd)
            {
                case "click":
                    if (words.Length == 2 && Number(words[0], out x) && Number(words[1], out y)) StandIn.Click(x, y);
                    else if (!StandIn.ClickNamed(rest)) Console.WriteLine("  (no control named '" + rest + "' on the screen)");
                    RunInput();
                    break;
                case "down":
                case "up":
                    if (words.Length != 2 || !Number(words[0], out x) || !Number(words[1], out y)) { Bad(n, line); break; }
                    if (cmd == "down") StandIn.MouseDown(x, y);
                    else { StandIn.MouseMove(x, y); StandIn.MouseUp(x, y); }
                    RunInput();
                    break;
                case "hold":
                    int cut = rest.LastIndexOf(' ');
                    if (cut < 0 || !Number(rest.Substring(cut + 1), out x)) { Bad(n, line); break; }
                    if (!StandIn.Hold(rest.Substring(0, cut).Trim(), x)) Console.WriteLine("  (no control named '" + rest.Substring(0, cut).Trim() + "' on the screen)");
                    RunInput();
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(rest, true, out key)) { Bad(n, line); break; }
                    StandIn.Key(key);
                    RunInput();
                    break;
                case "type":
                    foreach (char c in rest.Replace("\\b", "\b")) StandIn.Type(c.ToString());
                    RunInput();
                    break;
                case "wait":
                    int frames;
                    if (!int.TryParse(rest, out frames)) { Bad(n, line); break; }
                    for (int i = 0; i < frames; i++) Frame();
                    break;
                case "pause":
                    StandIn.Pause(true);
                    Frame();
                    StandIn.Pause(false);
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    Quit();
                    return 0;
                default:
                    Bad(n, line);
                    break;
            }
        }
        Quit();
        return 0;
    }

    static int RunInteractive()
    {
        bool closed = false;
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; closed = true; };
        int perSecond = Math.Max(1, (int)Math.Round(1f / StandIn.frameTime));
        while (!closed)
        {
            Frame();
            if (StandIn.frameCount % perSecond == 0) Show();
            Thread.Sleep((int)(StandIn.frameTime * 1000));
        }
        Quit();
        return 0;
    }

    // Frames until every queued input step has been taken.
    static void RunInput()
    {
        while (StandIn.pendingInput > 0) Frame();
    }

    static void Frame()
    {
        try
        {
            StandIn.Frame();
        }
        catch (Exception e)
        {
            Console.WriteLine("*** the frame failed: " + e);
        }
        ShowErrors();
    }

    // The game's uncaught exceptions, as they happen (the stand-in logs each with its stack); one
    // that repeats every frame is shown once and counted.
    static Dictionary<string, int> seen = new Dictionary<string, int>();

    static void ShowErrors()
    {
        for (; errorsShown < StandIn.errors.Count; errorsShown++)
        {
            Exception e = StandIn.errors[errorsShown];
            string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            string key = e.GetType().Name + ": " + e.Message + " " + at;
            int n;
            seen.TryGetValue(key, out n);
            seen[key] = n + 1;
            if (n == 0) Console.WriteLine("*** game exception in frame " + StandIn.frameCount + " (" + StandIn.activeScene + "): " + key);
        }
    }

    static void Show()
    {
        Console.WriteLine("--- screen " + Screen.width + "x" + Screen.height + ", scene " + StandIn.activeScene + ", frame " + StandIn.frameCount
            + ", time " + Time.time.ToString("0.00") + " ---");
        Console.Write(StandIn.ScreenText());
        Console.WriteLine("---");
    }

    static void Quit()
    {
        StandIn.Quit();
        ShowErrors();
        foreach (KeyValuePair<string, int> p in seen)
            if (p.Value > 1) Console.WriteLine("*** " + p.Value + " times: " + p.Key);
        Console.WriteLine("closed after " + StandIn.frameCount + " frames, " + StandIn.errors.Count + " game exception(s)");
    }

    static bool Number(string s, out float value)
    {
        return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
    }

    static void Bad(int n, string line)
    {
        Console.WriteLine("  (line " + (n + 1) + " not understood: " + line + ")");
    }
}
