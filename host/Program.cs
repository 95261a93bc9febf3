using System;
using UnityEngine;

// Does Unity's part: creates the entry object on the data folder and runs frames.
// Arguments: the data folder, then a frame count (runs until stopped when none is given).
public static class Program
{
    public static void Main(string[] args)
    {
        Application.dataPath = System.IO.Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        int frames = args.Length > 1 ? int.Parse(args[1]) : -1;
        // Stopping the program (Ctrl+C) quits the game the way a device does, so the session closes.
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
        new GameObject("GameEntry").AddComponent<GameEntry>();
        for (int i = 0; frames < 0 || i < frames; i++)
        {
            PlayerLoop.RunFrame();
            if (PlayerLoop.quitRequested)
                break;
            // Frames pass in real time (about 30 a second), as the start waits on the update server.
            System.Threading.Thread.Sleep(33);
        }
        PlayerLoop.Quit();
    }
}
