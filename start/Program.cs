// The start: registers the scenes and prefabs, loads scene 0 and runs the frame loop on device input read from standard input.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Printed whenever Run rejects a command or its argument.
    /// </summary>
    const string Usage = "commands: click NAME|A/B/C, tap X Y, swipe up|down|left|right, key NAME, focus true|false, wait SECONDS, look, quit";

    public static int Main(string[] args)
    {
        Scenes.Register();
        // Scene 0 is the one Scenes registers as Intro. One step after loading it lets its objects
        // start before any input is read.
        Application.LoadLevel(0);
        EngineHost.Step();
        string line;
        // The loop ends when the engine asks to quit, when input runs out, or on "quit".
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without stepping a frame.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            int space = line.IndexOf(' ');
            // The command is split off at the first space, so "tap 10 20" gives command "tap" and
            // argument "10 20".
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (command == "quit") break;
            // Every line that is not skipped advances one frame, even when it was rejected.
            if (!Run(command, argument)) Console.WriteLine(Usage);
            EngineHost.Step();
        }
        EngineHost.Quit();
        return 0;
    }

    static bool Run(string command, string argument)
    {
        float x, y, seconds;
        bool focus;
        switch (command)
        {
            case "click":
                // GameObject.Find finds only active objects, by a plain name or by an "A/B/C"
                // hierarchy path.
                GameObject go = GameObject.Find(argument);
                if (go == null) Console.WriteLine("click: no active object " + argument);
                else UICamera.Click(go);
                // A missing object still counts as a valid command, so Usage is not printed.
                return true;
            case "tap":
                string[] xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Invariant culture makes "1.5" parse the same whatever the machine's locale.
                if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return false;
                EngineHost.TouchBegin(new Vector2(x, y));
                EngineHost.Step();
                // The touch ends here, and the main loop's next Step delivers that release.
                EngineHost.TouchEnd(new Vector2(x, y));
                return true;
            case "swipe":
                Vector2 direction;
                switch (argument)
                {
                    case "up": direction = new Vector2(0f, 1f); break;
                    case "down": direction = new Vector2(0f, -1f); break;
                    case "left": direction = new Vector2(-1f, 0f); break;
                    case "right": direction = new Vector2(1f, 0f); break;
                    default: return false;
                }
                Swipe(direction);
                return true;
            case "key":
                KeyCode key;
                // The match ignores case, so "space" selects KeyCode.Space.
                if (!Enum.TryParse(argument, true, out key)) return false;
                EngineHost.KeyDown(key);
                return true;
            case "focus":
                if (!bool.TryParse(argument, out focus)) return false;
                EngineHost.Focus(focus);
                return true;
            case "wait":
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return false;
                EngineHost.Run(seconds);
                return true;
            case "look":
                // what is on screen: hidden panels and widgets are parked far off to the side
                foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
                    if (label.enabled && !string.IsNullOrEmpty(label.text) && Mathf.Abs(label.transform.position.x) < 5000f) Console.WriteLine(PathOf(label.transform) + ": " + label.text.Replace("\n", "\\n"));
                return true;
        }
        return false;
    }

    // a touch dragged 200 px from the middle of the screen over four frames
    public static void Swipe(Vector2 direction)
    {
        // On an 800×600 screen a right swipe starts at (400, 300), moves through x = 450, 500, 550
        // and 600, and ends at 600.
        Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        EngineHost.TouchBegin(start);
        EngineHost.Step();
        for (int i = 1; i <= 4; i++)
        {
            EngineHost.TouchMove(start + direction * (50f * i));
            EngineHost.Step();
        }
        EngineHost.TouchEnd(start + direction * 200f);
    }

    static string PathOf(Transform t)
    {
        var path = new StringBuilder(t.name);
        // Each parent's name is put in front of the path, building a string like "UI
        // Root/Camera/Label".
        for (Transform p = t.parent; p != null; p = p.parent) path.Insert(0, p.name + "/");
        return path.ToString();
    }
}
