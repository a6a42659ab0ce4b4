using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// LoginScene jobs besides LoginTests' register/login: the input checks, the remembered credentials and panel
// switches, the channel login with activation on Android, the version check and update download and
// the scene loaders, through the host's scenes against an in-process server stand-in.
public class LoginSceneTests
{
	static int names;

	/// <summary>
	/// Builds a name from TickCount's last five digits and a per-process counter. With TickCount
	/// 1234567, the third call gives "ls34567x3".
	/// </summary>
	static string NewName() { return "ls" + Environment.TickCount % 100000 + "x" + ++names; }

	// The server on free ports and the game started at the logo (as on Android when android), run until LoginScene; scenes
	// seen go into scenes.
	static TestWorld AtLogin(List<string> scenes = null, bool android = false)
	{
		var w = new TestWorld();
		if (android) w.Settings.Platform = RuntimePlatform.Android;
		w.Server.Start(0, 0);
		w.StartGame();
		// Twenty seconds covers the logo scene, which the last test requires to last at least six
		// seconds.
		Assert.True(Track(w, "LoginScene", 20, scenes), w.Show());
		return w;
	}

	static bool Track(TestWorld w, string until, float seconds, List<string> scenes)
	{
		return w.RunUntil(() =>
		{
			// A scene is appended only when it differs from the last one recorded, so each visit
			// appears once however many frames it lasts.
			if (scenes != null && (scenes.Count == 0 || scenes[scenes.Count - 1] != w.Game.Scene)) scenes.Add(w.Game.Scene);
			return w.Game.Scene == until;
		}, seconds);
	}

	/// <summary>
	/// Matches a toast line on the rendered screen against the text of dialog id, so the check
	/// follows the localized wording.
	/// </summary>
	static bool Toast(TestWorld w, int id) { return w.Show().Contains("toast: " + w.Game.DialogText(id)); }

	[Fact]
	public void LogIn_ShortPasswordShows509_UnknownNameShowsTheServersDialog()
	{
		using (var w = AtLogin())
		{
			w.Do("input LoginController.UserName " + NewName(), "input LoginController.PassWord 12345", "call LoginController.QuickLoginClick");
			// A five-character password gives 509. loginNet staying false shows that no login
			// request was sent.
			Assert.True(Toast(w, 509), w.Show());
			Assert.False(LoginController.loginNet);

			w.Do("input LoginController.PassWord secret1", "call LoginController.QuickLoginClick");
			// A valid password on an unregistered name is sent, and the server's NoSuchUser dialog
			// comes back as a toast.
			Assert.True(w.RunUntil(() => Toast(w, GameServer.Game.NoSuchUser)), w.Show());
			w.Run(1);
			Assert.Equal("LoginScene", w.Game.Scene);
			Assert.False(LoginController.loginNet);
		}
	}

	[Fact]
	public void Register_ConfirmationThatDiffers_Shows510AndCreatesNoAccount()
	{
		string name = NewName();
		using (var w = AtLogin())
		{
			w.Do("input LoginController.RegName " + name, "input LoginController.RegPassWord secret1",
				"input LoginController.RegPassWordVerify secret2", "call LoginController.Register");
			Assert.True(Toast(w, 510), w.Show());
			w.Run(1);
			Assert.Equal("LoginScene", w.Game.Scene);
			// The server's login handler is asked directly for the name, which confirms no account
			// was created instead of relying on the client's view.
			var reply = w.Server.Game.Handle("user", "login", new GameServer.Req(new System.Collections.Specialized.NameValueCollection { { "name", name }, { "password", "secret1" } }));
			Assert.Contains(GameServer.Game.NoSuchUser.ToString(), reply);
		}
	}

