// The host: does Unity's part for the game and nothing else. It loads the first scene ("Splash", or the
// scene named as the first argument), steps frames of 1/30 s, reads one command a line from the
// standard input and prints the game's log. End of input quits the application as a device would.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Program
{
    public static int Main(string[] args)
    {
        // The first argument, when given, names the scene to load instead of "Splash"; all
        // commands answer on the console's standard output.
        Session session = new Session(args.Length > 0 ? args[0] : "Splash", System.Console.Out);
        string line;
        // Engine.quitRequested is checked before each ReadLine, so no further line is read once a
        // command or the game has made the application quit.
        while (!Engine.quitRequested && (line = System.Console.In.ReadLine()) != null)
            session.Command(line);
        // Input ran out without a quit, so "quit" goes through Command like a typed line: it is
        // echoed, the quit notice is printed and the output flushed.
        if (!Engine.quitRequested)
            session.Command("quit");
        return 0;
    }
}

/// <summary>One run of the game: the first scene, then frames and input as the commands say.</summary>
public class Session
{
    readonly TextWriter m_out;

    public Session(string firstScene, TextWriter output)
    {
        m_out = output;
        System.Reflection.Assembly.Load("Game"); // the game's scripts, as Unity loads them before the first scene
        Engine.LoadScene(firstScene);
        Engine.Step();
    }

