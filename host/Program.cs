// The start program, standing in for the engine's player: it loads the game's scene (built in code, see
// Scene.cs), then reads commands from standard input, one a line, and prints what they show to standard
// output until `quit` or the end of the input. Engine log lines go to standard error.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        // where PlayerPrefs are kept: --prefs PATH, else the engine's default (PLAYERPREFS_PATH, else
        // playerprefs.json here)
        string prefs = null;
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length)
                prefs = args[++i];
            else if (args[i] == "--help" || args[i] == "-h")
            {
                Console.WriteLine("usage: dotnet run --project host [-- --prefs PATH]\n" + GameHost.Help);
                return 0;
            }
            else
            {
                Console.Error.WriteLine("unknown argument " + args[i]);
                return 2;
            }
        }

        var host = GameHost.Start(prefs);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            var output = host.Run(line);
            if (output.Length > 0)
                Console.WriteLine(output);
        }
        return 0;
    }
}
