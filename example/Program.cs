// The start: plays the engine's part on the console — reads one command a line, feeds it in as input, runs the frames and prints the picture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Main sets up the folder, logging and screen, starts the scenes and prints the first picture.
    /// It then runs the command loop: each line is split into words, checked, played and followed
    /// by a new picture, until input ends, "quit" is read or the game quits.
    /// </summary>
    public static void Main()
    {
        // GAME_DATA, when set and not empty, is used as the persistent folder as it stands;
        // otherwise the folder is "BirdGrid" under the local application data folder.
        string dir = Environment.GetEnvironmentVariable("GAME_DATA");
        if (string.IsNullOrEmpty(dir))
        {
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(local))
            {
                // When the platform gives no local application data folder, the user profile's
                // .local/share is used instead.
                local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            }
            dir = Path.Combine(local, "BirdGrid");
        }
        Directory.CreateDirectory(dir);
        Console.WriteLine("Persistent folder: " + dir);
        // Log text no longer goes to the default output; each message reaches the console once,
        // through the handler below, as "[type] message".
        Debug.Output = TextWriter.Null;
        Debug.Logged += (type, message) => Console.WriteLine("[" + type + "] " + message);
        // The screen size and resolution list are set before Scenes.Start, so the first loaded
        // scene already sees them.
        Screen.width = 1280;
        Screen.height = 720;
        Screen.resolutions = new[] { Size(800, 600), Size(1024, 768), Size(1280, 720), Size(1920, 1080) };
        Scenes.Start(dir);
        Console.Write(Picture.Draw());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Words, or "quoted words" for names with spaces.
            string[] words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
            // Empty lines and lines whose first word starts with # are skipped without an echo or
            // a picture.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit")
            {
                break;
            }
            // Play runs only when Check gives null, so a bad command runs no frames; an error is
            // printed instead of a picture.
            string error = Check(words) ?? Play(words);
            if (error != null)
            {
                Console.WriteLine(error);
                continue;
            }
            Console.Write(Picture.Draw());
            // The game can quit from a command, such as a menu button, which ends the loop before
            // more input is read.
            if (Application.HasQuit)
            {
                break;
            }
        }
        // Application.Quit is called only when the game has not quit already, and Scenes.End
        // always runs after it.
        if (!Application.HasQuit)
        {
            Application.Quit();
        }
        Scenes.End();
    }

    static Resolution Size(int a_W, int a_H)
    {
        return new Resolution { width = a_W, height = a_H, refreshRate = 60 };
    }

    // Each command's least argument count and argument kinds (n a number, anything else a word).
    static readonly Dictionary<string, (int, string)> s_Commands = new Dictionary<string, (int, string)>
    {
        { "wait", (1, "n") }, { "key", (1, "wn") }, { "mouse", (2, "nn") }, { "click", (2, "nn") },
        { "drag", (4, "nnnnwn") }, { "scroll", (1, "n") }, { "tap", (2, "nn") }, { "swipe", (4, "nnnn") },
        { "pinch", (4, "nnnnnn") }, { "toggle", (1, "w") }, { "pick", (2, "ww") }, { "send", (2, "ww") },
        { "load", (1, "w") },
    };

    /// <summary>
    /// Checks a command's arguments and target before any frame runs; gives the fault or null.
    /// </summary>
    static string Check(string[] words)
    {
        // A name that is not in the table passes with null, so Play can take it as a key name.
        if (!s_Commands.TryGetValue(words[0], out var spec))
        {
            return null;
        }
        // For example "drag 1 2 3" has three arguments against the four drag needs, so it is
        // refused.
        if (words.Length - 1 < spec.Item1)
        {
            return "missing arguments: " + string.Join(" ", words);
        }
        // Only as many words as the kind string has letters are checked, and words beyond it pass
        // unchecked; for "key space 0.5" only 0.5 must be a number.
        for (int i = 1; i < words.Length && i <= spec.Item2.Length; ++i)
        {
            if (spec.Item2[i - 1] == 'n' && !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                return "not a number: " + words[i];
            }
        }
        if (words[0] == "load" && !Application.CanStreamedLevelBeLoaded(words[1]))
        {
            return "no scene named " + words[1];
        }
        if (words[0] == "toggle" || words[0] == "pick" || words[0] == "send")
        {
            // GameObject.Find returns only active objects; for send the object alone is needed,
            // with no component check.
            GameObject go = GameObject.Find(words[1]);
            if (go == null)
            {
                return "no active object named " + words[1];
            }
            if (words[0] == "toggle" && go.GetComponent<UIToggle>() == null || words[0] == "pick" && go.GetComponent<UIPopupList>() == null)
            {
                return words[1] + " has no " + (words[0] == "toggle" ? "UIToggle" : "UIPopupList");
            }
        }
        return null;
    }

    static float F(string a_S)
    {
        return float.Parse(a_S, CultureInfo.InvariantCulture);
    }

    static Vector2 At(string[] words, int i)
    {
        // When fewer than two words remain from i the point is (0,0); pinch uses this for a
        // missing DX DY.
        return words.Length > i + 1 ? new Vector2(F(words[i]), F(words[i + 1])) : Vector2.zero;
    }

    static int Button(string[] words, int i)
    {
        // A missing word or any other word gives 0; "right" gives 1 and "middle" gives 2.
        return words.Length <= i ? 0 : words[i] == "right" ? 1 : words[i] == "middle" ? 2 : 0;
    }

    /// <summary>
    /// Feeds one checked command in; gives a fault when it is no command. Every command but wait
    /// ends with one second of play.
    /// </summary>
    static string Play(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                // wait runs just the given seconds, without the extra second the other commands
                // end with.
                Engine.Run(F(words[1]));
                return null;
            case "key":
                return PressKey(words[1], words.Length > 2 ? F(words[2]) : 0);
            case "mouse":
                Input.mousePosition = At(words, 1);
                break;
            case "click":
                Input.mousePosition = At(words, 1);
                // One frame with the mouse already moved comes before the press, and the press
                // holds for one frame before release.
                Engine.Frame();
                Input.SetMouseButton(Button(words, 3), true);
                Engine.Frame();
                Input.SetMouseButton(Button(words, 3), false);
                break;
            case "drag":
                Input.mousePosition = At(words, 1);
                Engine.Frame();
                Input.SetMouseButton(Button(words, 5), true);
                Engine.Frame();
                // The move lasts 1 second unless a time is given, at 60 frames a second with at
                // least one frame; 0.5 gives 30 frames, and step i of 30 lies at i/30 of the way,
                // so the last frame reaches the end point.
                int frames = Math.Max(1, (int)((words.Length > 6 ? F(words[6]) : 1) * 60));
                for (int i = 1; i <= frames; ++i)
                {
                    Input.mousePosition = Vector2.Lerp(At(words, 1), At(words, 3), (float)i / frames);
                    Engine.Frame();
                }
                Input.SetMouseButton(Button(words, 5), false);
                break;
            case "scroll":
                // The wheel value lasts one frame and is then reset to 0.
                Input.SetAxis("Mouse ScrollWheel", F(words[1]));
                Engine.Frame();
                Input.SetAxis("Mouse ScrollWheel", 0);
                break;
            case "tap":
                // With 0 moves Fingers gives just two frames at the point: Began, then Ended.
                Fingers(new[] { At(words, 1) }, new[] { At(words, 1) }, 0);
                break;
            case "swipe":
                Fingers(new[] { At(words, 1) }, new[] { At(words, 3) }, 10);
                break;
            case "pinch":
                // Two fingers side by side about a centre; their distance goes from D1 to D2 while
                // the centre moves by DX DY.
                Vector2 from = new Vector2(F(words[3]) / 2, 0), to = new Vector2(F(words[4]) / 2, 0), end = At(words, 1) + At(words, 5);
                // "pinch 100 100 50 150" puts the fingers at (75,100) and (125,100) and ends them
                // at (25,100) and (175,100).
                Fingers(new[] { At(words, 1) - from, At(words, 1) + from }, new[] { end - to, end + to }, 10);
                break;
            case "toggle":
                UIToggle toggle = GameObject.Find(words[1]).GetComponent<UIToggle>();
                toggle.value = !toggle.value;
                break;
            case "pick":
                // The words after the name are joined with spaces, so "pick Quality Very High"
                // sets "Very High".
                GameObject.Find(words[1]).GetComponent<UIPopupList>().value = string.Join(" ", words, 2, words.Length - 2);
                break;
            case "load":
                Application.LoadLevel(words[1]);
                break;
            case "send":
                if (words.Length > 3)
                {
                    GameObject.Find(words[1]).SendMessage(words[2], Arg(words[3]));
                }
                else
                {
                    GameObject.Find(words[1]).SendMessage(words[2]);
                }
                break;
            default:
                // Any other first word is tried as a key name, pressed for one frame with no extra
                // hold.
                return PressKey(words[0], 0);
        }
        // Every case that breaks out of the switch ends with one second of play.
        Engine.Run(1);
        return null;
    }

    static object Arg(string a_S)
    {
        // The order decides the type: "3" gives an int, "0.5" a float, "true" a bool, and anything
        // else stays a string.
        if (int.TryParse(a_S, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
        {
            return i;
        }
        if (float.TryParse(a_S, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
        {
            return f;
        }
        return bool.TryParse(a_S, out bool b) ? b : (object)a_S;
    }

    /// <summary>
    /// Holds the key for one frame and a_Seconds more, releases it and plays one second.
    /// </summary>
    static string PressKey(string a_Name, float a_Seconds)
    {
        // Names that do not start with a letter are refused, since Enum.TryParse would also accept
        // numeric text such as "5".
        if (!char.IsLetter(a_Name[0]) || !Enum.TryParse(a_Name, true, out KeyCode key))
        {
            return "unknown command or key: " + a_Name;
        }
        Input.SetKey(key, true);
        Engine.Frame();
        Engine.Run(a_Seconds);
        Input.SetKey(key, false);
        Engine.Run(1);
        return null;
    }

    /// <summary>
    /// Fingers touch down at a_From, move in a_Moves frames to a_To and lift there.
    /// </summary>
    static void Fingers(Vector2[] a_From, Vector2[] a_To, int a_Moves)
    {
        Touch[] touches = new Touch[a_From.Length];
        // Steps run from 0 to a_Moves+1: step 0 is Began, steps 1 to a_Moves are Moved and the
        // last is Ended; 10 moves give 12 frames.
        for (int step = 0; step <= a_Moves + 1; ++step)
        {
            for (int i = 0; i < touches.Length; ++i)
            {
                Vector2 at = Vector2.Lerp(a_From[i], a_To[i], a_Moves == 0 ? 1 : Mathf.Clamp01((float)step / a_Moves));
                touches[i] = new Touch
                {
                    fingerId = i, tapCount = 1, position = at, deltaPosition = step == 0 ? Vector2.zero : at - touches[i].position,
                    phase = step == 0 ? TouchPhase.Began : step > a_Moves ? TouchPhase.Ended : TouchPhase.Moved,
                };
            }
            Input.SetTouches(touches);
            Engine.Frame();
        }
        // After the Ended frame the touch list is emptied, so later frames see no fingers.
        Input.SetTouches();
    }
}
