// Starts the game in a scene ("Start" unless named) and plays it from typed commands, one a line:
//   touch COL ROW [SECONDS]   the pointer goes down on that character of the screen (0.1 s)
//   key NAME SECONDS          holds a key, such as E or Escape
//   wait SECONDS
// Each command then runs the game a further second and prints the screen. The log goes to
// standard error. End of input, or Application.Quit, ends the program.
using System;
using System.Globalization;
using UnityEngine;

public static class Program {
    public static int Main(string[] args) {
        bool quit = false;
        Application.quitting += () => quit = true;
        Host.Start(args.Length > 0 ? args[0] : "Start");
        Console.Write(Host.View());

        string line;
        while (!quit && (line = Console.ReadLine()) != null) {
            string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 0) continue;
            try {
                switch (word[0]) {
                    case "touch":
                        Host.Touch(int.Parse(word[1]), int.Parse(word[2]), word.Length > 3 ? Seconds(word[3]) : 0.1f);
                        break;
                    case "key":
                        Host.Key(Enum.Parse<KeyCode>(word[1], true), Seconds(word[2]));
                        break;
                    case "wait":
                        Host.Run(Seconds(word[1]) + 1);
                        break;
                    default:
                        Console.Error.WriteLine("Commands: touch COL ROW [SECONDS], key NAME SECONDS, wait SECONDS");
                        continue;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
                Console.Error.WriteLine("Could not read: " + line);
                continue;
            }
            Console.WriteLine();
            Console.Write(Host.View());
        }
        return 0;
    }

    static float Seconds(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
}
