// The start: dotnet run --project host -- --http <port> --tcp <port>, then one command a line on standard input
// (call <ObjectPathOrComponent>.<Method> [args] | tap <path> | input <path or Component.field> <text> | wait <s> | show | quit).
using System;

namespace Host
{
	static class Program
	{
		static void Main(string[] args)
		{
			var game = new Game();
			game.Start(Settings.FromArgs(args));
			if (game.Builder.Missing.Count > 0) Console.Error.WriteLine("not in the game's code: " + string.Join(", ", game.Builder.Missing));
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				var output = game.Command(line);
				if (output.Length > 0) Console.WriteLine(output.TrimEnd());
			}
			game.Stop();
		}
	}
}
