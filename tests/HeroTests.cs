using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static TestWorld;

// The hero jobs of MapScene (hire in the pub, level up in the hero castle, the castle's evolve and skill
// buttons), through the host's MapScene against an in-process server stand-in.
public class HeroTests
{
	static HeroPub OpenPub(TestWorld w)
	{
		var pub = Object.FindObjectOfType<HeroPub>();
		UICamera.Tap(pub.uiMutex.gameObject);
		w.Run(0.5f);
		return pub;
	}

	[Fact]
	public void HireByGoldAndByGems_AddsHeroesAndCharges()
	{
		using (var w = TestWorld.Start())
		{
			var lv = LocalValue.mIns;
			int heroes = lv.roleValue.Count, gold = lv.gold, gem = lv.gem;
			var pub = OpenPub(w);
			w.Do("call HeroPub.GoldSummon");
			Assert.True(w.RunUntil(() => lv.roleValue.Count == heroes + 1), w.Show() + Errors());
			w.Do("call HeroPub.DiaSummon");
			Assert.True(w.RunUntil(() => lv.roleValue.Count == heroes + 2), w.Show() + Errors());
			w.Run(2);
			Assert.True(Errors() == "", Errors());
			Assert.Equal(MLocalization.instance.Get(lv.roleValue.Last().role.RoleName), pub.pubSummonSuccesed.name.text);   // the card turned over
			Assert.Equal(heroes + 2, w.Player.Heroes.Count);
			Assert.Equal(w.Player.Heroes.Keys.Skip(heroes).Select(k => k.ToString()), lv.roleValue.Skip(heroes).Select(r => r.ID));
			Assert.All(lv.roleValue.Skip(heroes), r => Assert.Equal(r.role.RoleSpMax, r.Vitality));
			Assert.Equal(gold - 500, lv.gold);
			Assert.Equal(gem - 50, lv.gem);
			Assert.True(pub.CDLeft() > 3500, "cooldown " + pub.CDLeft());
			// while the pub cools down a gold hire does nothing
			w.Do("call HeroPub.GoldSummon");
			w.Run(1);
			Assert.Equal(heroes + 2, w.Player.Heroes.Count);
			Assert.Equal(gold - 500, lv.gold);
		}
	}

	[Fact]
	public void LevelUpAHero_ChargesAndRaisesTheLevel()
	{
		using (var w = TestWorld.Start())
		{
			var lv = LocalValue.mIns;
			var rv = lv.roleValue[0];
			int gold = lv.gold;
			w.Do("call HeroStorageListManage.Show");
			w.Run(1);
			var grid = CompDetailGridContoller.mIns;
			Assert.True(grid.compInfoButton[13].gameObject.activeInHierarchy, w.Show() + Errors());
			UICamera.Tap(grid.compInfoButton[13].button.gameObject);
			w.Run(0.5f);
			Assert.True(CastleState.Upgrade == HeroCastleStateController.mIns.castleState, w.Show() + Errors());
			var up = HeroUpgradeController.mIns;
			Assert.True(up.buttonUpgrade.enabled, w.Show() + Errors());
			UICamera.Tap(up.buttonUpgrade.gameObject);
			Assert.True(w.RunUntil(() => rv.Level == 2), w.Show() + Errors());
			w.Run(1);
			Assert.True(Errors() == "", Errors());
			Assert.Equal(2, w.Player.Heroes.Values.First().Level);
			Assert.Equal(gold - 200, lv.gold);     // rolegrowing, ExpType 2, level 1: 200 gold
			Assert.Equal(w.Player.Gold, lv.gold);
			Assert.Equal("Lv. 2", up.labelLevel.text);
		}
	}

	[Fact]
	public void PubChecks_HeroLimitShortGoldShortGems()
	{
		using (var w = TestWorld.Start(p => { p.Gold = 100; p.Diamond = 10; }))
		{
			int heroes = w.Player.Heroes.Count;
			OpenPub(w);
			w.Do("call HeroPub.GoldSummon");
			Assert.True(w.Shows(10011), w.Show() + Errors());
			w.Do("call HeroPub.DiaSummon");
			Assert.True(w.Shows(10009), w.Show() + Errors());
			w.Run(1);
			Assert.Equal(heroes, w.Player.Heroes.Count);
			Assert.Equal(heroes, LocalValue.mIns.roleValue.Count);
		}
		// ten heroes (config HeroNum) fill the pub: neither hire asks the server
		using (var w = TestWorld.Start(p => { for (int i = p.Heroes.Count; i < 10; i++) p.Heroes[900000 + i] = new GameServer.Hero { OwnID = 900000 + i, RoleID = 201, Sp = 10 }; }))
		{
			OpenPub(w);
			w.Do("call HeroPub.GoldSummon");
			Assert.True(w.Shows(10125), w.Show() + Errors());
			Assert.True(w.RunUntil(() => !w.Shows(10125)));
			w.Do("call HeroPub.DiaSummon");
			Assert.True(w.Shows(10125), w.Show() + Errors());
			w.Run(1);
			Assert.Equal(10, w.Player.Heroes.Count);
			Assert.Equal(3000, w.Player.Gold);
			Assert.True(Errors() == "", Errors());
		}
	}

	static void SelectHero(TestWorld w, RoleValue rv)
	{
		var item = Object.FindObjectsOfType<HeroItem>().First(i => i.rv == rv && i.gameObject.activeInHierarchy);
		UICamera.Tap(item.gameObject);
		w.Run(1);
	}

