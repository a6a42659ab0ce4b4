/*
 * Each test starts a fresh TestWorld whose setup lambda rewrites the server-side account
 * (resources, buildings, monsters, productions) before the game logs in. It then drives MapScene
 * either with host commands ("call", "tap", "wait") or by invoking a list item's OnClick directly.
 * Finally it asserts that the client's LocalValue and the server's Player agree. The helpers build
 * on each other: Monsters fixes the storage, OpenFromPub or OpenWork reaches a menu, and Feed or
 * Eat pick foods in the open upgrade panel. Fixed Run delays let panels build and animate, while
 * RunUntil polls for a server reply; failure messages carry Show() and Errors().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static TestWorld;

// The monster jobs of MapScene (summon, storage, feed, medicine, evolve, work, produce, speed-up/cancel,
// collect), through the host's MapScene against an in-process server stand-in.
public class MonsterTests
{
	/// <summary>
	/// Monster OwnIDs: they key p.Monsters on the server and reappear as buildID on the client,
	/// which is how Stored and the item lookups find them.
	/// </summary>
	const int Target = 900001, Food = 900002, Other = 900003;

	/// <summary>
	/// Collects every T on each object that is non-null and active in the hierarchy, so hidden
	/// pooled items are skipped. The result is a snapshot list: items built after the call are not
	/// in it.
	/// </summary>
	static List<T> Live<T>() where T : Component
	{
		// SelectMany gathers all T components of an object, not only the first.
		return Game.AllObjects().Where(g => g != null && g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToList();
	}

	// What a tap on the object does (its OnClick), then a frame.
	static void Tap(TestWorld w, Action onClick) { onClick(); w.Game.Step(); }

	/// <summary>
	/// Finds the button by its hierarchy path under the named dialog, so it fails through Do if
	/// that exact dialog is not the one open. TestWorld.Confirm, by contrast, takes any active
	/// MDialog.
	/// </summary>
	static void TapConfirm(TestWorld w, string dialog) { w.Do("tap UI Root (2D)/Dialogs/" + dialog + "/confirmButton"); }

	// The account's monsters: only these (role, level, hunger, home building).
	static void Monsters(GameServer.Player p, params (int id, int role, int level, float food, int home)[] list)
	{
		// Clearing first makes the list the whole storage: Monsters(p) with no entries leaves the
		// account with no monsters.
		p.Monsters.Clear();
		// Home 0 means Place 0 (in storage); any other home sets BuildID to that building and
		// Place 1, the same pair AssignWork expects the server to write.
		foreach (var m in list)
			p.Monsters[m.id] = new GameServer.Monster { OwnID = m.id, RoleID = m.role, Level = m.level, Food = m.food, BuildID = m.home, Place = m.home == 0 ? 0 : 1 };
	}

	/// <summary>
	/// First throws when the account has no building of that type; otherwise it returns the first
	/// match's OwnID.
	/// </summary>
	static int BuildingOf(GameServer.Player p, int typeID) { return p.Buildings.Values.First(b => b.TypeID == typeID).OwnID; }

	/// <summary>
	/// Returns null once the monster has left the client's storage, which is why the tests poll it
	/// to see eaten foods disappear.
	/// </summary>
	static BuildingInfo Stored(int id) { return LocalValue.mIns.monsterStorage.Find(m => m.buildID == id); }

	// The monster pool opened and the stored monster's round menu.
	static BuildingInfo OpenFromPub(TestWorld w, int id)
	{
		w.Do("call CompDetailGridContoller.MonsterPub");
		// Half a second lets the pool list build before it is searched.
		w.Run(0.5f);
		// Items without a BuildingInfo are empty slots; First throws if the monster is not listed.
		var item = Live<MonsterPubItem>().First(i => i.mBuildingInfo != null && i.mBuildingInfo.buildID == id);
		Tap(w, item.OnClick);
		w.Run(0.5f);
		// The item's own BuildingInfo is returned, the same object the round menu holds as mBi.
		// Later assertions on it therefore see the client's updates in place.
		return item.mBuildingInfo;
	}

	// A building tapped on the map (its round menu), then its work panel.
	static BuildComponent OpenWork(TestWorld w, int ownID)
	{
		var bc = BuildComponent.BuildComponentList.Find(b => b.mBuildingInfo.buildID == ownID);
		// Clicks the component's own gameObject, as a tap on the map would, then steps a frame.
		Tap(w, () => bc.Click(bc.gameObject));
		w.Run(0.5f);
		// The round menu must belong to this building before OperationMonster opens the work
		// panel, or the panel would be for another component.
		Assert.True(CompDetailGridContoller.mIns.mComp == bc, w.Show() + Errors());
		w.Do("call CompDetailGridContoller.OperationMonster");
		w.Run(0.5f);
		return bc;
	}

	[Fact]
	public void SummonWithMagic_AddsTheMonsterAndCharges()
	{
		// With Power 1000, a 200-magic summon should leave exactly 800 on both sides.
		using (var w = TestWorld.Start(p => { p.Power = 1000; Monsters(p); }))
		{
			w.Do("call CompDetailGridContoller.Summon");
			w.Do("call summonType0.BuyButtonOne");   // the magic offer (the active one of the first offer's three)
			// RunUntil waits for the server reply that adds the monster to the client storage.
			Assert.True(w.RunUntil(() => LocalValue.mIns.monsterStorage.Count == 1), w.Show() + Errors());
			Assert.Single(w.Player.Monsters);
			Assert.True(800 == LocalValue.mIns.spring, LocalValue.mIns.spring + Errors());
			Assert.Equal(800, w.Player.Power);
			Assert.True(LocalValue.mIns.monsterStorage[0].roleValue.newCall);
			w.Run(2);
			Assert.Contains("summonMonsterSuccessed/name: ", w.Show());
			// Hiding and reopening the summon menu checks that the same offer, still at cost 200,
			// is listed again.
			w.Do("call SummonMonsterManager.Hide", "wait 1", "call CompDetailGridContoller.Summon", "wait 1");   // offered again in the same session
			Assert.Contains(Live<SummonType>(), s => s.cost.text == "200");

			var pool = BuildComponent.BuildComponentList.Find(b => b.mBuildingInfo.BuildingType == 15);   // with its "new" icon
			// UICamera.Tap goes through the UI's hit testing rather than calling OnClick, so the
			// pool's background must actually receive the tap.
			UICamera.Tap(pool.BackGround.gameObject);
			w.Game.Step();
			Assert.True(CompDetailGridContoller.mIns.mComp == pool, w.Show() + Errors());
		}
	}

	[Fact]
	public void Refused_ShortMagicGemsItemsOrFullStorage_SendsNothing()
	{
		// heart level 2 offers all three ways; no magic, no gems, no summon item
		using (var w = TestWorld.Start(p => { p.Buildings.Values.First(b => b.TypeID == 2001).TypeID = 2002; p.Power = 100; p.Diamond = 0; p.Items.Clear(); Monsters(p); }))
		{
			w.Do("call CompDetailGridContoller.Summon");
			// The snapshot is reused for the later taps; it is taken once the summon menu is open.
			var ways = Live<SummonType>();
			// The magic way is found by its cost text; with Power 100, the dialog 10023 is
			// expected instead of a request.
			Tap(w, ways.First(s => s.cost.text == "200").BuyButtonOne);
			Assert.True(w.Shows(10023), w.Show());
			w.Do("call summonType1.BuyButtonTwo");   // the gems offer: the second offer's active one, not the first's hidden twin
			Assert.True(w.Shows(10009), w.Show());
			// The item way is picked by its resource text "0/1": none held of the one needed.
			Tap(w, ways.First(s => s.resCost[0].text == "0/1").BuyButtonThree);
			Assert.True(w.Shows(10024), w.Show());
			w.Run(1);
			// After a second of running, the server still holds no monster, so none of the three
			// refusals sent a request.
			Assert.Empty(w.Player.Monsters);
		}
		// storage full: ten monsters at heart level 1
		using (var w = TestWorld.Start(p => { p.Power = 1000; Monsters(p, Enumerable.Range(0, 10).Select(i => (Target + i, 101, 1, 0f, 0)).ToArray()); }))
		{
			w.Do("call CompDetailGridContoller.Summon");
			Tap(w, Live<SummonType>().First(s => s.cost.text == "200").BuyButtonOne);
			// Ten stored monsters fill the storage at heart level 1, so dialog 10017 shows and
			// Power stays at 1000.
			Assert.True(w.Shows(10017), w.Show());
			w.Run(1);
			Assert.Equal(10, w.Player.Monsters.Count);
			Assert.Equal(1000, w.Player.Power);
		}
	}

	[Fact]
	public void MonsterPool_ListsTheStorageAndOpensAMonstersMenu()
	{
		using (var w = TestWorld.Start(p => Monsters(p, (Target, 101, 5, 0f, 0), (Food, 102, 1, 0f, 0))))
		{
			BuildingInfo bi = OpenFromPub(w, Target);
			// Fifteen items are counted, including empty slots, though the account has two
			// monsters; "2/10" is the stored count over the capacity.
			Assert.Equal(15, Live<MonsterPubItem>().Count);
			Assert.Contains("2/10", w.Show());
			Assert.Same(bi, CompDetailGridContoller.mIns.mBi);
			Assert.True(CompDetailGridContoller.mIns.compInfoButton[6].gameObject.activeSelf, w.Show());   // upgrade
			// The evolve button appears only because Target is level 5.
			Assert.True(CompDetailGridContoller.mIns.compInfoButton[8].gameObject.activeSelf, w.Show());   // evolve (level 5)

			w.Do("tap compInfoButton0", "wait 1");   // its info: HP, attack and defence
			var bars = MonsterInfoPanel.mIns.monsterPorpertBar;
			// The panel's bars must show exactly what the BuildingInfo's own stat methods compute.
			Assert.Equal((bi.MonsterHp().ToString(), bi.MonsterAtk().ToString(), bi.MonsterDef().ToString()), (bars[0].value.text, bars[1].value.text, bars[2].value.text));
			Assert.True(Errors() == "", Errors());
		}
	}

	// The foods tapped into the open upgrade panel.
	static void Feed(TestWorld w, params int[] foods)
	{
		foreach (int id in foods)
		{
			// Each food is found afresh, since picking one rebuilds the list; 1.5 seconds lets the
			// pick animation finish.
			Tap(w, Live<UpgradeMonsterItem>().First(i => i.mBuildingInfo != null && i.mBuildingInfo.buildID == id).OnClick);
			w.Run(1.5f);
		}
	}

	// The foods fed, then a tap on the end screen.
	static void Eat(TestWorld w, params int[] foods)
	{
		Feed(w, foods);
		w.Do("call MonsterUpgradePanelManager.UpgradeMonster");
		// The meal is done when every fed food is gone from the client storage.
		Assert.True(w.RunUntil(() => foods.All(f => Stored(f) == null)), w.Show() + Errors());
		w.Run(1);
		// Returning from the end screen leaves the upgrade panel open for another meal.
		w.Do("call MonsterUpgradeEndPanel.Return");
		w.Run(1);
	}

	// two foods of level 1 (180 exp each against 100, then 200 to the next level): +2 levels, 60 exp left, hunger +20%
	[Fact]
	public void Feed_GivesTheLevelExpAndHungerThePanelPreviewed()
	{
		using (var w = TestWorld.Start(p => Monsters(p, (Target, 101, 1, 0f, 0), (Food, 102, 1, 0f, 0), (Other, 102, 1, 0f, 0))))
		{
			BuildingInfo bi = OpenFromPub(w, Target);
			w.Do("call CompDetailGridContoller.MonsterUpgrade");
			w.Run(0.5f);
			Feed(w, Food, Other);
			var preview = MonsterUpgradePanelManager.mIns.levelUp;
			// preview[0] is the level gain and preview[3] the hunger gain, both shown before the
			// request is sent.
			Assert.Equal(("+2", "+20%"), (preview[0].text, preview[3].text));
			w.Do("call MonsterUpgradePanelManager.UpgradeMonster");
			// Waiting on both conditions covers the food's removal and the level change arriving
			// in the same reply.
			Assert.True(w.RunUntil(() => Stored(Food) == null && bi.Level == 3), w.Show() + Errors());
			Assert.Equal((60, 20f), (bi.roleValue.RoleExpCurr, bi.roleValue.RoleFood));
			var m = w.Player.Monsters[Target];
			Assert.Equal((3, 60, 20f), (m.Level, m.Exp, m.Food));
			Assert.False(w.Player.Monsters.ContainsKey(Other));
			// Client and server must charge the same gold for the meal.
			Assert.Equal(2900, LocalValue.mIns.gold);
			Assert.Equal(2900, w.Player.Gold);
		}
	}

	[Fact]
	public void Checks_HungerNoFoodAndRareFoodConfirmation()
	{
		// hungry: the medicine panel opens instead; without medicine it does nothing
		using (var w = TestWorld.Start(p => { p.Items.Remove("1005"); Monsters(p, (Target, 101, 1, 100f, 0), (Food, 102, 1, 0f, 0)); }))
		{
			// Target starts at 100 hunger, so the upgrade button opens the medicine panel.
			OpenFromPub(w, Target);
			w.Do("call CompDetailGridContoller.MonsterUpgrade");
			w.Run(0.5f);
			// The panel shows the count of item 1005, which is 0 here after the setup removed it;
			// in the 70% test it reads 2 and drops to 1 after use.
			Assert.Contains("reduceHunger: 0", w.Show());
			w.Do("call MonsterCantUpgradePanel.UseMedicine");
			w.Run(1);
			Assert.Equal(100f, w.Player.Monsters[Target].Food);
			// mIns stays null because no upgrade panel was ever created in this world.
			Assert.True(MonsterUpgradePanelManager.mIns == null);   // the upgrade panel never opened
		}
		// no food chosen: nothing is sent; a food of rank 4 asks first (10025)
		using (var w = TestWorld.Start(p => { p.Gold = 1000; p.Iron = 1000; p.Power = 1000; Monsters(p, (Target, 101, 1, 0f, 0), (Other, 111, 1, 0f, 0)); }))
		{
			OpenFromPub(w, Target);
			// With no food picked, UpgradeMonster sends nothing, so the level stays 1.
			w.Do("call CompDetailGridContoller.MonsterUpgrade", "call MonsterUpgradePanelManager.UpgradeMonster");
			w.Run(1);
			Assert.Equal(1, w.Player.Monsters[Target].Level);
			var food = Live<UpgradeMonsterItem>().First(i => i.mBuildingInfo != null && i.mBuildingInfo.buildID == Other);
			Tap(w, food.OnClick);
			w.Run(1.5f);
			w.Do("call MonsterUpgradePanelManager.UpgradeMonster");
			w.Run(1);
			// Role 111 is the rank-4 food, so dialog 10025 asks first and the food is still on the
			// server.
			Assert.True(w.Shows(10025), w.Show());
			Assert.True(w.Player.Monsters.ContainsKey(Other));
			TapConfirm(w, "AlternativeDialog");
			// Only the confirmation sends the meal; the food then leaves the server and Target
			// reaches level 2.
			Assert.True(w.RunUntil(() => !w.Player.Monsters.ContainsKey(Other)), w.Show() + Errors());
			Assert.Equal(2, w.Player.Monsters[Target].Level);
		}
	}

	// a level whose growing row asks only gold hides the other cost slots; the next monster's iron cost shows again
	[Fact]
	public void CostSlots_FollowEachMonstersCosts()
	{
		using (var w = TestWorld.Start(p => Monsters(p, (Target, 101, 1, 0f, 0), (Other, 101, 2, 0f, 0))))
		{
			// Edits the client's own table row in place, so only this world's panel sees a
			// gold-only level 1.
			var row = LocalData.mIns.RoleGrowingList.Find(g => g.ExpType == 1 && g.RoleLevel == 1);
			row.RoleIron = row.RoleMagic = 0;
			OpenFromPub(w, Target);
			w.Do("call CompDetailGridContoller.MonsterUpgrade");
			w.Run(0.5f);
			var slots = MonsterUpgradePanelManager.mIns.consumableRequired;
			// Slots 1 and 2 are the iron and magic costs; both are hidden for the edited row.
			Assert.False(slots[1].gameObject.activeSelf || slots[2].gameObject.activeSelf);
			w.Do("call MonsterUpgradePanelManager.Hide", "wait 1");
			Tap(w, Live<MonsterPubItem>().First(i => i.mBuildingInfo != null && i.mBuildingInfo.buildID == Other).OnClick);
			w.Run(0.5f);
			w.Do("call CompDetailGridContoller.MonsterUpgrade");
			w.Run(0.5f);
			// The same slot objects are reused for the level-2 monster, whose unedited row shows
			// its iron cost of 100 again.
			Assert.Equal((true, "100"), (slots[1].gameObject.activeSelf, slots[1].numRequired.text));
		}
	}

	// fed seven foods (10% hunger each) the monster is at 70%: the medicine panel opens instead, and the medicine empties it
	[Fact]
	public void FedTo70PercentHunger_TheMedicineOpensTheUpgradeAgain()
	{
		// Seven food IDs: Food+1 through Food+7.
		int[] foods = Enumerable.Range(1, 7).Select(i => Food + i).ToArray();
		// Prepend puts Target first, ahead of the seven foods, all with no home.
		using (var w = TestWorld.Start(p => Monsters(p, foods.Select(f => (f, 102, 1, 0f, 0)).Prepend((Target, 101, 1, 0f, 0)).ToArray())))
		{
			// two meals in one session: the panel lists the foods left after the first; closed, the pool lists its monsters
			BuildingInfo bi = OpenFromPub(w, Target);
			w.Do("call CompDetailGridContoller.MonsterUpgrade");
			w.Run(0.5f);
			// Six foods in the first meal and one in the second check that the panel still lists
			// the food left after a meal.
			Eat(w, foods.Take(6).ToArray());
			Eat(w, foods[6]);
			w.Do("call MonsterUpgradePanelManager.Hide", "wait 1");
			// Single: Target is the only monster left with an item in the pool.
			Tap(w, Live<MonsterPubItem>().Single(i => i.mBuildingInfo != null).OnClick);
			w.Run(0.5f);
			w.Do("call CompDetailGridContoller.MonsterUpgrade");
			w.Run(0.5f);
			Assert.Equal(70f, w.Player.Monsters[Target].Food);
			Assert.Contains("reduceHunger: 2", w.Show());
			w.Do("call MonsterCantUpgradePanel.UseMedicine");
			// Using medicine takes one of the two 1005 items; waiting on both counts ensures the
			// client has applied the reply.
			Assert.True(w.RunUntil(() => w.Player.ItemCount("1005") == 1 && LocalValue.mIns.dictPropItemValue["1005"].ItemCount == 1), w.Show() + Errors());
			Assert.Equal(0f, w.Player.Monsters[Target].Food);
			Assert.Equal(0f, bi.roleValue.RoleFood);
			w.Run(0.5f);
			// Afterwards the upgrade panel opens on the same BuildingInfo.
			Assert.Same(bi, MonsterUpgradePanelManager.mIns.buildingInfo);
		}
	}

	[Fact]
	public void Evolve_ChangesTheRoleAndEatsTheMaterial()
	{
		using (var w = TestWorld.Start(p => Monsters(p, (Target, 101, 5, 0f, 0), (Food, 102, 1, 0f, 0))))
		{
			BuildingInfo bi = OpenFromPub(w, Target);
			// Target is level 5, so evolving is allowed.
			w.Do("call CompDetailGridContoller.MonsterEvolution");
			w.Run(0.5f);
			var material = Live<EvolutionItem>().First(i => i.mBuildingInfo != null && i.mBuildingInfo.buildID == Food);
			Tap(w, material.OnClick);
			w.Run(1.5f);
			w.Do("call MonsterEvolutionPanel.Evolution");
			Assert.True(w.RunUntil(() => Stored(Food) == null), w.Show() + Errors());
			// Role 101 evolves to 111 on the client object and on the server alike.
			Assert.Equal(111, bi.role.RoleID);
			Assert.Equal(111, w.Player.Monsters[Target].RoleID);
			Assert.False(w.Player.Monsters.ContainsKey(Food));
		}
	}

	[Fact]
	public void AssignWork_SendsTheMonstersToTheTrainingGroundAndTheMine()
	{
		// Building IDs are read inside the setup lambda, where the server's buildings are visible,
		// and used after login.
		int training = 0, mine = 0;
		using (var w = TestWorld.Start(p => { training = BuildingOf(p, 14001); mine = BuildingOf(p, 3001); Monsters(p, (Target, 101, 1, 0f, 0), (Other, 102, 1, 0f, 0)); }))
		{
			foreach (var (building, monster, panel) in new[] { (training, Target, "SmithyManage"), (mine, Other, "MineralWorkManage") })
			{
				OpenWork(w, building);
				// The cast gives both branches the common OperateBase type.
				OperateBase work = panel == "SmithyManage" ? (OperateBase)SmithyManage.mIns : MineralWorkManage.mIns;
				// Tapping the first worker slot fills the panel's grid with the stored monsters.
				Tap(w, work.upgradeMonsterItem[0].OnClick);
				w.Run(0.5f);
				var stored = work.grid.GetComponentsInChildren<SmithyMonsterItem>().First(i => i.mBuildingInfo != null && i.mBuildingInfo.buildID == monster);
				Tap(w, stored.OnClick);
				w.Run(1.5f);
				w.Do("call " + panel + ".SetWorkMonsters");
				// The server's BuildID is polled because the assignment lands only when its reply
				// is handled.
				Assert.True(w.RunUntil(() => w.Player.Monsters[monster].BuildID == building), w.Show() + Errors());
				Assert.Equal(building, Stored(monster).roleValue.homeID);
				Assert.Equal(1, w.Player.Monsters[monster].Place);
				if (work == SmithyManage.mIns)   // the swap lists the recipes anew, not beside the old ones
					Assert.Equal(3, SmithyManage.mIns.recipeGrid.GetComponentsInChildren<RecipeItem>().Length);
				w.Do("call " + panel + ".Close");
				w.Run(0.5f);
			}
		}
	}

	[Fact]
	public void WhileProducing_MonstersCannotSwap()
	{
		int training = 0, altar = 0;
		using (var w = TestWorld.Start(p =>
		{
			training = BuildingOf(p, 14001);
			altar = BuildingOf(p, 19001);
			Monsters(p, (Target, 101, 1, 0f, training), (Food, 102, 1, 0f, 0));
			// A production ending at 3600 keeps the training ground busy for the whole test.
			p.Productions[training] = new GameServer.Production { ProductID = "40001", End = 3600 };
		}))
		{
			OpenWork(w, training);
			Tap(w, SmithyManage.mIns.upgradeMonsterItem[0].OnClick);
			// Dialog 10029 shows on tapping a slot, and the grid of candidates stays empty.
			Assert.True(w.Shows(10029), w.Show());
			w.Run(0.5f);
			Assert.Empty(SmithyManage.mIns.grid.GetComponentsInChildren<SmithyMonsterItem>());

			// nor can a monster whose building is producing be taken to another one
			w.Do("call SmithyManage.Hide");
			// The altar's work panel is also a SmithyManage, as the following taps show.
			OpenWork(w, altar);
			Tap(w, SmithyManage.mIns.upgradeMonsterItem[0].OnClick);
			w.Run(0.5f);
			var busy = SmithyManage.mIns.grid.GetComponentsInChildren<SmithyMonsterItem>().First(i => i.mBuildingInfo != null && i.mBuildingInfo.buildID == Target);
			Tap(w, busy.OnClick);
			Assert.True(w.Shows(10029), w.Show());
			// The refused pick leaves the slot empty and Target's home unchanged.
			Assert.Null(SmithyManage.mIns.upgradeMonsterItem[0].mBuildingInfo);
			Assert.Equal(training, Stored(Target).roleValue.homeID);
		}
	}

	// the heart's work panel lists the storage at once, no recipe highlighted: a monster with a mine buff is listed too
	[Fact]
	public void HeartWorkPanel_ListsAMonsterWithABuff()
	{
		using (var w = TestWorld.Start(p => { Monsters(p, (Target, 101, 1, 0f, 0), (Other, 102, 1, 0f, 0)); p.Monsters[Target].Passive1 = 5001; }))
		{
			var heart = BuildComponent.BuildComponentList.Find(b => b.mBuildingInfo.BuildingType == BuildType.Heart);
			var panel = CompDetailGridContoller.mIns.mineralWorkManage;
			// ShowHeart takes the component by ref, hence the local.
			panel.ShowHeart(ref heart);
			w.Run(1);
			Assert.True(Errors() == "", Errors());
			// Only items with a BuildingInfo are counted: both monsters, including Target with
			// passive 5001.
			Assert.Equal(2, panel.grid.GetComponentsInChildren<SmithyMonsterItem>().Count(i => i.mBuildingInfo != null));
		}
	}

	[Fact]
	public void Produce_StartsTheRecipeAndCharges()
	{
		int training = 0;
		using (var w = TestWorld.Start(p => { p.Gold = 1000; training = BuildingOf(p, 14001); Monsters(p, (Target, 101, 1, 0f, training)); }))
		{
			OpenWork(w, training);
			// Recipe 40001 costs 200 of the 1000 gold.
			w.Do("call SmithyManage.ReqOperationWorking");
			// The client's working dictionary gains the building only after the server accepts the
			// production.
			Assert.True(w.RunUntil(() => LocalValue.mIns.workingCompDic.ContainsKey(training)), w.Show() + Errors());
			Assert.Equal("40001", LocalValue.mIns.workingCompDic[training].productID);
			Assert.Equal("40001", w.Player.Productions[training].ProductID);
			Assert.Equal(800, LocalValue.mIns.gold);
			Assert.Equal(800, w.Player.Gold);
		}
	}

	[Fact]
	public void Checks_ShortGoldSendsNothing_LevelLimitAsksFirst()
	{
		int training = 0;
		using (var w = TestWorld.Start(p => { p.Gold = 100; training = BuildingOf(p, 14001); Monsters(p, (Target, 101, 5, 0f, training)); }))
		{
			OpenWork(w, training);
			w.Do("call SmithyManage.ReqOperationWorking");
			w.Run(1);
			// With 100 gold nothing reaches the server.
			Assert.Empty(w.Player.Productions);
		}
		using (var w = TestWorld.Start(p => { p.Gold = 1000; training = BuildingOf(p, 14001); Monsters(p, (Target, 101, 5, 0f, training)); }))
		{
			OpenWork(w, training);
			w.Do("call SmithyManage.ReqOperationWorking");
			w.Run(1);
			// With enough gold, the level-5 worker makes dialog 10032 ask before anything is sent.
			Assert.True(w.Shows(10032), w.Show());
			Assert.Empty(w.Player.Productions);
			TapConfirm(w, "AlternativeDialog");
			Assert.True(w.RunUntil(() => w.Player.Productions.ContainsKey(training)), w.Show() + Errors());
		}
	}

	[Fact]
	public void SpeedUpThenCancel()
	{
		int training = 0;
		using (var w = TestWorld.Start(p =>
		{
			training = BuildingOf(p, 14001);
			Monsters(p, (Target, 101, 1, 0f, training));
			p.Productions[training] = new GameServer.Production { ProductID = "40001", End = 3600 };
		}))
		{
			// The gem count before the speed-up, read after login.
			int gems = LocalValue.mIns.gem;
			OpenWork(w, training);
			w.Do("call WorkingButtom.SpeedUp");
			TapConfirm(w, "ConsumeDialog");
			// IsWorkingEnd turns true once the speed-up reply is applied.
			Assert.True(w.RunUntil(() => LocalValue.mIns.workingCompDic[training].IsWorkingEnd()), w.Show() + Errors());
			// The server moved the end earlier.
			Assert.True(w.Player.Productions[training].End < 3600);
			// Each side prices the time left when it counts it, so a slow run may part them by a step.
			Assert.True(LocalValue.mIns.gem < gems && w.Player.Diamond < gems);

			w.Do("call WorkingButtom.CancelWorking");
			// Cancelling needs the confirmation too; it clears the production on both sides.
			TapConfirm(w, "AlternativeDialog");
			Assert.True(w.RunUntil(() => !LocalValue.mIns.workingCompDic.ContainsKey(training)), w.Show() + Errors());
			Assert.Empty(w.Player.Productions);
		}
	}

	// 40002 trains the workers (300 exp: level 3) and brings a monster (its BonusID role); 40102 gives item 1005 and 100 gold
	[Fact]
	public void Collect_LevelsTheWorkersAndGivesAMonsterTheItemAndGold()
	{
		int training = 0, altar = 0;
		using (var w = TestWorld.Start(p =>
		{
			training = BuildingOf(p, 14001);
			altar = BuildingOf(p, 19001);
			Monsters(p, (Target, 101, 1, 0f, training));
			// End 0 means both productions are already finished at login.
			p.Productions[training] = new GameServer.Production { ProductID = "40002", End = 0 };
			p.Productions[altar] = new GameServer.Production { ProductID = "40102", End = 0 };
		}))
		{
			int gold = LocalValue.mIns.gold;
			foreach (int id in new[] { training, altar })
			{
				var bc = BuildComponent.BuildComponentList.Find(b => b.mBuildingInfo.buildID == id);
				// Tapping a finished building collects it, which removes it from workingCompDic.
				Tap(w, () => bc.Click(bc.gameObject));
				Assert.True(w.RunUntil(() => !LocalValue.mIns.workingCompDic.ContainsKey(id)), w.Show() + Errors());
			}
			Assert.Equal(3, Stored(Target).Level);
			Assert.Equal(3, w.Player.Monsters[Target].Level);
			// Single: exactly one monster besides Target now exists, the one the collection
			// brought.
			var monster = w.Player.Monsters.Values.Single(m => m.OwnID != Target);
			Assert.Equal(101, monster.RoleID);
			Assert.Equal(101, Stored(monster.OwnID).role.RoleID);
			Assert.Equal(3, LocalValue.mIns.dictPropItemValue["1005"].ItemCount);
			Assert.Equal(3, w.Player.ItemCount("1005"));
			// Gold is polled, since it may be applied after the production leaves the dictionary.
			Assert.True(w.RunUntil(() => LocalValue.mIns.gold == gold + 100), w.Show());
			Assert.Equal(gold + 100, w.Player.Gold);
			Assert.Empty(w.Player.Productions);
		}
	}
}
