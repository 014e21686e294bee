// The start: registers the four scenes, loads StartScene and plays typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Reads one command per line from standard input until end of input or a line whose first word
    /// is quit; one Step runs after StartScene loads, before the first command is read.
    /// </summary>
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scenes.Register();
        Host.LoadFirstScene("StartScene");
        Host.Step();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces count as one separator, so "  press   d " gives [press, d].
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped, so a command file
            // can hold comments.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            Run(words);
        }
    }

    /// <summary>
    /// Only the second word is read as the argument and later words are ignored; a missing argument
    /// becomes an empty string, which fails the key, number and seed parses below and prints that
    /// command's error.
    /// </summary>
    private static void Run(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "press": if (Key(arg, out KeyCode p)) { Host.Press(p); Host.Step(2); } break;
            case "hold": if (Key(arg, out KeyCode h)) { Host.Hold(h); Host.Step(); } break;
            case "release": if (Key(arg, out KeyCode r)) { Host.Release(r); Host.Step(); } break;
            case "wait":
                // The invariant culture keeps 0.5 valid on any machine; 0,5 is rejected because
                // NumberStyles.Float allows no group separator.
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Host.Wait(seconds);
                else Console.WriteLine($"wait: not a number of seconds: {arg}");
                break;
            case "click":
                if (Host.Click(arg)) Host.Step(2);
                else Console.WriteLine($"click: no active button named {arg}");
                break;
            case "seed":
                if (int.TryParse(arg, out int seed)) UnityEngine.Random.InitState(seed);
                else Console.WriteLine($"seed: not a number: {arg}");
                break;
            case "show": Show(); break;
            default: Console.WriteLine($"unknown command: {words[0]} (press, hold, release, wait, click, seed, show, quit)"); break;
        }
    }

    private static bool Key(string name, out KeyCode key)
    {
        // Case is ignored, so d and D both give KeyCode.D; Enum.TryParse also accepts a plain
        // number such as 97, even if no KeyCode has that value.
        if (Enum.TryParse(name, true, out key)) return true;
        Console.WriteLine($"unknown key: {name}");
        return false;
    }

    // The scene's name, every active text and image, and the moving world objects.
    public static void Show()
    {
        Console.WriteLine($"scene: {Host.SceneName}");
        foreach (GameObject obj in Host.Objects.Where(o => o.activeInHierarchy).ToList())
        {
            TextMeshProUGUI text = obj.GetComponent<TextMeshProUGUI>();
            if (text != null && !string.IsNullOrEmpty(text.text)) Console.WriteLine($"  text {obj.name}: {text.text}");

            Image image = obj.GetComponent<Image>();
            // An image is listed only if it is enabled and either Filled or carrying a sprite; a
            // Filled image with no sprite prints as, say, "image HpGauge: - fill 0.75".
            if (image != null && image.enabled && (image.type == Image.Type.Filled || image.sprite != null))
                Console.WriteLine($"  image {obj.name}: {(image.sprite != null ? image.sprite.name : "-")}{(image.type == Image.Type.Filled ? $" fill {image.fillAmount:0.00}" : "")}");

            SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
            if (sr != null && sr.enabled)
                Console.WriteLine($"  at {obj.name}: ({obj.transform.position.x:0.00}, {obj.transform.position.y:0.00}) scale {obj.transform.localScale.x:0.00} {(sr.sprite != null ? sr.sprite.name : "")} flipX {sr.flipX}");
        }
    }
}
