// Starts the game on the engine stand-in: registers the scenes, opens the main menu and reads
// commands from standard input until quit or the end of the input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        EngineHost.Load(0);
        EngineHost.Frame();
        Console.WriteLine(Shell.Help);
        Console.WriteLine(Shell.Run("show"));
        string sLine;
        while (EngineHost.running && (sLine = Console.ReadLine()) != null)
        {
            string sOut = Shell.Run(sLine);
            if (sOut.Length > 0) Console.WriteLine(sOut);
        }
    }
}
