// The start: does the Unity player's part and no more. Sets the data folders, registers the game's scenes, loads
// "splash", then reads commands from standard input, one a line, and prints the game's log.
//   dotnet run --project host [-- --data DIR] [--enableCheats]
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Path.Combine(Directory.GetCurrentDirectory(), "data");
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data") data = args[i + 1];
            }
            var game = new GameHost(data, Console.Out);
            string line;
            while (!game.HasQuit && (line = Console.ReadLine()) != null)
            {
                var output = game.Run(line);
                if (output.Length > 0) Console.Write(output);
            }
            game.Quit();
            return 0;
        }
    }
}
