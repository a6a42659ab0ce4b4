// Stand-in for the game's server: the console start. Usage: GameServer [httpPort] [tcpPort] [version] (defaults 8080 10080 1.0.0;
// a newer version than the game's makes it download the update).
using System;
using System.Diagnostics;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
			int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 10080;
			Server server = new Server();
			if (args.Length > 2) server.Game.Version = args[2];
			server.Start(httpPort, tcpPort);
			AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Stop();
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.HttpPort + "/ and tcp 127.0.0.1:" + server.TcpPort);
			// Runs until stdin closes; with no stdin at all (it ends at once) until killed.
			Stopwatch up = Stopwatch.StartNew();
			while (Console.In.ReadLine() != null) { }
			if (up.Elapsed < TimeSpan.FromSeconds(1)) Thread.Sleep(Timeout.Infinite);
			server.Stop();
			return 0;
		}
	}
}
