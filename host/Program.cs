// The host's start: options, then one command a line from standard input, the screen printed after
// each. End of input or Quit in the game ends the run.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string prefs = "player.prefs";
        bool bonus = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
            else if (args[i] == "--bonus") bonus = true;
            else
            {
                Console.Error.WriteLine("usage: host [--prefs PATH] [--bonus]");
                return;
            }
        }
        Game.Start(prefs, bonus);
        Console.Write(Game.Show());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line.Trim());
            Console.Write(Game.Do(line));
        }
    }
}
