using System;

namespace Host
{
    public static class Program
    {
        /// <summary>Starts in the Menu scene; PlayerPrefs come from the file named by the first argument.</summary>
        public static void Main(string[] args)
        {
            var game = new GameHost(args.Length > 0 ? args[0] : "PlayerPrefs.txt");
            Console.WriteLine(game.Screen());
            Console.WriteLine("Type a command, or help.");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim().ToLowerInvariant() != "quit")
                Console.WriteLine(game.Run(line));
            game.Quit();
        }
    }
}
