// The start: plays the engine's part. Registers the scene builders, loads scene 0 as the engine
// does, and runs frames of 1/60 s driven by one command a line on standard input.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public const float Frame = 1f / 60f;

    public static void Main(string[] args)
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (!Command(line)) Console.WriteLine("unknown command: " + line);
        }
    }

    /// <summary>Registers the scenes, loads the Loader scene and runs its first frame, then a second
    /// more so that the scenes it loads wake, start and settle before the first command.</summary>
    public static void Start()
    {
        Kit.NameLayers();
        Scenes.Register();
        EngineHost.LoadScene(0);
        Run(1);
        Run(60);
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) EngineHost.Step(Frame);
    }

    public static bool Command(string line)
    {
        var parts = line.Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait": Run(Math.Max(1, (int)Math.Round(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) / Frame))); return true;
            case "press": EngineHost.SetMouse(true); Run(1); return true;
            case "release": EngineHost.SetMouse(false); Run(1); return true;
            case "tap": EngineHost.SetMouse(true); Run(1); EngineHost.SetMouse(false); Run(1); return true;
            case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Run(1); return true;
            case "click": Click(arg); Run(1); return true;
            case "screen": Console.Write(Screen()); return true;
            default: return false;
        }
    }

    /// <summary>Clicks the active Button, Toggle or EventTrigger of the GameObject named so, as a touch would;
    /// "NAME k" clicks the k-th (from 0) of several active objects of that name.</summary>
    public static bool Click(string name)
    {
        var parts = name.Split(' ');
        int k = parts.Length > 1 && int.TryParse(parts[^1], out var i) ? i : 0;
        if (parts.Length > 1 && k.ToString() == parts[^1]) name = string.Join(" ", parts[..^1]);
        var go = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).Skip(k).FirstOrDefault();
        var data = new PointerEventData(null);
        if (go == null) { Console.WriteLine("nothing active is named " + name); return false; }
        try
        {
            if (go.GetComponent<Button>() is Button b) b.OnPointerClick(data);
            else if (go.GetComponent<Toggle>() is Toggle t) t.OnPointerClick(data);
            else if (go.GetComponent<EventTrigger>() is EventTrigger e) e.OnPointerClick(data);
            else { Console.WriteLine(name + " has no button"); return false; }
        }
        catch (Exception e) { Debug.LogException(e); }
        return true;
    }

    /// <summary>The headless screen: the active texts and the filled images, in scene order.</summary>
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var root in UnityEngine.Object.FindObjectsOfType<Canvas>().Select(c => c.transform.root).Distinct())
            foreach (var g in root.GetComponentsInChildren<Graphic>())
            {
                if (!g.enabled) continue;
                if (g is Text t && !string.IsNullOrEmpty(t.text)) sb.AppendLine(t.name + ": " + t.text.Replace("\n", " "));
                else if (g is Image i && i.fillAmount < 1f) sb.AppendLine(i.name + ": " + Math.Round(i.fillAmount * 100) + "%");
            }
        return sb.ToString();
    }
}