    /// <summary>Frames for that long; while the application is paused no frame runs and real time passes.</summary>
    public void Wait(float seconds)
    {
        if (Engine.paused)
        {
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
            return;
        }
        // Every wait steps at least one frame. For example, 0.5 s at 1/30 s a frame is 15 frames,
        // while 0.01 s rounds to 0 frames and is raised to 1.
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameTime));
        // Stops early once the game asks to quit, so no frame runs after quitting.
        for (int i = 0; i < frames && !Engine.quitRequested; i++)
        {
            FingerGestures.Hold();
            Engine.Step();
        }
    }

    public void Command(string line)
    {
        // Splits on whitespace into at most two words: the verb, and the rest left whole. For
        // example, "gui  Start Game" gives "gui" and "Start Game", so names with spaces reach
        // click, gui, type and key. Blank lines and lines starting with # are dropped without an
        // echo.
        string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        string verb = words[0].ToLowerInvariant();
        string rest = words.Length > 1 ? words[1].Trim() : "";
        m_out.WriteLine("> " + line.Trim());
        try
        {
            // The quit state is taken before the command runs, so the notice is printed only by
            // the command that caused the quit.
            bool running = !Engine.quitRequested;
            Run(verb, rest);
            if (running && Engine.quitRequested)
                m_out.WriteLine("(the application has quit)");
        }
        catch (FormatException)
        {
            // Reached when a number doesn't parse. Any exception other than the two caught here
            // leaves Command before the Flush.
            m_out.WriteLine("? usage: " + Usage(verb));
        }
        catch (IndexOutOfRangeException)
        {
            // Reached when a command has too few numbers, for example "tap 10", where p[1] is out
            // of range.
            m_out.WriteLine("? usage: " + Usage(verb));
        }
        m_out.Flush();
    }

    static string Usage(string verb)
    {
        switch (verb)
        {
            case "wait": return "wait SECONDS";
            case "tap": return "tap X Y";
            case "swipe": return "swipe X1 Y1 X2 Y2";
            case "hold": return "hold X Y SECONDS";
            // Verbs with no usage text listed here show just the verb.
            default: return verb;
        }
    }

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same on every locale, and "0,5" fails into
    /// the usage message.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    void Run(string verb, string rest)
    {
        // The numeric arguments come from the rest split on whitespace; verbs that take a name use
        // rest whole instead.
        string[] p = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (verb)
        {
            case "wait":
                Wait(F(p[0]));
                break;
            case "click":
                if (!UICamera.Click(rest))
                    m_out.WriteLine("? nothing clickable named " + rest);
                // A frame is stepped even when nothing was clicked.
                Wait(Engine.FrameTime);
                break;
            case "tap":
                FingerGestures.Down(0, new Vector2(F(p[0]), F(p[1])));
                Wait(Engine.FrameTime);
                FingerGestures.Up(0, new Vector2(F(p[0]), F(p[1])));
                Wait(Engine.FrameTime);
                break;
            case "swipe":
                // For example, "swipe 0 0 100 0" presses at 0,0, then moves to 25, 50, 75 and 100
                // after one frame each, and lifts at 100,0: five frames in all.
                Vector2 from = new Vector2(F(p[0]), F(p[1])), to = new Vector2(F(p[2]), F(p[3]));
                FingerGestures.Down(0, from);
                for (int i = 1; i <= 4; i++)
                {
                    Wait(Engine.FrameTime);
                    FingerGestures.Move(0, from + (to - from) * (i / 4f));
                }
                FingerGestures.Up(0, to);
                Wait(Engine.FrameTime);
                break;
            case "hold":
                FingerGestures.Down(0, new Vector2(F(p[0]), F(p[1])));
                Wait(F(p[2]));
                FingerGestures.Up(0, new Vector2(F(p[0]), F(p[1])));
                Wait(Engine.FrameTime);
                break;
            case "key":
                KeyCode key;
                // Matches the KeyCode name ignoring case.
                if (!Enum.TryParse(rest, true, out key))
                {
                    m_out.WriteLine("? no key " + rest);
                    break;
                }
                Input.PressKey(key);
                Wait(2 * Engine.FrameTime);
                break;
            case "gui":
                GUI.Press(rest);
                Wait(2 * Engine.FrameTime);
                break;
            case "type":
                GUI.Type(rest);
                Wait(Engine.FrameTime);
                break;
            case "alert":
                // Without a pending alert the problem is reported, but the two frames are still
                // stepped.
                if (EtceteraAndroid.PendingAlert == null)
                    m_out.WriteLine("? no alert is shown");
                else
                    EtceteraAndroid.AnswerAlert(rest);
                Wait(2 * Engine.FrameTime);
                break;
            case "pause":
                // Pausing steps no frame; waits made while paused sleep in real time instead.
                Engine.Pause(true);
                break;
            case "resume":
                Engine.Pause(false);
                Wait(Engine.FrameTime);
                break;
            case "screen":
                // Write is used rather than WriteLine because each line the method appends already
                // ends in a line break.
                m_out.Write(Screen());
                break;
            case "quit":
                Engine.Quit();
                break;
            default:
                m_out.WriteLine("? commands: wait SECONDS, click OBJECT, tap X Y, swipe X1 Y1 X2 Y2, hold X Y SECONDS, key NAME, gui CAPTION, type TEXT, alert BUTTON, pause, resume, screen, quit");
                break;
        }
    }

    /// <summary>The visible UI: NGUI's screens with their labels, sprites and buttons, what OnGUI drew, the
    /// objects the main camera shows on the field (at screen pixels), the sounds playing and an open alert.</summary>
    public string Screen()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append(UICamera.Describe());
        // The OnGUI section is printed only when the last frame drew something.
        if (GUI.lastFrame.Count > 0)
        {
            text.AppendLine("OnGUI:");
            foreach (string item in GUI.lastFrame)
                text.AppendLine("  " + item);
        }
        Camera view = Camera.main;
        if (view != null)
            foreach (Renderer shown in UnityEngine.Object.FindObjectsOfType<Renderer>())
            {
                Vector3 at = view.WorldToScreenPoint(shown.transform.position);
                // A renderer is listed only when it is enabled and its position falls within the
                // screen's pixel bounds. For example, a position at 640,360 on a 1280×720 screen
                // is listed as "at 640 360", with "(Clone)" removed from its name.
                if (shown.enabled && at.x >= 0 && at.x <= UnityEngine.Screen.width && at.y >= 0 && at.y <= UnityEngine.Screen.height)
                    text.AppendLine(string.Format("Field: {0} at {1:F0} {2:F0}", shown.name.Replace("(Clone)", ""), at.x, at.y));
            }
        // Only sources that are playing are listed, with "(loop)" added when the source loops.
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            if (source.isPlaying)
                text.AppendLine("Playing: " + source.clip.name + (source.loop ? " (loop)" : "") + " on " + source.name);
        if (EtceteraAndroid.PendingAlert != null)
            text.AppendLine("Alert: " + EtceteraAndroid.PendingAlert);
        return text.ToString();
    }
}
