// The start: it does Unity's part and no more. It builds the scenes (Scenes.cs), loads "Menu", then reads one
// command a line from standard input, runs the frames (1/50 s each) and prints what the screen shows, until the
// input ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Setting the invariant culture makes every parse and formatted number here use a dot as
        // the decimal separator on any machine, including int.Parse in Run and the formatted
        // values that show prints.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Register fills SceneManager.scenes with the builder stored under "Menu", so it has to
        // run before LoadScene asks for that name.
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        // One frame runs before any input is read, so the first command acts on a menu that has
        // already had a frame.
        Engine.Frame();
        // The loop checks hasQuit before reading, so once the game quits no further line is taken
        // from input.
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null) Commands.Run(line);
    }
}

public static class Commands
{
    public const string Help = "commands: click NAME | type NAME TEXT | slide NAME VALUE | key KEY[+KEY...] [FRAMES] | mouse DX DY [FRAMES] | wait SECONDS | show";

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// A missing object or a missing component both throw ArgumentException, which Run catches; for
    /// example, "click PseudoInput" finds the object but no Button and prints "no Button named
    /// PseudoInput on the screen".
    /// </summary>
    static T Find<T>(string name) where T : Component =>
        GameObject.Find(name)?.GetComponent<T>() ?? throw new ArgumentException($"no {typeof(T).Name} named {name} on the screen");

    public static void Frames(int count)
    {
        // This stops early once the game quits, so a long wait ends at the quitting frame.
        for (var i = 0; i < count && !Application.hasQuit; i++) Engine.Frame();
    }

    public static void Run(string line)
    {
        // Splitting into at most three parts keeps spaces in typed text: "type IpInput a b" gives
        // "a b" as the third word, and an empty line gives a single empty word.
        var words = line.Trim().Split(' ', 3);
        // The frame count defaults to 1, and a non-number throws FormatException, which the catch
        // below reports.
        int FramesAt(int i) => words.Length > i ? int.Parse(words[i]) : 1;
        try
        {
            switch (words[0])
            {
                case "click":
                    Find<Button>(words[1]).onClick.Invoke();
                    Frames(1);
                    break;
                case "type":
                    Find<TMP_InputField>(words[1]).text = words.Length > 2 ? words[2] : "";
                    Frames(1);
                    break;
                case "slide":
                    Find<Slider>(words[1]).value = Number(words[2]);
                    Frames(1);
                    break;
                case "key":
                    // An unknown key name makes Enum.Parse throw ArgumentException; "key
                    // W+LeftShift 5" holds both keys for 5 frames, then they are released.
                    Input.held.UnionWith(words[1].Split('+').Select(Enum.Parse<KeyCode>).ToList());
                    Frames(FramesAt(2));
                    Input.Release();
                    break;
                case "mouse":
                    // This splits again without a limit, because the three-part split would leave
                    // "DY FRAMES" as one word.
                    words = line.Trim().Split(' ');
                    (Input.axes["Mouse X"], Input.axes["Mouse Y"]) = (Number(words[1]), Number(words[2]));
                    Frames(FramesAt(3));
                    // Clearing the axes after the frames keeps one mouse move from repeating in
                    // later frames.
                    Input.axes.Clear();
                    break;
                case "wait":
                    // Seconds become whole frames: "wait 1.5" at 0.02 s per frame runs 75 frames,
                    // and a negative time runs none.
                    Frames((int)MathF.Round(Number(words[1]) / Time.deltaTime));
                    break;
                case "show":
                    View.Show();
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
        catch (Exception e) when (e is ArgumentException or FormatException or IndexOutOfRangeException)
        {
            // Only missing names, bad numbers and missing arguments are reported here; any other
            // exception ends Main.
            Console.WriteLine($"cannot do \"{line.Trim()}\": {e.Message}");
        }
    }
}
