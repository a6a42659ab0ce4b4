using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

// Shared setup for the tests that play the game: the server stand-in in-process on free ports, a fresh account registered on it,
// the game started through Host.Game and logged in (LoginScene) until MapScene is up and LocalValue holds the
// server's resources. Use: using (var w = TestWorld.Start(p => p.Gold = 100)) { ... }
public sealed class TestWorld : IDisposable
{
	static int accounts;

	public readonly GameServer.Server Server = new GameServer.Server();
	public Game Game;
	/// <summary>The account's state on the server (change it in the setup, before the game logs in, or between requests).</summary>
	public GameServer.Player Player;
	public string Name, Password = "secret1";
	/// <summary>The start options (the server's ports are filled in at each start).</summary>
	public readonly Settings Settings = new Settings();

	/// <summary>
	/// Starts the server, registers a new account, lets <paramref name="setup"/> change its server state, then logs the game
	/// in to MapScene. The account has finished the tutorial (whose guide blocks most taps) unless <paramref name="tutorial"/>.
	/// The game runs as on Android from its start when <paramref name="android"/>.
	/// </summary>
	public static TestWorld Start(Action<GameServer.Player> setup = null, bool tutorial = false, bool android = false)
	{
		var w = new TestWorld();
		if (android) w.Settings.Platform = RuntimePlatform.Android;
		try
		{
			w.Server.Start(0, 0);
			w.Name = "tw" + Environment.ProcessId % 1000 + "x" + Interlocked.Increment(ref accounts) + "x" + Environment.TickCount % 100000;
			var reply = w.Server.Game.Handle("user", "regUser", new GameServer.Req(new NameValueCollection { { "name", w.Name }, { "password", w.Password } }));
			using (var doc = JsonDocument.Parse(reply))
				w.Player = w.Server.Game.PlayerById(int.Parse(doc.RootElement.GetProperty("userid").GetString()));
			if (!tutorial) foreach (var row in w.Server.Game.T["tutorial"]) w.Player.Tutorial[row.Int("TutorialId")] = 3;
			if (setup != null) setup(w.Player);
			w.LogIn();
			return w;
		}
		catch
		{
			w.Dispose();
			throw;
		}
	}

	/// <summary>Starts the game afresh and logs the account in through LoginController, as the player does; waits for MapScene with the server's resources.</summary>
	public void LogIn()
	{
		if (Game != null) Game.Stop();
		StartGame();
		Assert.True(Game.RunUntil(() => Game.Scene == "LoginScene", 20), Game.Show());
		Do("input LoginController.UserName " + Name, "input LoginController.PassWord " + Password, "call LoginController.QuickLoginClick");
		Assert.True(Game.RunUntil(() => Game.Scene == "MapScene" && GameController.mIns != null && MapController.mIns != null
			&& HoldsServerResources(), 30), Game.Show());
		Game.Step(2);
	}

	/// <summary>A new game process at the logo, on the server's ports.</summary>
	public void StartGame()
	{
		Settings.HttpPort = Server.HttpPort;
		Settings.TcpPort = Server.TcpPort;
		Game = new Game();
		Game.Start(Settings);
	}

	bool HoldsServerResources()
	{
		var lv = LocalValue.mIns;
		return lv != null && lv.gem == Player.Diamond && lv.gold == Math.Min(Player.Gold, lv.GoldMax);
	}

	/// <summary>Host commands (call, tap, input, wait), each expected to find its target and not to throw.</summary>
	public void Do(params string[] commands)
	{
		foreach (var c in commands)
		{
			var output = Game.Command(c);
			Assert.False(output.StartsWith("error") || output.StartsWith("no ") || output.StartsWith("unknown"), c + ": " + output);
		}
	}

	/// <summary>The exceptions the game's scripts threw in the frame loop, for a failing assertion's message.</summary>
	public static string Errors() { return string.Join("\n", PlayerLoop.exceptions.Select(e => e.ToString())); }

	public void Run(float seconds) { Game.Run(seconds); }
	public bool RunUntil(Func<bool> done, float seconds = 10) { return Game.RunUntil(done, seconds); }
	public string Show() { return Game.Show(); }
	/// <summary>Whether the screen shows dialog <paramref name="id"/>'s text (up to its first {0} placeholder).</summary>
	public bool Shows(int id)
	{
		var text = Game.DialogText(id);
		int hole = text.IndexOf('{');
		return Game.Show().Contains(hole > 0 ? text.Substring(0, hole) : text);
	}

	/// <summary>Taps the confirm button of the dialog on screen.</summary>
	public void Confirm()
	{
		var d = UnityEngine.Object.FindObjectsOfType<MDialog>().FirstOrDefault(x => x.gameObject.activeInHierarchy && x.confirmButton != null);
		Assert.True(d != null, "no dialog to confirm: " + Show());
		UICamera.Tap(d.confirmButton.gameObject);
		Game.Step();
	}

	// The server goes first: the game's socket then reads its end instead of being closed under a pending read.
	public void Dispose()
	{
		Server.Stop();
		Thread.Sleep(100);
		if (Game != null) Game.Stop();
		PlayerLoop.Reset();
	}
}
