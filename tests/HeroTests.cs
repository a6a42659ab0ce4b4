using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// J26-J28: the hero jobs of MapScene (hire in the pub, level up in the hero castle, the castle's evolve and skill
// buttons), through the host's MapScene against an in-process server stand-in.
public class HeroTests
{
	static string Errors() { return string.Join("\n", PlayerLoop.exceptions.Select(e => e.ToString())); }

	static HeroPub OpenPub(TestWorld w)
	{
		var pub = Object.FindObjectOfType<HeroPub>();
		UICamera.Tap(pub.uiMutex.gameObject);
		w.Run(0.5f);
		return pub;
	}

	[Fact]
	public void J26_HireByGoldAndByGems_AddsHeroesAndCharges()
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
	public void J27_LevelUpAHero_ChargesAndRaisesTheLevel()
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
			Assert.True(w.RunUntil(() => rv.Level == 2), up.buttonUpgrade.onClick.Count + " srv " + w.Player.Heroes.Values.First().Level + " gold " + lv.gold + " ids " + rv.ID + "|" + string.Join(",", w.Player.Heroes.Keys) + Errors());
			w.Run(1);
			Assert.True(Errors() == "", Errors());
			Assert.Equal(2, w.Player.Heroes.Values.First().Level);
			Assert.Equal(gold - 100, lv.gold);
			Assert.Equal("Lv. 2", up.labelLevel.text);
		}
	}
}
