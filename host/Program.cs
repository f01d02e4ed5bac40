// The host's start: options (the PlayerPrefs file, bonus mode, a seed that makes the dice repeat), then one command a line from standard input, the screen printed after
// each (# starts a note). End of input or Quit in the game ends the run.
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
            else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out int seed))
            {
                UnityEngine.Random.InitState(seed);
                i++;
            }
            else
            {
                Console.Error.WriteLine("usage: host [--prefs PATH] [--bonus] [--seed N]");
                return;
            }
        }
        Game.Start(prefs, bonus);
        Console.Write(Game.Show());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // Lines starting with # are notes, e.g. in a pasted session.
            if (line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            Console.Write(Game.Do(line));
        }
    }
}
