using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the player does: its start, then typed commands; what it logs and shows comes back.
static class Play
{
    // A fresh data folder, unless the saved map of the last game is to be restored.
    public static string Start(bool keepData = false)
    {
        if (!keepData) Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        return Capture(() => Engine.Load(typeof(GridTest).Assembly));
    }

    public static string Do(params string[] commands) => Capture(() =>
    {
        foreach (string command in commands) Console.Write(Engine.Run(command));
    });

    static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    public static GameObject Find(string name) => Engine.Find(name);
    public static T Get<T>(string name) => Engine.Find(name).GetComponent<T>();
    public static Vector3 At(string name) => Engine.Find(name).transform.position;

    public static bool Has(string name)
    {
        try { return Engine.Find(name) != null; }
        catch (ArgumentException) { return false; }
    }

    // Drags the named object by its centre to x, y.
    public static string Drag(string name, float x, float y) =>
        string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", At(name).x, At(name).y, x, y);
}
