// Drives the game the way example/ does: the same scene builders, frames and input commands.
using System;
using System.Linq;
using UnityEngine;

public static class Play
{
    /// <summary>From 2.5 s after Play, the given number of swings from grip to grip (eight win levels 0 to 2).</summary>
    public static void Swing(int grips)
    {
        Do("wait 2.5");
        for (int i = 0; i < grips; i++) Do("press;wait 1.55;release;wait 0.6");
    }

    /// <summary>Starts the game as the start does, with the scenes loaded and settled.</summary>
    public static void Launch()
    {
        Debug.logToConsole = false;
        Program.Start();
    }

    /// <summary>Runs input commands, ';' between them, as the start reads them.</summary>
    public static void Do(string script)
    {
        foreach (var line in script.Split(';'))
            if (!Program.Command(line.Trim())) throw new ArgumentException(line);
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds of game.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (condition()) return true;
            Program.Run(1);
        }
        return condition();
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static string Text(string name) => Find(name).GetComponent<UnityEngine.UI.Text>().text;
    public static SaveContainer Save => SC_SaveManager.saveContainer;
}
