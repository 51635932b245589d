/*
 * Reads commands from standard input until end of input or "quit", turns each into simulated touch
 * or mouse input, collision messages or queries, and drives the engine one frame at a time through
 * EngineHost. The constructor sets the screen and system, registers the scenes and loads Title
 * before any command is read. The fingers map holds every pressed finger between frames, and Frame
 * turns it into touches or mouse state. After each command that changes state, Report diffs the
 * screen lines against the last set printed; query commands return before that and print no diff.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the engine's part for the game: builds its scenes, runs the frames and takes typed
/// commands, one a line (README.md lists them). Screen pixels count from the bottom-left corner.
/// After each command it prints what changed on screen; sounds, scene loads and requests are
/// printed as they happen.
/// </summary>
public class Host
{
    /// <summary>
    /// True when the OS string names iPhone or Android; then input goes out as touches, otherwise
    /// finger 0 alone acts as the mouse and other fingers send nothing.
    /// </summary>
    readonly bool phone;
    /// <summary>
    /// Held fingers by id, kept sorted so touches are built in ascending finger order; an entry
    /// stays until its Ended frame has been built.
    /// </summary>
    readonly SortedDictionary<int, Vector2> fingers = new SortedDictionary<int, Vector2>();
    /// <summary>
    /// The screen lines last printed, which Report diffs against; it starts empty, so the first
    /// Report prints every line with "+".
    /// </summary>
    List<string> shown = new List<string>();

    public static void Main(string[] args)
    {
        string os = "Android OS 4.4.2 / API-19 (KOT49H/1234)";
        int width = 1136, height = 640;
        // Arguments are read in pairs, so a trailing flag with no value is ignored; --screen takes
        // WIDTHxHEIGHT, e.g. 800x480 gives width 800 and height 480, and int.Parse throws on
        // anything else.
        for (int i = 0; i + 1 < args.Length; i += 2) {
            if (args[i] == "--os")
                os = args[i + 1];
            if (args[i] == "--screen") {
                string[] size = args[i + 1].Split('x');
                width = int.Parse(size[0]);
                height = int.Parse(size[1]);
            }
        }
        Host host = new Host(os, width, height);
        string line;
        while ((line = Console.ReadLine()) != null && host.Run(line)) {
        }
    }

    public Host(string os, int width, int height)
    {
        phone = os.Contains("iPhone") || os.Contains("Android");
        EngineHost.SetScreen(width, height);
        // The second value is the machine name with each character's code written in lowercase
        // hex, at least two digits each, e.g. "AB" becomes "4142".
        EngineHost.SetSystem(os, string.Concat(Environment.MachineName.Select(c => ((int)c).ToString("x2"))));
        // Scenes must be registered before the first load; the opening frame and report then print
        // the title screen as added lines.
        Scenes.Register();
        EngineHost.LoadScene("Title");
        Frame();
        Report();
    }

    /// <summary>Runs one command; false once the program should end.</summary>
    public bool Run(string line)
    {
        // Runs of spaces collapse, so "tap  5 6" reads as tap 5 6; an all-space line yields no
        // words and is skipped like an empty one.
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (w.Length == 0 ? "" : w[0]) {
        case "":
            return true;
        case "quit":
            return false;
        case "frames":
            // A count of zero or less runs no frame, though the report still follows.
            for (int i = int.Parse(w[1]); i > 0; i--)
                Frame();
            break;
        case "tap":
            // A tap is two frames on finger 0: Began, then Ended, which removes the finger.
            Press(0, Point(w));
            Lift(0);
            break;
        case "down":
            // The finger is the fourth word and defaults to 0.
            Press(Finger(w, 3), Point(w));
            break;
        case "move":
            // The position is set even for a finger not yet held, which then counts as held from
            // this frame on.
            fingers[Finger(w, 3)] = Point(w);
            Frame(Finger(w, 3), TouchPhase.Moved);
            break;
        case "up":
            // Here the finger is the second word, e.g. "up 2"; lifting a finger that is not held
            // runs no frame.
            Lift(Finger(w, 1));
            break;
        case "key":
            Frame(-1, TouchPhase.Stationary, w.Length > 1 && w[1] == "back");
            break;
        case "trigger":
            Touch(w[1], w.Length > 2 && w[2] == "stay" ? "OnTriggerStay" : "OnTriggerEnter");
            break;
        case "hit":
            Touch(w[1], "OnCollisionEnter");
            break;
        case "screen":
            // Prints every line and makes it the new base, so the next report lists only changes
            // since this listing.
            shown = ScreenLines();
            shown.ForEach(Console.WriteLine);
            return true;
        case "show":
            Show(w[1]);
            return true;
        case "prefs":
            Console.Write(File.Exists(PlayerPrefs.FilePath) ? File.ReadAllText(PlayerPrefs.FilePath) : "");
            return true;
        default:
            Console.WriteLine("unknown command: " + w[0]);
            return true;
        }
        Report();
        return true;
    }

    static Vector2 Point(string[] w) { return new Vector2(float.Parse(w[1]), float.Parse(w[2])); }
    static int Finger(string[] w, int at) { return w.Length > at ? int.Parse(w[at]) : 0; }

    void Press(int finger, Vector2 point)
    {
        fingers[finger] = point;
        Frame(finger, TouchPhase.Began);
    }

    void Lift(int finger)
    {
        if (fingers.ContainsKey(finger))
            Frame(finger, TouchPhase.Ended);
    }

    /// <summary>One frame, with every held finger touching (on phones) or finger 0 as the mouse.</summary>
    void Frame(int finger = -1, TouchPhase phase = TouchPhase.Stationary, bool backKey = false)
    {
        // Only the named finger gets the phase; the rest, and all of them when finger is -1, stay
        // Stationary.
        List<Touch> touches = fingers.Select(f => new Touch { fingerId = f.Key, position = f.Value, phase = f.Key == finger ? phase : TouchPhase.Stationary }).ToList();
        bool held = fingers.ContainsKey(0), mouse = !phone && finger == 0;
        // On desktop a tap runs Began with the three button flags press true, held true, release
        // false, then Ended with false, false, true; on phones all three are false and the touches
        // array carries the input.
        EngineHost.SetInput(phone ? touches.ToArray() : null, held ? fingers[0] : Vector2.zero,
                            mouse && phase == TouchPhase.Began, !phone && held && !(mouse && phase == TouchPhase.Ended), mouse && phase == TouchPhase.Ended, backKey);
        // The finger is dropped only after its Ended touch has been handed over, so the engine
        // sees it ending in this frame and the next frame no longer lists it.
        if (phase == TouchPhase.Ended)
            fingers.Remove(finger);
        EngineHost.RunFrame();
    }

    /// <summary>The player's active body (its collider solid) enters NAME's trigger or hits it.</summary>
    void Touch(string name, string message)
    {
        GameObject target = GameObject.Find(name);
        Collider body = ActiveBody();
        if (target == null || body == null) {
            Console.WriteLine("no " + (target == null ? name : "player body") + " here");
            return;
        }
        if (message == "OnCollisionEnter")
            target.SendMessage(message, new Collision { gameObject = body.gameObject, contacts = new[] { new ContactPoint { thisCollider = target.collider, otherCollider = body } } });
        else
            target.SendMessage(message, body);
        Frame();
    }

    /// <summary>The collider of the player's active body: the one that is solid.</summary>
    public static Collider ActiveBody()
    {
        // The first Player-tagged object whose collider is enabled and not a trigger; in the
        // stage's starting drone form the goat's box is a trigger, so this picks the drone.
        return GameObject.FindGameObjectsWithTag("Player").Select(go => go.collider).FirstOrDefault(c => c != null && c.enabled && !c.isTrigger);
    }

    static void Show(string name)
    {
        // GameObject.Find returns only active objects, so an inactive one reads as gone.
        GameObject go = GameObject.Find(name);
        if (go == null) {
            Console.WriteLine(name + ": inactive or gone");
            return;
        }
        Rigidbody body = go.rigidbody;
        Console.WriteLine(name + ": active, position " + go.transform.position + ", euler " + go.transform.eulerAngles + (body != null ? ", velocity " + body.velocity : ""));
    }

    /// <summary>The enabled GUI textures and texts of the active objects, and the cover layer while
    /// it is drawn.</summary>
    public static List<string> ScreenLines()
    {
        List<string> lines = new List<string>();
        // Textures come first, then texts, then what OnGUI drew; a GUIText's newlines are escaped
        // so each entry stays on one line.
        foreach (GUITexture t in UnityEngine.Object.FindObjectsOfType<GUITexture>())
            if (t.enabled)
                lines.Add("texture " + t.name + " " + t.GetScreenRect());
        foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>())
            if (t.enabled)
                lines.Add("text " + t.name + " \"" + t.text.Replace("\n", "\\n") + "\" " + t.GetScreenRect());
        foreach (GUI.Drawn d in EngineHost.Drawn)
            lines.Add((d.label == null ? "cover " : "label \"" + d.label + "\" ") + d.color);
        return lines;
    }

    void Report()
    {
        List<string> now = ScreenLines();
        // Except compares as sets: lines with equal text collapse, so two identical entries show
        // as one, and a change in only their count prints nothing.
        foreach (string gone in shown.Except(now))
            Console.WriteLine("- " + gone);
        foreach (string added in now.Except(shown))
            Console.WriteLine("+ " + added);
        shown = now;
    }
}
