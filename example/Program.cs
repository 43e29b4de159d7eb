// The host: plays Unity's part for the scripts in src/ (see Game) and reads one command per line.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.WriteLine(Game.Setup(args.Length > 0 ? args[0] : "saves"));
        string line;
        while (!UnityEngine.Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0) Console.WriteLine(Game.Do(line.Trim()));
        }
    }
}
