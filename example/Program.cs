// The start: does the engine's part. Registers the scenes, loads Home, then runs typed commands from
// standard input until its end or Application.Quit.
using System;
using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const string Usage = "Commands: tap X Y | click NAME METHOD [ARG] | wait SECONDS | show";

    static void Main(string[] args)
    {
        PlayerPrefs.Open(Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt");
        Begin(args.Length > 0 ? args[0] : "example/levels");
        Console.WriteLine(Usage);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
    }

    // Registers the scenes of the levels folder and loads Home (build index 0).
    public static void Begin(string levelsFolder)
    {
        Scenes.Register(levelsFolder);
        SceneManager.LoadScene(0);
        Engine.Run(0.05f);
    }

    public static void Run(string line)
    {
        string[] word = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        string command = word.Length > 0 ? word[0] : "";
        if (command == "tap" && word.Length == 3 && int.TryParse(word[1], out int x) && int.TryParse(word[2], out int y))
        {
            Engine.Tap(new Vector3(x + 0.5f, y + 0.5f, 0));
        }
        else if (command == "click" && word.Length >= 3)
        {
            // A press, then the frames that a scene load and its Start calls take.
            Engine.Press(word[1], word[2], word.Length > 3 ? Argument(word[3]) : null);
            Engine.Run(0.05f);
        }
        else if (command == "wait" && word.Length == 2 && float.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Engine.Run(seconds);
        }
        else if (command == "show")
        {
            Show();
        }
        else
        {
            Console.WriteLine(Usage);
        }
    }

    // A number is passed as int or float, anything else as a string.
    static object Argument(string text)
    {
        if (int.TryParse(text, out int i)) return i;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        return text;
    }

    static void Show()
    {
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name);
        foreach (GameObject go in Engine.Active)
        {
            string indent = "  ";
            for (Transform t = go.transform.parent; t; t = t.parent) indent += "  ";
            Vector3 p = go.transform.position;
            TMP_Text text = go.GetComponent<TMP_Text>();
            DOTweenAnimation tween = go.GetComponent<DOTweenAnimation>();
            ParticleSystem particle = go.GetComponent<ParticleSystem>();
            Console.WriteLine(indent + go.name + " (" + Math.Floor(p.x) + ", " + Math.Floor(p.y) + ")" + (text ? " \"" + text.text + "\"" : "")
                + ((tween && tween.isPlaying) || (particle && particle.isPlaying) ? " playing" : ""));
        }
    }
}
