using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the engine stand-in on the game's views (or those under <c>dataRoot</c>) with a fresh prefs file.</summary>
public static class Play
{
    public static readonly string Root = FindRoot();

    private static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "002_part"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static string Fresh(string dataRoot = "002_part")
    {
        string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        Engine.Start(Path.Combine(Root, dataRoot), prefs);
        return prefs;
    }
}

/// <summary>Records the messages a script sends to its resume or callback object.</summary>
public class Recorder : MonoBehaviour
{
    public readonly List<string> Got = new List<string>();
    private void OnOpen(object w) { Got.Add("OnOpen"); }
    private void OnOpened(object w) { Got.Add("OnOpened"); }
    private void OnClose(object w) { Got.Add("OnClose"); }
    private void OnClosed(object w) { Got.Add("OnClosed"); }
    private void OnScroll(float v) { Got.Add("OnScroll " + (v > 0 ? "+" : "-")); }
    private void Done() { Got.Add("Done@" + Engine.FrameCount); }
}
