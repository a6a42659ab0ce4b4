// The start: dotnet run --project host -- --http <port> --tcp <port>, then one command a line on standard input
// (call <ObjectPathOrComponent or Class>.<Method> [args] | tap <path> | input <path or Component.field> <text> |
// drag <path> <path> [dx dy] | pinch <pixels> | wait <s> | show | quit).
using System;

namespace Host
{
	static class Program
	{
		static void Main(string[] args)
		{
			var game = new Game();
			game.Start(Settings.FromArgs(args));
			int missing = 0;
			string line = "";
			do
			{
				var output = game.Command(line);
				if (output.Length > 0) Console.WriteLine(output.TrimEnd());
				if (game.Builder.Missing.Count > missing)
				{
					missing = game.Builder.Missing.Count;
					Console.Error.WriteLine("scene parts not in the game's code: " + string.Join(", ", game.Builder.Missing));
				}
			} while ((line = Console.ReadLine()) != null && line.Trim() != "quit");
			game.Stop();
		}
	}
}