	[Fact]
	public void RememberedCredentials_FillTheLoginPanelOnTheNextStart_UntilForgotten()
	{
		// PlayerPrefs are cleared so the first start sees no remembered credentials.
		PlayerPrefs.DeleteAll();
		using (var w = AtLogin())
		{
			var lc = LoginController.mIns;
			Assert.False(lc.rememberToggle.value);
			w.Do("input LoginController.UserName player01", "input LoginController.PassWord secret1");
			UICamera.Tap(lc.rememberToggle.gameObject);
			w.Do("call LoginController.RememberState");
			// With remembering on, a later password edit is written straight to PlayerPrefs.
			w.Do("input LoginController.PassWord secret2");
			Assert.Equal("secret2", PlayerPrefs.GetString("password"));

			// ToRegister clears the register fields. RegisterSucceedReturnToLogin copies the
			// register name and password into the login fields, and those copied values are what
			// the next start remembers.
			w.Do("input LoginController.RegName leftover", "call LoginController.ToRegister");
			Assert.Equal("", lc.RegName.value);
			w.Do("input LoginController.RegName player02", "input LoginController.RegPassWord secret3", "call LoginController.RegisterSucceedReturnToLogin");
			Assert.Equal("player02", lc.UserName.value);
			Assert.Equal("secret3", lc.PassWord.value);
		}
		using (var w = AtLogin())
		{
			var lc = LoginController.mIns;
			Assert.True(lc.rememberToggle.value);
			Assert.Equal("player02", lc.UserName.value);
			Assert.Equal("secret3", lc.PassWord.value);

			// Unticking remember and returning to login clears the password, and the third start
			// finds nothing remembered.
			UICamera.Tap(lc.rememberToggle.gameObject);
			w.Do("call LoginController.RememberState", "call LoginController.ReturnToLogin");
			Assert.Equal("", lc.PassWord.value);
		}
		using (var w = AtLogin())
		{
			var lc = LoginController.mIns;
			Assert.False(lc.rememberToggle.value);
			Assert.Equal("", lc.UserName.value);
			Assert.Equal("", lc.PassWord.value);
		}
	}

	[Fact]
	public void ChannelLoginOnAndroid_OpensActivation_AndEveryCodeIsRefusedWith10127()
	{
		using (var w = AtLogin(android: true))
		{
			var lc = LoginController.mIns;
			// On Android, neither the login panel nor the activation panel shows at first. The
			// channel's login event is what opens activation.
			Assert.False(lc.loginPanel.activeSelf);
			Assert.False(lc.activePanel.activeSelf);

			w.Do("call DownJoyPlugin.RaiseLogin member" + NewName() + " sdktoken");
			Assert.True(w.RunUntil(() => lc.activePanel.activeSelf), w.Show());
			Assert.False(lc.loginPanel.activeSelf);

			w.Do("input LoginController.uiLabelActiveCode A1B2C3", "call LoginController.ActiveUser");
			// Any code entered must end in dialog 10127, with the game still in LoginScene
			// afterwards.
			Assert.True(w.RunUntil(() => w.Shows(10127)), w.Show());
			w.Run(1);
			Assert.Equal("LoginScene", w.Game.Scene);
		}
	}

	[Fact]
	public void NewerVersionOnAndroid_DownloadsTheServersApkAndCallsInstall()
	{
		// Cleared so that the wait below sees only this run's static call.
		AndroidJavaObject.lastStaticCall = null;
		var w = new TestWorld();
		using (w)
		{
			w.Server.Game.Version = "1.0.1";
			// The APK is 3000 random bytes from a fixed seed, so the download can be compared byte
			// for byte. Deleting the old file means the comparison reads this download.
			w.Server.Game.Apk = new byte[3000];
			new System.Random(8).NextBytes(w.Server.Game.Apk);
			string apk = Path.Combine(Application.persistentDataPath, GameServer.Game.ApkName);   // in the game's folder
			File.Delete(apk);
			w.Server.Start(0, 0);
			w.Settings.Platform = RuntimePlatform.Android;
			w.StartGame();
			Assert.True(w.RunUntil(() => AndroidJavaObject.lastStaticCall != null, 30), w.Show());

			// The install call must receive the downloaded file's path, and the progress bar must
			// stay visible at full.
			Assert.EndsWith(".InstallApk", AndroidJavaObject.lastStaticCall);
			Assert.Equal(apk, AndroidJavaObject.lastStaticArgs[0]);
			Assert.Equal(w.Server.Game.Apk, File.ReadAllBytes(apk));
			var vc = UnityEngine.Object.FindObjectOfType<VersionController>();
			Assert.True(vc.goProgress.activeSelf);
			Assert.Equal(1f, vc.uiSlider.value);
		}
	}

	[Fact]
	public void LogoAndLoadingScenes_LeadToLoginSceneAndMapScene()
	{
		var scenes = new List<string>();
		using (var w = AtLogin(scenes))
		{
			Assert.Equal(new[] { "Logo", "LoginScene" }, scenes);
			// Time.time on reaching LoginScene must be at least six seconds, with 0.01 allowed for
			// frame timing.
			Assert.True(Time.time >= 6f - 0.01f, "logo cut short at " + Time.time);

			scenes.Clear();
			w.Do("input LoginController.RegName " + NewName(), "input LoginController.RegPassWord secret1",
				"input LoginController.RegPassWordVerify secret1", "call LoginController.Register");
			Assert.True(Track(w, "MapScene", 30, scenes), w.Show());
			// Registering must pass through Loading before MapScene.
			Assert.Equal(new[] { "LoginScene", "Loading", "MapScene" }, scenes);
			Assert.True(LoginController.canLoadingMapScene);
		}
	}
}