	// The first hero's team is out fighting (10128); the second is at the heart's hero level limit (5); the third's
	// price (200 gold) is more than the player has: the upgrade button is off for both.
	[Fact]
	public void LevelUpChecks_HeroOutFightingLevelLimitShortGold()
	{
		using (var w = TestWorld.Start(p =>
		{
			p.Gold = 100;
			p.TeamsOut[1] = 1e6;     // back in about 11 days of the server clock
			p.Heroes[900001] = new GameServer.Hero { OwnID = 900001, RoleID = 201, Level = 5, Sp = 10 };
			p.Heroes[900002] = new GameServer.Hero { OwnID = 900002, RoleID = 201, Level = 1, Sp = 10 };
			p.Heroes[900003] = new GameServer.Hero { OwnID = 900003, RoleID = 201, Level = 10, Sp = 10 };   // RoleLevelMax 10
		}))
		{
			var lv = LocalValue.mIns;
			var grid = CompDetailGridContoller.mIns;
			var up = HeroUpgradeController.mIns;
			w.Do("call HeroStorageListManage.Show");
			w.Run(1);
			UICamera.Tap(grid.compInfoButton[13].button.gameObject);
			Assert.True(w.Shows(10128), w.Show() + Errors());
			Assert.Equal(CastleState.Rank, HeroCastleStateController.mIns.castleState);

			SelectHero(w, lv.roleValue.First(r => r.ID == "900001"));
			UICamera.Tap(grid.compInfoButton[13].button.gameObject);
			w.Run(0.5f);
			Assert.True(up.body.activeSelf, w.Show() + Errors());
			Assert.False(up.buttonUpgrade.enabled);
			Assert.Equal(MLocalization.instance.Get("ui_cityinfo_10009"), up.labelMaxLevelHint.text);

			UICamera.Tap(up.buttonReturn.gameObject);
			w.Run(1);
			Assert.Equal(CastleState.Rank, HeroCastleStateController.mIns.castleState);
			SelectHero(w, lv.roleValue.First(r => r.ID == "900002"));
			UICamera.Tap(grid.compInfoButton[13].button.gameObject);
			w.Run(0.5f);
			Assert.False(up.buttonUpgrade.enabled);
			Assert.Equal(Color.red, up.labelConsumResource.color);
			Assert.Equal("", up.labelMaxLevelHint.text);
			UICamera.Tap(up.buttonUpgrade.gameObject);
			w.Run(1);
			Assert.True(w.Player.Heroes.Values.All(h => h.Level == (h.OwnID == 900001 ? 5 : h.OwnID == 900003 ? 10 : 1)));

			UICamera.Tap(up.buttonReturn.gameObject);    // a hero at its role's top level: no next level shown
			w.Run(1);
			SelectHero(w, lv.roleValue.First(r => r.ID == "900003"));
			UICamera.Tap(grid.compInfoButton[13].button.gameObject);
			w.Run(0.5f);
			Assert.Equal(MLocalization.instance.Get("ui_laboratory_10016"), up.labelMaxLevelHint.text);
			Assert.False(up.labelUpgradedHP.gameObject.activeSelf);
			Assert.True(Errors() == "", Errors());
		}
	}

	// The hero castle opened a second time holds one item a hero (with blanks to ten); the sort popup's choice when it
	// opens, rank, puts the higher-ranked hero (203, rank 3) before the new account's (201, rank 1).
	[Fact]
	public void HeroCastleReopened_OneItemAHero_SortedByRank()
	{
		using (var w = TestWorld.Start(p => p.Heroes[900001] = new GameServer.Hero { OwnID = 900001, RoleID = 203, Level = 1, Sp = 10 }))
		{
			w.Do("call HeroStorageListManage.Show", "wait 1", "call HeroStorageListManage.Close", "wait 2", "call HeroStorageListManage.Show", "wait 1");
			var items = HeroStorageListManage.mIns.storageGrid.GetComponentsInChildren<HeroItem>();
			Assert.Equal(10, items.Length);
			w.Do("call HeroStorageListManage.SetCurrentSelection", "wait 0.5");   // what the popup's change calls
			var x = items.Where(i => i.rv != null).ToDictionary(i => i.rv.ID, i => i.transform.localPosition.x);
			Assert.True(x["900001"] < x[LocalValue.mIns.roleValue[0].ID], string.Join(", ", x));
		}
	}

	// The castle's skill-upgrade button and the evolve handler only tell the player the feature is not there.
	[Fact]
	public void EvolveAndSkillUpgrade_ShowNotAvailable()
	{
		using (var w = TestWorld.Start())
		{
			var grid = CompDetailGridContoller.mIns;
			w.Do("call HeroStorageListManage.Show");
			w.Run(1);
			Assert.True(grid.compInfoButton[16].gameObject.activeInHierarchy, w.Show() + Errors());
			UICamera.Tap(grid.compInfoButton[16].button.gameObject);
			Assert.True(w.Shows(10116), w.Show() + Errors());
			Assert.True(w.RunUntil(() => !w.Shows(10116)));
			w.Do("call CompDetailGridContoller.HeroEvolution");
			Assert.True(w.Shows(10116), w.Show() + Errors());
			Assert.Equal(CastleState.Rank, HeroCastleStateController.mIns.castleState);
			Assert.True(Errors() == "", Errors());
		}
	}
}
