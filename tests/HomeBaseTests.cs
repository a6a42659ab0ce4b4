/*
 * Tests for the home base drive the client through TestWorld. Each one starts a world, optionally
 * editing the server's player in the Start lambda before login. It then acts through UICamera
 * taps, w.Do commands or direct handler calls, and moves the clock with Run or RunUntil. Most
 * tests check the client's LocalValue.mIns and the server's w.Player and wait for them to agree,
 * since replies arrive only as the clock runs. The helpers below find a building, tile or row,
 * open the round menu and start a dig or an upgrade the way a player would.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Home base and digging jobs and what runs by itself on the clock, from their taps and handlers
// through the game's own code against the server stand-in. A new account (see GameServer.Game.NewPlayer): the heart
// 2001 at (9,1), gold mine 3001 at (6,1), hatchery 10001 at (12,1) with egg 11001, chest 5001 at (7,4), item store
// 13001 at (6,3), a gem rock 8001 under the soil at (12,6), a chest 5002 buried at (5,2) and a hatchery 10001 at (15,1); open ground x 6-14, y 1-5; 3000 gold, 500 gems.
public class HomeBaseTests
{
	/// <summary>
	/// The server's first building of the given type on the player; First throws when the player
	/// has none.
	/// </summary>
	static GameServer.Building Of(GameServer.Player p, int typeID) { return p.Buildings.Values.First(b => b.TypeID == typeID); }
	/// <summary>
	/// The client's BuildComponent whose buildID equals the server's OwnID. Find gives null once
	/// the component is gone, which the chest, cancel and demolish tests wait for.
	/// </summary>
	static BuildComponent Comp(int buildID) { return BuildComponent.BuildComponentList.Find(c => c.mBuildingInfo != null && c.mBuildingInfo.buildID == buildID); }
	/// <summary>
	/// The client tile at grid column x, row y.
	/// </summary>
	static Map Tile(int x, int y) { return MapController.mIns.maps[x, y]; }
	/// <summary>
	/// The ground condition row with id y. It holds the dig price (GoldRequire) and dig time
	/// (Cdtime) used by every tile in that row.
	/// </summary>
	static GroundCondition Row(int y) { return LocalData.mIns.groundCondition.Find(g => g.id == y); }
	/// <summary>
	/// True when the world's text dump shows a toast with the localized text of the key.
	/// </summary>
	static bool Toast(TestWorld w, string key) { return w.Show().Contains("toast: " + MLocalization.instance.Get(key)); }

	// A tap on the round menu's button that shows the sprite.
	internal static void TapMenu(TestWorld w, string sprite)
	{
		// One step first, so the round menu opened by the tap before this call is active when the
		// search runs; the search skips inactive buttons.
		w.Game.Step();
		var b = UnityEngine.Object.FindObjectsOfType<CompInfoButton>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.buttonSprite.spriteName == sprite);
		Assert.True(b != null, "no menu button " + sprite + ": " + w.Show());
		UICamera.Tap(b.button.gameObject);
		// A step after the tap, so its handler has run when the caller goes on.
		w.Game.Step();
	}

	// An upgrade from the round menu of a selected building: the upgrade button, then the panel's confirm button.
	static void StartUpgrade(TestWorld w, BuildComponent bc, int panel)
	{
		TapMenu(w, "button_partupgrade");
		// Panel 0 serves the mine and the stores, panel 1 the heart.
		UICamera.Tap(CompDetailGridContoller.mIns.upgradePanel[panel].confirmUpgrade.gameObject);
		// The upgrade counts as started only once the component reports IsUpgrading, which waits
		// on the server's reply.
		Assert.True(w.RunUntil(() => bc.IsUpgrading), w.Show());
	}

	// A dig up to the farmer's walk: tap the closed tile, then the round menu's dig button.
	static void Dig(TestWorld w, int x, int y)
	{
		// Snapshot of the free farmers, so the wait below can see exactly one leave for this dig.
		int farmers = LocalValue.mIns.currentFarmer;
		UICamera.Tap(Tile(x, y).gameObject);
		TapMenu(w, "button_dig0");
		// A dig is under way only when both sides agree: the client has one farmer fewer and the
		// server holds the tile in Digging.
		Assert.True(w.RunUntil(() => LocalValue.mIns.currentFarmer == farmers - 1 && w.Player.Digging.ContainsKey((x, y))), w.Show());
	}

	[Fact]
	public void HarvestMine_PaysTheStockAndRestartsProduction()
	{
		// HarvestFrom moved five minutes back gives the mine five minutes of stock at login.
		using (var w = TestWorld.Start(p => Of(p, 3001).HarvestFrom -= 5 * 60))
		{
			var mine = Comp(Of(w.Player, 3001).OwnID);
			// 25 gold in stock; the harvest below adds it to the 3000 for 3025.
			Assert.Equal(25, mine.resCount);
			mine.Click(null);
			// The client's gold comes first, then the server's, and the stock resets to 0.
			Assert.True(w.RunUntil(() => LocalValue.mIns.gold == 3025), w.Show());
			Assert.Equal(3025, w.Player.Gold);
			Assert.Equal(0, mine.resCount);
		}
	}

	[Fact]
	public void HarvestWithTheStoreFull_Shows10020AndSendsNothing()
	{
		// 5000 gold fills the store of a level-1 heart, so the 25 in stock can't be taken.
		using (var w = TestWorld.Start(p => { Of(p, 3001).HarvestFrom -= 5 * 60; p.Gold = 5000; }))
		{
			var mine = Comp(Of(w.Player, 3001).OwnID);
			double from = Of(w.Player, 3001).HarvestFrom;
			mine.Click(null);
			Assert.True(w.Shows(10020), w.Show());
			w.Run(1);
			// HarvestFrom unchanged shows the server got no harvest.
			Assert.Equal(from, Of(w.Player, 3001).HarvestFrom);
			Assert.Equal(25, mine.resCount);
		}
	}

	[Fact]
	public void DigSoil_PaysTheRowAndAFarmer_WhoDigsTheTileOpenAndComesBack()
	{
		using (var w = TestWorld.Start())
		{
			Dig(w, 10, 6);
			var row = Row(6);
			// Row 6's price is taken from both the client and the server gold.
			Assert.Equal(3000 - row.GoldRequire, LocalValue.mIns.gold);
			Assert.Equal(3000 - row.GoldRequire, w.Player.Gold);
			// The tile's monsterPath is read before the farmer finishes, so the same object can be
			// followed back.
			var farmer = Tile(10, 6).monsterPath;   // walks from the entrance along the A* path, then digs
			// The walk may take up to 10 s before the farmer starts Working.
			Assert.True(w.RunUntil(() => farmer.monsterState == MonsterState.Working, 10), w.Show());
			Assert.True(w.RunUntil(() => Tile(10, 6).isOpen == GroundState.Open, row.Cdtime + 10), w.Show());
			// 2 is the new account's farmer count; the dig is done once the server has the tile
			// open and the farmer is free again.
			Assert.True(w.RunUntil(() => w.Player.Open.ContainsKey((10, 6)) && LocalValue.mIns.currentFarmer == 2), w.Show());
			Assert.True(w.RunUntil(() => !farmer.gameObject.activeSelf, 10), w.Show());   // back at the entrance
		}
	}

	// The new account's chest under (5,2), beside the open ground
	[Fact]
	public void DigThatFindsAChest_PutsTheChestOnTheTileWhichStaysClosed()
	{
		using (var w = TestWorld.Start())
		{
			Dig(w, 5, 2);
			// The chest buried under (5,2) appears as a component once the dig ends, within the
			// row's dig time plus 10 s.
			Assert.True(w.RunUntil(() => BuildComponent.BuildComponentList.Exists(c => c.mBuildingInfo.BuildingID == 5002), Row(2).Cdtime + 10), w.Show());
			var chest = BuildComponent.BuildComponentList.Find(c => c.mBuildingInfo.BuildingID == 5002);
			Assert.Same(chest.mBuildingInfo, Tile(5, 2).buildingInfo);
			// The chest sits on the tile and the ground under it stays closed, unlike a plain dig.
			Assert.Equal(GroundState.Close, Tile(5, 2).isOpen);
			Assert.True(w.RunUntil(() => LocalValue.mIns.currentFarmer == 2), w.Show());
			Assert.Equal(5, w.Player.Buildings[chest.mBuildingInfo.buildID].X);
			Assert.False(w.Player.Open.ContainsKey((5, 2)));
			chest.Click(null);
			// The chest component is destroyed after opening; Unity's == makes a destroyed
			// component compare equal to null.
			Assert.True(w.RunUntil(() => chest == null), w.Show());
		}
	}

	// The tiles dug after the tutorial's bring each kind of dig event in turn (table event): the farmer goes away for a
	// while (only when one is idle: two digs at once, the second's finish has it), gold is found, the dig lasts longer,
	// monsters raid.
	[Fact]
	public void DigEvents_FarmerAway_GoldFound_LongerDig_Raid()
	{
		using (var w = TestWorld.Start())
		{
			// Two digs at once, so both farmers are out when the away event comes.
			Dig(w, 9, 6);
			Dig(w, 8, 6);
			Assert.True(w.RunUntil(() => Tile(9, 6).isOpen == GroundState.Open && Tile(8, 6).isOpen == GroundState.Open, Row(6).Cdtime + 10), w.Show());
			Assert.True(w.Shows(10107), w.Show());
			Assert.Equal(1, LocalValue.mIns.currentFarmer);   // one back, one away
			Assert.Contains("labelFarmer: 1/2", w.Show());
			// Server side: two row-6 prices paid, and one free farmer among TotalFarmers less
			// those Busy at the server's Now.
			Assert.Equal((3000 - 2 * Row(6).GoldRequire, 1), (w.Player.Gold, w.Player.TotalFarmers - w.Player.Busy(w.Server.Game.Now)));
			// The away farmer comes back within 70 s.
			Assert.True(w.RunUntil(() => LocalValue.mIns.currentFarmer == 2, 70), w.Show());

			int gold = LocalValue.mIns.gold;
			Dig(w, 7, 6);
			Assert.True(w.RunUntil(() => Tile(7, 6).isOpen == GroundState.Open, Row(6).Cdtime + 10), w.Show());
			// The gold event: the dig's price paid and 50 gold found.
			Assert.Equal(gold - Row(6).GoldRequire + 50, LocalValue.mIns.gold);
			Assert.Equal(LocalValue.mIns.gold, w.Player.Gold);

			Dig(w, 6, 6);
			// The longer dig is still Opening 5 s after the row's normal time, then opens within
			// 40 s more.
			w.Run(Row(6).Cdtime + 5);
			Assert.Equal(GroundState.Opening, Tile(6, 6).isOpen);
			Assert.True(w.RunUntil(() => Tile(6, 6).isOpen == GroundState.Open, 40), w.Show());

			Dig(w, 7, 7);
			// The raid on row 7 shows message 10115 within the dig time plus 30 s.
			Assert.True(w.RunUntil(() => w.Shows(10115), Row(7).Cdtime + 30), w.Show());
		}
	}

	[Fact]
	public void DigChecks_ClosedNeighbours_NoFreeFarmer_ShortResources()
	{
		using (var w = TestWorld.Start())
		{
			UICamera.Tap(Tile(10, 8).gameObject);      // no open tile beside it: no menu
			// mMap stays null because the tap opened no round menu for the tile.
			Assert.Null(CompDetailGridContoller.mIns.mMap);
			Dig(w, 10, 6);
			Dig(w, 9, 6);
			UICamera.Tap(Tile(8, 6).gameObject);
			TapMenu(w, "button_dig0");
			// Both farmers are out digging, so a third dig shows 10001 instead.
			Assert.True(w.Shows(10001), w.Show());
			w.Run(1);
			// The third tile never reaches the server's Digging.
			Assert.False(w.Player.Digging.ContainsKey((8, 6)));
		}
		using (var w = TestWorld.Start(p => p.Gold = 10))
		{
			UICamera.Tap(Tile(10, 6).gameObject);
			TapMenu(w, "button_dig0");
			// 10 gold is short of the row's price; the toast ui_main_10001 shows and the tile
			// stays closed.
			Assert.True(Toast(w, "ui_main_10001"), w.Show());
			w.Run(1);
			Assert.Empty(w.Player.Digging);
			Assert.Equal(GroundState.Close, Tile(10, 6).isOpen);
		}
	}

	// A dig the server refuses (the tile already digging there) shows its message and leaves the tile to be dug again.
	[Fact]
	public void DigRefusedByTheServer_ShowsItsMessage_TheTileCanBeDugAgain()
	{
		using (var w = TestWorld.Start())
		{
			// The server already lists (10,6) as digging until 60 s from now, which the client
			// doesn't know, so it refuses the dig.
			w.Player.Digging[(10, 6)] = w.Server.Game.Now + 60;
			UICamera.Tap(Tile(10, 6).gameObject);
			TapMenu(w, "button_dig0");
			Assert.True(w.RunUntil(() => w.Shows(GameServer.Game.NotAllowed)), w.Show());
			Assert.Equal(GroundState.Close, Tile(10, 6).isOpen);
			// With the server entry removed, the same tile can be dug normally.
			w.Player.Digging.Remove((10, 6));
			Dig(w, 10, 6);
			Assert.Equal(GroundState.Opening, Tile(10, 6).isOpen);
		}
	}

	[Fact]
	public void DigSpeedUp_PaysGemsAndOpensAtOnce_DigCancel_RefundsHalf()
	{
		using (var w = TestWorld.Start())
		{
			Dig(w, 10, 6);
			// The speed-up on the digging tile asks for a confirmation before paying gems.
			TapMenu(w, "button_cdreduce");
			w.Confirm();
			Assert.True(w.RunUntil(() => Tile(10, 6).isOpen == GroundState.Open, 5), w.Show());
			Assert.True(LocalValue.mIns.gem < 500);
			// The server's gem count and open tile catch up with the client's.
			Assert.True(w.RunUntil(() => w.Player.Diamond == LocalValue.mIns.gem && w.Player.Open.ContainsKey((10, 6))), w.Show());

			Assert.True(w.RunUntil(() => LocalValue.mIns.currentFarmer == 2), w.Show());
			int gold = LocalValue.mIns.gold;
			Dig(w, 9, 6);
			TapMenu(w, "button_cancel");
			w.Confirm();
			Assert.True(w.RunUntil(() => Tile(9, 6).isOpen == GroundState.Close && LocalValue.mIns.currentFarmer == 2), w.Show());
			// Half the row's price, rounded down by the shift: a price of 75 refunds 37.
			int refund = Row(6).GoldRequire >> 1;
			Assert.True(w.RunUntil(() => LocalValue.mIns.gold == gold - Row(6).GoldRequire + refund), w.Show());
			Assert.Equal(gold - Row(6).GoldRequire + refund, w.Player.Gold);
			Assert.Empty(w.Player.Digging);
		}
	}

	[Fact]
	public void SpeedUpsWithTooFewGems_Show10009AndSendNothing()
	{
		// With no gems, both the dig speed-up and the upgrade speed-up fail.
		using (var w = TestWorld.Start(p => p.Diamond = 0))
		{
			Dig(w, 10, 6);
			TapMenu(w, "button_cdreduce");
			w.Confirm();
			Assert.True(w.Shows(10009), w.Show());
			w.Run(1);
			Assert.True(w.Player.Digging.ContainsKey((10, 6)));
			// The dig goes on unchanged.
			Assert.Equal(GroundState.Opening, Tile(10, 6).isOpen);

			var mine = Comp(Of(w.Player, 3001).OwnID);
			mine.Click(null);
			StartUpgrade(w, mine, 0);
			TapMenu(w, "button_cdreduce");
			// The upgrade's speed-up shows 10009 without a confirmation.
			Assert.True(w.Shows(10009), w.Show());
			w.Run(1);
			Assert.True(mine.IsUpgrading);
			Assert.True(Of(w.Player, 3001).UpgradeEnd > 0);
		}
	}

	[Fact]
	public void BombTheGemRock_UsesItem1001AndOpensTheTile()
	{
		using (var w = TestWorld.Start())
		{
			UICamera.Tap(Tile(12, 6).gameObject);
			TapMenu(w, "button_bomb");
			Assert.True(w.RunUntil(() => Tile(12, 6).isOpen == GroundState.Open), w.Show());
			// One bomb item left on the client after the blast.
			Assert.Equal(1, LocalValue.mIns.dictPropItemValue["1001"].ItemCount);
			Assert.True(w.RunUntil(() => w.Player.Open.ContainsKey((12, 6))), w.Show());
			Assert.Equal(1, w.Player.ItemCount("1001"));
			// The gem rock is gone from the server.
			Assert.DoesNotContain(w.Player.Buildings.Values, b => b.TypeID == 8001);
		}
	}

	[Fact]
	public void BombWithNoItemLeft_Shows10026()
	{
		// With item 1001 removed, the bomb can't be used and the rock stays.
		using (var w = TestWorld.Start(p => p.Items.Remove("1001")))
		{
			UICamera.Tap(Tile(12, 6).gameObject);
			TapMenu(w, "button_bomb");
			Assert.True(w.Shows(10026), w.Show());
			w.Run(1);
			Assert.Contains(w.Player.Buildings.Values, b => b.TypeID == 8001);
		}
	}

	[Fact]
	public void BuyFarmer_PaysGemsForOneMoreFarmer()
	{
		using (var w = TestWorld.Start())
		{
			// The price is read before buying, since it may change with the farmer count.
			int farmers = LocalValue.mIns.maxFarmer, cost = LocalValue.mIns.BuyFarmerCost();
			MapController.mIns.CallBuyFarmer();
			w.Confirm();
			Assert.True(w.RunUntil(() => LocalValue.mIns.maxFarmer == farmers + 1 && LocalValue.mIns.gem == 500 - cost), w.Show());
			Assert.Equal(farmers + 1, LocalValue.mIns.currentFarmer);
			Assert.Equal(farmers + 1, w.Player.TotalFarmers);
			Assert.Equal(500 - cost, w.Player.Diamond);
		}
	}

	[Fact]
	public void BuyFarmerWhenNoneIsFree_ResumesTheWaitingDig()
	{
		using (var w = TestWorld.Start())
		{
			Dig(w, 10, 6);
			Dig(w, 9, 6);
			UICamera.Tap(Tile(8, 6).gameObject);
			TapMenu(w, "button_dig0");
			Assert.True(w.Shows(10001), w.Show());
			// Confirming the 10001 message buys a farmer, and the waiting dig then goes to the
			// server.
			w.Confirm();
			Assert.True(w.RunUntil(() => w.Player.Digging.ContainsKey((8, 6))), w.Show());
			Assert.Equal(3, w.Player.TotalFarmers);
			// The bought farmer leaves at once, so all three are out.
			Assert.True(w.RunUntil(() => LocalValue.mIns.maxFarmer == 3 && LocalValue.mIns.currentFarmer == 0), w.Show());
		}
	}

	[Fact]
	public void BuyFarmerChecks_AtFarmerMaxShows10002_ShortOfGemsShows10009()
	{
		// Five farmers is the cap that makes the buy show 10002.
		using (var w = TestWorld.Start(p => p.TotalFarmers = 5))
		{
			MapController.mIns.CallBuyFarmer();
			Assert.True(w.Shows(10002), w.Show());
		}
		using (var w = TestWorld.Start(p => p.Diamond = 0))
		{
			MapController.mIns.CallBuyFarmer();
			w.Confirm();
			Assert.True(w.Shows(10009), w.Show());
			w.Run(1);
			// The failed buy leaves the client's farmer count equal to the server's.
			Assert.Equal(w.Player.TotalFarmers, LocalValue.mIns.maxFarmer);
		}
	}

	[Fact]
	public void UpgradeHeart_TimerEndsWithBuildFinishAndLevelTwo()
	{
		using (var w = TestWorld.Start())
		{
			var heart = Comp(Of(w.Player, 2001).OwnID);
			heart.Click(null);
			StartUpgrade(w, heart, 1);   // the heart's (the defence's) panel
			// The heart's upgrade takes 1000 of the 3000 gold and one of the two farmers.
			Assert.Equal(2000, LocalValue.mIns.gold);
			Assert.Equal(1, LocalValue.mIns.currentFarmer);
			Assert.True(w.RunUntil(() => LocalValue.mIns.heartBuilding.BuildingLevel == 2, 70), w.Show());
			// The upgraded heart takes the next type id, 2002, on both sides.
			Assert.Equal(2002, heart.mBuildingInfo.BuildingID);
			Assert.Equal(2002, Of(w.Player, 2002).TypeID);
			// The farmer comes back when the upgrade ends.
			Assert.Equal(2, LocalValue.mIns.currentFarmer);
			// The level-2 heart raises the gold limit to 10000.
			Assert.Equal(10000, LocalValue.mIns.GoldMax);
		}
	}

	// A storage's upgrade refreshes the top bar; iron and magic above the heart's limits but within the limits the
	// storages raise stay as they are.
	[Fact]
	public void UpgradeIronStore_KeepsOreAndMagicWithinTheStoresLimits()
	{
		using (var w = TestWorld.Start(p =>
		{
			// An iron store (12101) and a magic store (12201) placed on open ground, with iron and
			// magic raised to 5500 and 3500.
			p.Buildings[9101] = new GameServer.Building { OwnID = 9101, TypeID = 12101, X = 8, Y = 5 };
			p.Buildings[9201] = new GameServer.Building { OwnID = 9201, TypeID = 12201, X = 10, Y = 5 };
			p.Iron = 5500;
			p.Power = 3500;
		}))
		{
			var store = Comp(9101);
			store.Click(null);
			StartUpgrade(w, store, 0);
			Assert.True(w.RunUntil(() => store.mBuildingInfo.BuildingID == 12102, 70), w.Show());
			Assert.Equal((5500, 3500), (LocalValue.mIns.ore, LocalValue.mIns.spring));
		}
	}

	[Fact]
	public void UpgradeChecks_ShortOfGoldSendsNothing_AboveTheHeartsLevelShowsTheRedBar()
	{
		// 900 gold is short of the heart's 1000; the mine is set to type 3002 for the second half.
		using (var w = TestWorld.Start(p => { p.Gold = 900; Of(p, 3001).TypeID = 3002; }))
		{
			var heart = Comp(Of(w.Player, 2001).OwnID);
			heart.Click(null);
			TapMenu(w, "button_partupgrade");
			var panel = CompDetailGridContoller.mIns.upgradePanel[1];
			// With gold short, the confirm button shows the button_common4 sprite, and tapping it
			// sends nothing.
			Assert.Equal("button_common4", panel.confirmUpgradeSprite.spriteName);
			UICamera.Tap(panel.confirmUpgrade.gameObject);
			w.Run(1);
			Assert.False(heart.IsUpgrading);
			Assert.Equal(0, Of(w.Player, 2001).UpgradeEnd);

			var mine = Comp(Of(w.Player, 3002).OwnID);   // its DungeonLevel 2 is above the heart's level 1
			mine.Click(null);
			TapMenu(w, "button_partupgrade");
			panel = CompDetailGridContoller.mIns.upgradePanel[0];
			Assert.True(panel.ShowRedBar.activeSelf);
			// The red bar's text names the level the heart must reach, 2.
			Assert.Equal(string.Format(MLocalization.instance.Get("ui_info_10010"), 2), panel.Des.text);
			UICamera.Tap(panel.confirmUpgrade.gameObject);
			w.Run(1);
			Assert.False(mine.IsUpgrading);
			Assert.Equal(0, Of(w.Player, 3002).UpgradeEnd);
		}
	}

	[Fact]
	public void UpgradeSpeedUp_PaysGemsAndEndsAtOnce_UpgradeCancel_RefundsHalf()
	{
		using (var w = TestWorld.Start())
		{
			var mine = Comp(Of(w.Player, 3001).OwnID);
			mine.Click(null);
			StartUpgrade(w, mine, 0);
			TapMenu(w, "button_cdreduce");
			w.Confirm();
			Assert.True(w.RunUntil(() => mine.mBuildingInfo.BuildingID == 3002 && !mine.IsUpgrading, 5), w.Show());
			Assert.True(LocalValue.mIns.gem < 500);
			Assert.True(w.RunUntil(() => w.Player.Diamond == LocalValue.mIns.gem && Of(w.Player, 3002) != null), w.Show());

			var heart = Comp(Of(w.Player, 2001).OwnID);   // the second panel: the tap hides the mine's round menu
			UICamera.Tap(heart.BackGround.gameObject);
			w.Run(1);
			StartUpgrade(w, heart, 1);
			TapMenu(w, "button_cancel");
			w.Confirm();
			// Cancelling the heart's upgrade gives back half its 500 iron: 2000 - 500 + 250.
			Assert.True(w.RunUntil(() => !heart.IsUpgrading && LocalValue.mIns.ore == 2000 - 500 + 250), w.Show());
			// The gold is 3000, less 300 for the mine's upgrade and 1000 for the heart's, plus
			// half of the heart's 1000 back.
			Assert.Equal(3000 - 300 - 1000 + 500, LocalValue.mIns.gold);
			Assert.Equal(2001, heart.mBuildingInfo.BuildingID);
			Assert.True(w.RunUntil(() => w.Player.Iron == 2000 - 500 + 250), w.Show());
			Assert.Equal(0, Of(w.Player, 2001).UpgradeEnd);
			// The cancel returns the heart's farmer.
			Assert.Equal(2, LocalValue.mIns.currentFarmer);
		}
	}

	// The hatchery buried at (15,1) is found under construction, which holds a farmer; after logging in again its
	// construction is sped up (first world) or cancelled (second); a construction's timer ends with build/finish (third).
	static BuildComponent DigUpTheHatchery(TestWorld w)
	{
		Dig(w, 15, 1);
		// A server building with BuildEnd above 0 is the hatchery found under construction.
		Assert.True(w.RunUntil(() => w.Player.Buildings.Values.Any(b => b.BuildEnd > 0), Row(1).Cdtime + 10), w.Show());
		// Logging in again makes the client load the found building, with its build timer, from
		// the server.
		w.LogIn();
		var found = Comp(w.Player.Buildings.Values.First(b => b.BuildEnd > 0).OwnID);
		Assert.True(found.isBuilding && found.componentBuildTimer.gameObject.activeSelf, w.Show());
		// The construction holds one of the two farmers.
		Assert.Equal(1, LocalValue.mIns.currentFarmer);
		found.Click(null);
		return found;
	}

	[Fact]
	public void FoundHatcheryUnderConstruction_SpeedUpPaysGems_CancelRefundsHalfAndRemovesIt_TimerEnds()
	{
		using (var w = TestWorld.Start())
		{
			var fast = DigUpTheHatchery(w);
			CompDetailGridContoller.mIns.SpeedUp();
			w.Confirm();
			Assert.True(w.RunUntil(() => !fast.isBuilding && !fast.componentBuildTimer.gameObject.activeSelf, 5), w.Show());
			Assert.True(w.RunUntil(() => LocalValue.mIns.gem < 500 && w.Player.Diamond == LocalValue.mIns.gem), w.Show());
			Assert.Equal(0, w.Player.Buildings[fast.mBuildingInfo.buildID].BuildEnd);
			Assert.Equal(2, LocalValue.mIns.currentFarmer);
		}
		using (var w = TestWorld.Start())
		{
			var cancelled = DigUpTheHatchery(w);
			// The id is kept because the component is gone after the cancel.
			int gold = w.Player.Gold, id = cancelled.mBuildingInfo.buildID;
			CompDetailGridContoller.mIns.CancelUpgrade();
			w.Confirm();
			// The cancel gives back 250 gold and removes the component.
			Assert.True(w.RunUntil(() => Comp(id) == null && LocalValue.mIns.gold == gold + 250), w.Show());
			Assert.Equal(2, LocalValue.mIns.currentFarmer);
			Assert.Equal(gold + 250, w.Player.Gold);
			Assert.False(w.Player.Buildings.ContainsKey(id));
		}
		// A third farmer and a building whose construction ends at 30 s of the server clock; the
		// construction holds one farmer until then.
		using (var w = TestWorld.Start(p => { p.TotalFarmers = 3; p.Buildings[9107] = new GameServer.Building { OwnID = 9107, TypeID = 12001, X = 7, Y = 1, BuildEnd = 30 }; }))
		{
			Assert.True(w.RunUntil(() => !Comp(9107).isBuilding && LocalValue.mIns.currentFarmer == 3, 40), w.Show());
			// The server clears BuildEnd once the build finishes.
			Assert.True(w.RunUntil(() => w.Player.Buildings[9107].BuildEnd == 0), w.Show());
		}
	}

	[Fact]
	public void OpenChest_PaysItsBonusAndGoes()
	{
		using (var w = TestWorld.Start())
		{
			var chest = Comp(Of(w.Player, 5001).OwnID);
			chest.Click(null);
			// Chest 5001 pays 200 gold and 5 gems; the reward popup shows the gems as +5.
			Assert.True(w.RunUntil(() => LocalValue.mIns.gold == 3200 && LocalValue.mIns.gem == 505), w.Show());
			Assert.True(w.RunUntil(() => RewardController.mIns.GetComponentsInChildren<RewardItem>().Any(r => r.num.text == "+5")), w.Show());
			Assert.True(w.RunUntil(() => chest == null), w.Show());
			Assert.DoesNotContain(w.Player.Buildings.Values, b => b.TypeID == 5001);
		}
	}

	[Fact]
	public void IncubateEgg_PaysGoldAndTheEggGrowsWhenTheTimerEnds_SpeedUpPaysGems()
	{
		using (var w = TestWorld.Start())
		{
			var hatchery = Comp(Of(w.Player, 10001).OwnID);
			UICamera.Tap(Comp(Of(w.Player, 2001).OwnID).BackGround.gameObject);   // the heart's round menu first, which the next tap hides
			w.Run(1);
			UICamera.Tap(hatchery.BackGround.gameObject);
			w.Run(1);
			TapMenu(w, "button_evolution");
			var hc = CompDetailGridContoller.mIns.hatchController;
			Assert.True(hc.gameObject.activeInHierarchy, TestWorld.Errors());
			// Hatching costs 200 gold, 3000 to 2800, and the egg grows from 11001 to 11002 when
			// the timer ends.
			hc.Hatach();
			Assert.True(w.RunUntil(() => LocalValue.mIns.gold == 2800), w.Show());
			Assert.True(w.RunUntil(() => hc.LocalEgg.BuildingID == 11002, 70), w.Show());
			// The hatchery's child building follows the egg.
			Assert.Equal(11002, hatchery.childBuildIf.BuildingID);
			Assert.True(w.RunUntil(() => Of(w.Player, 11002) != null), w.Show());

			hc.Hatach();
			// The second hatch is under way once the egg has time left.
			Assert.True(w.RunUntil(() => hc.LocalEgg.RemainUpgradeTime > 0), w.Show());
			w.Run(65);      // 55 of the 120 s left: the speed-up costs 1 gem (all 120 s would cost 2)
			hc.FastHatch();
			w.Confirm();
			Assert.True(w.RunUntil(() => hc.LocalEgg.BuildingID == 11003, 5), w.Show());
			// The speed-up took 1 gem of 500.
			Assert.Equal(499, LocalValue.mIns.gem);
			Assert.True(w.RunUntil(() => Of(w.Player, 11003) != null && w.Player.Diamond == LocalValue.mIns.gem), w.Show());
			int monsters = w.Player.Monsters.Count;   // in the same session the full egg's monster comes out onto the map
			hatchery.Click(null);
			// The click on the hatchery brings out the monster and clears its child building.
			Assert.True(w.RunUntil(() => w.Player.Monsters.Count == monsters + 1 && hatchery.childBuildIf == null), w.Show());
			Assert.NotNull(Comp(w.Player.Monsters.Values.Last().OwnID));
		}
	}


	/// <summary>
	/// The scene path of the component's object, wrapped in double quotes for w.Do's command
	/// string.
	/// </summary>
	static string PathOf(Component c) { return "\"" + Host.Game.PathOf(c.gameObject) + "\""; }

	// A finger on the building dragged onto tile (x, y) and lifted there: BuildComponent follows UICamera.lastHit while
	// moving and drops on the mouse-up.
	static void DragTo(TestWorld w, BuildComponent bc, int x, int y)
	{
		// The target is the tile object named Maps/x|y.
		w.Do("drag " + PathOf(bc.BackGround) + " Maps/" + x + "|" + y);
	}

	// The trap bar opened and its first item (trap 4001, item 2001) pulled up out of it onto tile (x, y), then the green tick.
	static BuildComponent PlaceTrap(TestWorld w, int x, int y)
	{
		// Opens the trap bar, then drags the bar's first prefab onto the tile named Maps/x|y.
		w.Do("tap TrapBar/toggle", "drag TrapGrid/Prefab Maps/" + x + "|" + y + " 0 200");
		// The newest component in the list is the trap just pulled out of the bar.
		var trap = BuildComponent.BuildComponentList.Last();
		Assert.True(trap.mBuildingInfo.BuildingID == 4001, w.Show() + TestWorld.Errors());
		// affirm[1] is the green tick.
		UICamera.Tap(trap.affirm[1]);
		return trap;
	}

	static void DropAndTick(TestWorld w, BuildComponent trap, int x, int y)
	{
		DragTo(w, trap, x, y);
		UICamera.Tap(trap.affirm[1]);
	}

	static void AddTraps(GameServer.Player p, params int[] xs)
	{
		// OwnIDs 9000 + x on row 4, so the trap at x = 10 is 9010.
		foreach (int x in xs) p.Buildings[9000 + x] = new GameServer.Building { OwnID = 9000 + x, TypeID = 4001, X = x, Y = 4 };
	}

	[Fact]
	public void PlaceTrapFromTheTrapBar_BuildsItThereAndUsesTheItem()
	{
		using (var w = TestWorld.Start())
		{
			var trap = PlaceTrap(w, 10, 7);      // closed ground: CanDrop refuses, the trap stays attached
			w.Run(1);
			// buildID 0 means the server has not built the trap yet.
			Assert.Equal(0, trap.mBuildingInfo.buildID);
			Assert.Equal(TouchState.Attach, trap.GetTouchState());
			Assert.DoesNotContain(w.Player.Buildings.Values, b => b.TypeID == 4001);
			DropAndTick(w, trap, 10, 4);
			// The trap is built once the server's reply gives it an id and it is no longer being
			// dragged.
			Assert.True(w.RunUntil(() => trap.mBuildingInfo.buildID > 0 && trap.GetTouchState() == TouchState.Used), w.Show());
			var b = w.Player.Buildings[trap.mBuildingInfo.buildID];
			Assert.Equal((4001, 10, 4), (b.TypeID, b.X, b.Y));
			// One trap item left on both sides after placing.
			Assert.Equal(1, w.Player.ItemCount("2001"));
			Assert.Equal(1, LocalValue.mIns.dictPropItemValue["2001"].ItemCount);
			Assert.Same(trap.mBuildingInfo, Tile(10, 4).buildingInfo);
		}
	}

	[Fact]
	public void TrapLimits_TheHeartsTrapCountShows10012_TheTypesCountShows10003()
	{
		using (var w = TestWorld.Start(p => AddTraps(p, 7, 8, 9)))
		{
			PlaceTrap(w, 10, 4);
			// Three traps of type 4001 reach the level-1 heart's limit, shown as 10012.
			Assert.True(w.Shows(10012), w.Show());
			w.Run(1);
			Assert.Equal(3, w.Player.Buildings.Values.Count(b => b.TypeID == 4001));
		}
		// With the heart at 2002, the fourth trap is refused by the type's count instead, shown as
		// 10003.
		using (var w = TestWorld.Start(p => { AddTraps(p, 7, 8, 9); Of(p, 2001).TypeID = 2002; }))
		{
			PlaceTrap(w, 10, 4);
			Assert.True(w.Shows(10003), w.Show());
			w.Run(1);
			Assert.Equal(3, w.Player.Buildings.Values.Count(b => b.TypeID == 4001));
		}
	}

	[Fact]
	public void MoveBuilding_SendsTheNewCell_DroppedOnItsOwnCellSendsNothing()
	{
		using (var w = TestWorld.Start())
		{
			var store = Of(w.Player, 13001);
			// The item store starts at (6,3); the tap selects it before the drag.
			var bc = Comp(store.OwnID);
			w.Do("tap " + PathOf(bc.BackGround));
			DragTo(w, bc, 8, 5);
			Assert.True(w.RunUntil(() => store.X == 8 && store.Y == 5 && Tile(8, 5).buildingInfo == bc.mBuildingInfo), w.Show());   // the server's, then the reply's
			// The old cell is freed.
			Assert.Null(Tile(6, 3).buildingInfo);

			w.LogIn();
			bc = Comp(store.OwnID);
			Assert.Same(bc.mBuildingInfo, Tile(8, 5).buildingInfo);
			store.X = 0;    // a build/move would set it back to 8
			w.Do("tap " + PathOf(bc.BackGround));
			DragTo(w, bc, 8, 5);
			w.Run(1);
			// X still 0 shows no move reached the server.
			Assert.Equal(0, store.X);
			Assert.Same(bc.mBuildingInfo, Tile(8, 5).buildingInfo);
		}
	}

	[Fact]
	public void DemolishTrap_RemovesItAfterTheConfirmation()
	{
		using (var w = TestWorld.Start(p => AddTraps(p, 10)))
		{
			var trap = Comp(9010);
			trap.Click(null);
			TapMenu(w, "button_destroy");
			w.Confirm();
			// The trap is gone from the server and the client once the demolish is confirmed.
			Assert.True(w.RunUntil(() => !w.Player.Buildings.ContainsKey(9010) && Comp(9010) == null), w.Show());
			// The trap's tile is freed.
			Assert.Null(Tile(10, 4).buildingInfo);
		}
	}

	[Fact]
	public void ProductionBarRunsUntilTheRecipeEnds_ThenTheDoneIconShows()
	{
		using (var w = TestWorld.Start(p => p.Productions[Of(p, 14001).OwnID] = new GameServer.Production { ProductID = "40001", End = 40 }))   // server seconds: about 38 s left at login
		{
			var bc = Comp(Of(w.Player, 14001).OwnID);
			Assert.True(bc.produceTimer != null && bc.produceTimer.gameObject.activeSelf, w.Show());
			Assert.True(w.RunUntil(() => !bc.produceTimer.gameObject.activeSelf, 50), w.Show());
			// When the recipe ends, the timer hides and the icon_training sprite shows on the
			// building.
			Assert.Contains(bc.GetComponentsInChildren<UISprite>(), s => s.spriteName == "icon_training");
		}
	}

	[Fact]
	public void IncubateWithTooLittleGold_SendsNothing()
	{
		using (var w = TestWorld.Start(p => p.Gold = 100))
		{
			var hatchery = Comp(Of(w.Player, 10001).OwnID);
			hatchery.Click(null);
			TapMenu(w, "button_evolution");
			var hc = CompDetailGridContoller.mIns.hatchController;
			// 100 gold is short of the 200 a hatch costs, so the hatch button shows
			// button_common4.
			Assert.Equal("button_common4", hc.HatchButtonSprite.spriteName);
			hc.Hatach();
			w.Run(1);
			// No hatch started: the egg has no time left to run and the server has no UpgradeEnd.
			Assert.Equal(0, hc.LocalEgg.RemainUpgradeTime);
			Assert.Equal(0, Of(w.Player, 11001).UpgradeEnd);
			Assert.Equal(100, LocalValue.mIns.gold);
		}
	}

	[Fact]
	public void MineProducesOneBatchEachRound()
	{
		using (var w = TestWorld.Start())
		{
			var mine = Comp(Of(w.Player, 3001).OwnID);
			int start = mine.resCount;
			// The stock rises by a batch of 5 within 70 s.
			Assert.True(w.RunUntil(() => mine.resCount == start + 5, 70), w.Show());
		}
	}

	// A building two tiles wide on the map's last two columns is set up over its own tiles at login.
	[Fact]
	public void WideBuildingOnTheLastColumns_StandsOverItsTiles()
	{
		// Column 19 puts the two-wide hatchery over columns 19 and 20.
		using (var w = TestWorld.Start(p => Of(p, 10001).X = 19))
		{
			var hatchery = Comp(Of(w.Player, 10001).OwnID);
			// Its x is half a tile (widthy / 2) right of column 19's tile, between its two tiles.
			Assert.Equal(Tile(19, 1).transform.localPosition.x + MapController.mIns.widthy / 2, hatchery.transform.localPosition.x);
		}
	}
}
