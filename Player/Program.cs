// The start: plays the engine's part for the game. It sets the engine stand-in's application
// settings and data folder, registers the scene builders (Scenes.cs), runs frames at about 30 a
// second and takes typed commands from standard input, one a line, until `quit` or end of input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Program
{
    const int FramesPerSecond = 30;

    static readonly Stopwatch clock = Stopwatch.StartNew();
    static long nextFrameTicks;
    static bool launched, paused;
    /// <summary>
    /// The commands that run or look at the game: the first of them builds the Start scene.
    /// </summary>
    static readonly string[] LaunchCommands = { "wait", "send", "key", "mouse", "touch", "show" };

    /// <summary>
    /// Where the Player prints: the screen (show), what the engine and the stand-ins print (the
    /// engine's log, OpenURL, Quit) and errors.
    /// </summary>
    public static TextWriter Output = Console.Out;

    public static int Main(string[] args)
    {
        string data = "playerdata";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
        }
        Console.OutputEncoding = Encoding.UTF8;
        Start(Path.GetFullPath(data));

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        while (true)
        {
            string line;
            while (launched ? lines.TryTake(out line) : lines.TryTake(out line, Timeout.Infinite))
            {
                if (!Run(line)) return 0;
            }
            if (lines.IsCompleted) break;
            if (!Frame()) return 0;
        }
        Quit();
        return 0;
    }

    /// <summary>
    /// What the engine does at launch: the application settings, the data folder and the scenes.
    /// The first scene is built at the first command that runs or looks at the game (no frame runs
    /// before it), so that commands before it (network, referrer) set up the device the game starts on.
    /// </summary>
    public static void Start(string dataPath)
    {
        EngineHost.Reset(dataPath);
        EngineHost.Output = line => Output.WriteLine(line);
        Application.version = "1.0.0";
        Application.companyName = "DefaultCompany";
        Application.bundleIdentifier = "com.DefaultCompany.Game";
        Scenes.RegisterAll();
        launched = paused = false;
        nextFrameTicks = clock.ElapsedTicks;
    }

    /// <summary>
    /// Runs one command line; false when the Player is to end.
    /// </summary>
    public static bool Run(string line)
    {
        var words = Split(line);
        if (words.Count == 0 || words[0].StartsWith("#")) return true;
        string command = words[0].ToLowerInvariant();
        try
        {
            if (Array.IndexOf(LaunchCommands, command) >= 0) Launch();
            switch (command)
            {
                case "wait":
                    int frames = (int)Math.Round(Number(words, 1) * FramesPerSecond);
                    for (int i = 0; i < frames; i++)
                    {
                        if (!Frame()) return false;
                    }
                    break;
                case "send":
                    Send(words);
                    break;
                case "key":
                    EngineHost.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), Word(words, 1), true));
                    break;
                case "mouse":
                    EngineHost.QueueMouse();
                    break;
                case "touch":
                    TouchPhase phase = words.Count > 3 && words[3].ToLowerInvariant() == "ended" ? TouchPhase.Ended : TouchPhase.Began;
                    EngineHost.QueueTouch(new Vector3(Number(words, 1), Number(words, 2), 0), phase);
                    break;
                case "network":
                    Application.internetReachability = Word(words, 1).ToLowerInvariant() == "off"
                        ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "referrer":
                    EngineHost.Referrer = Word(words, 1);
                    break;
                case "pause":
                    EngineHost.Pause(true);
                    paused = true;
                    break;
                case "resume":
                    paused = false;
                    EngineHost.Pause(false);
                    break;
                case "show":
                    Show(words.Count > 1 ? words[1] : null);
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    Output.WriteLine("? unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            Output.WriteLine("! " + command + ": " + (e.InnerException ?? e).Message);
        }
        return !EngineHost.QuitRequested || QuitByGame();
    }

    static void Send(List<string> words)
    {
        string name = Word(words, 1), method = Word(words, 2);
        GameObject target = GameObject.Find(name);
        if (target == null)
        {
            Output.WriteLine("! send: no active object " + name);
            return;
        }
        target.SendMessage(method, words.Count > 3 ? Argument(words[3]) : null, SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// A tap's argument: a whole number, a number or text.
    /// </summary>
    static object Argument(string word)
    {
        int i;
        if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
        float f;
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
        return word;
    }

    /// <summary>
    /// One frame at the real-time pace of about 30 a second; false once the game has quit. While the
    /// application is paused the time passes and no frame steps the game.
    /// </summary>
    public static bool Frame()
    {
        long step = Stopwatch.Frequency / FramesPerSecond;
        long wait = nextFrameTicks - clock.ElapsedTicks;
        if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds((double)wait / Stopwatch.Frequency));
        nextFrameTicks = Math.Max(nextFrameTicks + step, clock.ElapsedTicks - step);
        Launch();
        if (!paused) EngineHost.Step(1);
        return !EngineHost.QuitRequested || QuitByGame();
    }

    /// <summary>
    /// Builds the Start scene once.
    /// </summary>
    static void Launch()
    {
        if (launched) return;
        launched = true;
        EngineHost.LoadScene("Start");
    }

    /// <summary>
    /// The game called Application.Quit: the application ends as on a device.
    /// </summary>
    static bool QuitByGame()
    {
        Quit();
        return false;
    }

    /// <summary>
    /// The application ends: OnApplicationQuit to every object.
    /// </summary>
    static void Quit()
    {
        EngineHost.Quit();
        Output.Flush();
    }

    /// <summary>
    /// The screen: the active hierarchy with each label's text, each sprite's name and each sound playing.
    /// </summary>
    static void Show(string name)
    {
        if (name == null)
        {
            foreach (var root in EngineHost.Roots())
            {
                if (root.activeSelf) Show(root, 0);
            }
            return;
        }
        GameObject go = GameObject.Find(name);
        if (go == null) Output.WriteLine("! show: no active object " + name);
        else Show(go, 0);
    }

    static void Show(GameObject go, int depth)
    {
        var text = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
        foreach (var label in go.GetComponents<UILabel>()) text.Append(" \"").Append(label.text).Append('"');
        foreach (var sprite in go.GetComponents<UISprite>()) text.Append(" [").Append(sprite.spriteName).Append(']');
        foreach (var credits in go.GetComponents<SlotCredits>()) text.Append(" credits ").Append(credits.credits);
        foreach (var audio in go.GetComponents<AudioSource>()) if (audio.isPlaying) text.Append(" (playing)");
        Output.WriteLine(text);
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.activeSelf) Show(child, depth + 1);
        }
    }

    /// <summary>
    /// The words of a command line; "quoted words" may hold spaces.
    /// </summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)")) words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Value);
        return words;
    }

    static string Word(List<string> words, int index)
    {
        if (index >= words.Count) throw new ArgumentException("missing argument " + index);
        return words[index];
    }

    static float Number(List<string> words, int index)
    {
        return float.Parse(Word(words, index), CultureInfo.InvariantCulture);
    }
}
