using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// Register and login through the host's scenes (logo, LoginScene, Loading, MapScene) against an in-process server stand-in.
public class LoginTests : IDisposable
{
	readonly GameServer.Server server = new GameServer.Server();
	Game game;

	public LoginTests() { server.Start(0, 0); }

	public void Dispose()
	{
		if (game != null) game.Stop();
		// PlayerLoop.Reset runs after the game stops and before the server stops, so the next test
		// starts with a fresh loop.
		PlayerLoop.Reset();
		server.Stop();
	}

	void StartAtLogin()
	{
		// Any earlier Game is stopped before a new one starts, so two games never run together.
		if (game != null) game.Stop();
		game = new Game();
		game.Start(new Settings { HttpPort = server.HttpPort, TcpPort = server.TcpPort });
		Assert.True(game.RunUntil(() => game.Scene == "LoginScene", 20), game.Show());
	}

	static string Label(string shown, string name)
	{
		// Takes the first line containing "/name: " and returns the text after it, without a
		// trailing \r. For example, "HUD/labelGold: 500" gives "500"; when no line matches, the
		// result is null.
		var line = shown.Split('\n').FirstOrDefault(l => l.Contains("/" + name + ": "));
		return line == null ? null : line.Substring(line.IndexOf(": ") + 2).TrimEnd('\r');
	}

	void Run(params string[] commands)
	{
		foreach (var c in commands)
		{
			var output = game.Command(c);
			// A reply starting with "error" or "no " fails the test, naming the command.
			Assert.False(output.StartsWith("error") || output.StartsWith("no "), c + ": " + output);
		}
	}

	[Fact]
	public void RegisterThenLogIn_MapShowsTheServersResources()
	{
		// TickCount's last five digits make the name new on each run.
		string name = "tester" + Environment.TickCount % 100000, password = "secret1";
		StartAtLogin();
		Run("input LoginController.RegName " + name, "input LoginController.RegPassWord " + password,
			"input LoginController.RegPassWordVerify " + password, "call LoginController.Register");
		Assert.True(game.RunUntil(() => game.Scene == "MapScene", 30), game.Show());

		// Restarting lets the same name be registered again, which the server refuses.
		StartAtLogin();   // a taken name and a wrong password: the server's refusals show as sentences (Json/info)
		Run("input LoginController.RegName " + name, "input LoginController.RegPassWord " + password,
			"input LoginController.RegPassWordVerify " + password, "call LoginController.Register");
		Assert.True(game.RunUntil(() => game.Show().Contains("toast: That name is taken."), 10), game.Show());
		game.Run(1);
		Run("input LoginController.UserName " + name, "input LoginController.PassWord wrong12", "call LoginController.QuickLoginClick");
		Assert.True(game.RunUntil(() => game.Show().Contains("toast: Wrong password."), 10), game.Show());
		game.Run(1);
		Run("input LoginController.PassWord " + password, "call LoginController.QuickLoginClick");
		Assert.True(game.RunUntil(() => game.Scene == "MapScene", 30), game.Show());
		game.Run(1);
		// The HUD labels are compared with the server's record: ore against Iron, spring against
		// Power and gem against Diamond.
		var player = server.Game.PlayerById(int.Parse(LocalValue.mIns.playerID));
		Assert.Equal(name, player.Name);
		var shown = game.Show();
		Assert.Equal(player.Gold.ToString(), Label(shown, "labelGold"));
		Assert.Equal(player.Iron.ToString(), Label(shown, "labelOre"));
		Assert.Equal(player.Power.ToString(), Label(shown, "labelSpring"));
		Assert.Equal(player.Diamond.ToString(), Label(shown, "labelGem"));
	}

	[Fact]
	public void TooShortName_ShowsDialog508AndSendsNothing()
	{
		StartAtLogin();
		// A five-letter name gets dialog 508, and loginNet stays false, so no request was sent.
		Run("input LoginController.UserName abcde", "input LoginController.PassWord secret1", "call LoginController.QuickLoginClick");
		Assert.Contains(game.DialogText(508), game.Show());
		Assert.False(LoginController.loginNet);
	}
}
