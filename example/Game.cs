/*
 * Runs the game from a text script on standard input. Main starts the first scene and passes each
 * line to Do until input ends or a quit is requested. Do turns a command into input state, a
 * button call or engine frames. Frame advances the engine one fixed step and prints scene changes
 * and quit requests, and Show lists the scene's texts and sprites. Debug.Log output and every
 * printed line go through Log and Print, which share _lastLog and _repeats, so a run of identical
 * log lines prints once followed by a count.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part, on the stand-in: loads the scenes, feeds the player's commands as input, runs the
/// frames and prints what the screen shows.
/// </summary>
public static class Game
{
    /// <summary>
    /// Every frame advances time by 0.02, so "wait 1" runs Math.Round(1 / 0.02) = 50 frames and
    /// "wait 0.01" runs none.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// The last log line printed, and how many identical lines came right after it; Print writes
    /// the count and resets both.
    /// </summary>
    private static string _lastLog;
    private static int _repeats;

    public static void Main()
    {
        Start();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Do(line);
        }
        // Print(null) writes no line but flushes any pending repeat count before the program ends.
        Print(null);
    }

    public static void Start()
    {
        // Invariant culture makes numbers print and parse the same on every machine, in this
        // thread and in any new one.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Debug.output = Log;
        // Register must come before LoadScene, which finds only scenes whose builders were already
        // registered.
        Scenes.Register();
        // A fixed seed makes Random.Range return the same sequence on every run, so a script
        // replays identically.
        UnityEngine.Random.InitState(0);
        Engine.QuitRequested = false;
        Engine.LoadScene("StartScene");
        Print("scene: StartScene");
    }

    /// <summary>Runs one input command, as the README lists them.</summary>
    public static void Do(string line)
    {
        // Splits on spaces and drops empty entries, so "key   Space" gives command "key" and
        // argument "Space", and a blank line gives command "".
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var command = words.FirstOrDefault() ?? "";
        var argument = string.Join(" ", words.Skip(1));
        KeyCode key = default;
        // Key names are checked before the switch, so a bad name is reported and no frame runs;
        // Enum.TryParse matches names case-sensitively.
        if ((command == "key" || command == "hold" || command == "release") && !Enum.TryParse(argument, out key))
        {
            Print("unknown key: " + argument);
            return;
        }
        switch (command)
        {
            // "mouse" needs exactly two numbers; any other form matches no case and is reported as
            // an unknown command.
            case "mouse" when words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                                                && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var y):
                Input.mousePosition = new Vector3(x, y, 0);
                break;
            case "key":
                // A frame runs at once, so that frame's scripts see the press.
                Input.Press(key);
                Frame();
                break;
            case "hold":
            case "release":
                // Holding or releasing runs no frame; time moves on only with the next key, click,
                // button or wait.
                Input.SetHeld(key, command == "hold");
                break;
            case "click":
                Input.Click();
                Frame();
                break;
            case "button":
                PressButton(argument);
                Frame();
                break;
            // A non-number argument falls to default, a negative one runs no frames, and the loop
            // stops early once a frame requests a quit.
            case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                for (int i = 0; i < Math.Round(seconds / FrameTime) && !Engine.QuitRequested; i++)
                {
                    Frame();
                }
                break;
            case "show":
                Show();
                break;
            case "":
                break;
            default:
                Print("unknown command: " + line);
                break;
        }
    }

    private static void Frame()
    {
        // The name is taken before the frame because Engine.Frame can load a pending scene at its
        // end.
        var scene = Engine.SceneName;
        Engine.Frame(FrameTime);
        if (Engine.SceneName != scene)
        {
            Print("scene: " + Engine.SceneName);
        }
        if (Engine.QuitRequested)
        {
            Print("Application.Quit");
        }
    }

    /// <summary>A UI button: the component under the cursor that has the method, else the first one.</summary>
    private static void PressButton(string method)
    {
        // Colliders sit in world units, so the mouse position is converted whenever a main camera
        // exists.
        var cursor = Camera.main != null ? Camera.main.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
        // A candidate is any component in the live scene whose type has a public method of that
        // name with no parameters.
        var candidates = Engine.Objects.SelectMany(o => o.GetComponents<Component>())
            .Where(c => c.GetType().GetMethod(method, Type.EmptyTypes) != null).ToList();
        // A circle of radius 0 on all layers (~0) returns the colliders that contain the cursor
        // point.
        var underCursor = Physics2D.OverlapCircleAll(cursor, 0, ~0).Select(c => c.gameObject).ToList();
        // With two matching components, the one under the cursor wins; if neither is under it, the
        // first in scene order is used.
        var target = candidates.FirstOrDefault(c => underCursor.Contains(c.gameObject)) ?? candidates.FirstOrDefault();
        if (target == null)
        {
            Print("no button " + method + " in the scene");
            return;
        }
        target.GetType().GetMethod(method, Type.EmptyTypes).Invoke(target, null);
    }

    private static void Show()
    {
        Print("scene " + Engine.SceneName);
        foreach (var shown in Engine.Objects)
        {
            var text = shown.GetComponent<Text>();
            if (text != null)
            {
                Print("  " + shown.name + ": " + text.text);
            }
            var sprite = shown.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                var animator = shown.GetComponent<Animator>();
                // Appends the Animator's integer parameter "state" when the object has an
                // Animator.
                var state = animator != null ? " state " + animator.GetInteger("state") : "";
                Print($"  {shown.name} at {shown.transform.position} rot {shown.transform.rotation.eulerAngles.z:0} "
                      + $"scale {(Vector2) shown.transform.localScale} sprite {sprite.sprite?.name ?? "-"} alpha {sprite.color.a:0.##}{state}");
            }
        }
    }

    /// <summary>Debug.Log lines as they happen; a line repeated at once is counted, not printed again.</summary>
    private static void Log(string line)
    {
        // Only a line identical to the one just printed is counted; any other Print in between
        // clears _lastLog, so the next copy prints again.
        if (line == _lastLog)
        {
            _repeats++;
            return;
        }
        Print(line);
        _lastLog = line;
    }

    private static void Print(string line)
    {
        if (_repeats > 0)
        {
            Console.WriteLine("  (" + _repeats + " more times)");
        }
        _repeats = 0;
        _lastLog = null;
        if (line != null)
        {
            Console.WriteLine(line);
        }
    }
}
