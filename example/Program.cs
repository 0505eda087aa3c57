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
            try
            {
                string sOut = Shell.Run(sLine);
                if (sOut.Length > 0) Console.WriteLine(sOut);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
            {
                Console.WriteLine("? " + e.Message + "\n" + Shell.Help);
            }
        }
    }
}
