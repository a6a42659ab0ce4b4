using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Teams and battles: battle preparation, teams, friends' heroes, online raids, the offline attack
// with its AI, the way home, defending and the shield, through the game's scenes against an in-process server stand-in.
public class BattleTests
{
	// A second account on the same server (the opponent or friend).
	static GameServer.Player Register(TestWorld w, string suffix)
	{
		var reply = w.Server.Game.Handle("user", "regUser", new GameServer.Req(new NameValueCollection { { "name", w.Name + suffix }, { "password", "secret1" } }));
		using (var doc = JsonDocument.Parse(reply))
			return w.Server.Game.PlayerById(int.Parse(doc.RootElement.GetProperty("userid").GetString()));
	}

	static void Tap(TestWorld w, Component c) { UICamera.Tap(c.gameObject); w.Game.Step(2); }

	static TeamShow Team(int id) { return TeamController.mIns.teamShow.First(t => t.teamID == id); }

	// The battle button, then online or offline.
	static void OpenPreparation(TestWorld w, bool online)
	{
		Tap(w, BattleController.mIns.buttonBattleBefore);
		var bb = BattleBeforeController.mIns;
		Tap(w, online ? bb.buttonOnline : bb.buttonOffline);
	}

	// A second player whose base is small: the entrance, the heart and the gold mine (6,1).
	static GameServer.Player SmallBase(TestWorld w)
	{
		var defender = Register(w, "d");
		foreach (var b in defender.Buildings.Values.Where(b => b.TypeID != 1001 && b.TypeID != 2001 && (b.X != 6 || b.Y != 1)).ToList()) defender.Buildings.Remove(b.OwnID);
		return defender;
	}

	// The offline attack's start with team 1, until the defender's base is loaded in battle mode.
	static void AttackOffline(TestWorld w, Action<TestWorld> regroup = null)
	{
		OpenPreparation(w, false);
		regroup?.Invoke(w);
		Tap(w, Team(1).buttonBattle);
		Assert.True(w.RunUntil(() => w.Game.Scene == "MapScene" && LocalValue.mIns.gameState == GameState.AttackOffline
			&& BattleController.mIns != null && BattleController.mIns.body.activeSelf, 20), w.Show());
		w.Game.Step(3);
	}

	// Another player's client on the server's socket: logs in (208) and sends a raid (192) with its first hero.
	static void RaidFrom(TestWorld w, GameServer.Player attacker)
	{
		using (var tcp = new System.Net.Sockets.TcpClient("127.0.0.1", w.Server.TcpPort))
		{
			var s = tcp.GetStream();
			var id = System.Text.Encoding.UTF8.GetBytes(attacker.Id.ToString());
			var login = new byte[8 + id.Length];
			login[0] = 208;
			login[5] = (byte)(id.Length + 2);
			login[7] = (byte)id.Length;
			Array.Copy(id, 0, login, 8, id.Length);
			s.Write(login, 0, login.Length);
			System.Threading.Thread.Sleep(200);
			var raid = GameServer.Packet.Battle("{\"Heros\":[{\"ID\":\"" + attacker.Heroes.Keys.First() + "\",\"Pos\":1,\"OwnerID\":\"\"}]}");
			s.Write(raid, 0, raid.Length);
			System.Threading.Thread.Sleep(300);
		}
	}

	static MDialog OpenDialog()
	{
		return UnityEngine.Object.FindObjectsOfType<MDialog>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BattlePreparation_OnlineOrOffline_AndCloseRollsBackUnsavedTeams()
	{
		using (var w = TestWorld.Start())
		{
			Tap(w, BattleController.mIns.buttonBattleBefore);
			var bb = BattleBeforeController.mIns;
			Assert.True(bb.body.activeSelf);
			Assert.Equal(BattleBeforeState.SelectType, bb.battleBeforeState);

			Tap(w, bb.buttonOnline);
			Assert.Equal(BattleType.Online, bb.battleType);
			Assert.Equal(BattleBeforeState.BattleBefore, bb.battleBeforeState);
			Assert.True(TeamController.mIns.body.activeSelf);
			Assert.True(Team(1).buttonBattle.enabled);   // the new account's hero is on team 1
			Assert.False(Team(2).buttonBattle.enabled);  // an empty team can't go

			var hero = LocalValue.mIns.roleValue[0];
			hero.CacheTeam = 2;
			Tap(w, bb.buttonClose);
			Assert.Equal(1, hero.CacheTeam);

			Tap(w, BattleController.mIns.buttonBattleBefore);
			Tap(w, bb.buttonOffline);
			Assert.Equal(BattleType.Offline, bb.battleType);
		}
	}

	[Fact]
	public void RegroupPutsAHeroInTheTeamAndTellsTheServer()
	{
		GameServer.Hero spare = null;
		using (var w = TestWorld.Start(p =>
		{
			var h = p.Heroes.Values.First();
			spare = new GameServer.Hero { OwnID = h.OwnID + 100000, RoleID = h.RoleID, Team = 0, Place = 0 };
			p.Heroes[spare.OwnID] = spare;
			p.Heroes[spare.OwnID + 1] = new GameServer.Hero { OwnID = spare.OwnID + 1, RoleID = h.RoleID };   // left out of the team
		}))
		{
			OpenPreparation(w, false);
			BattleBeforeController.mIns.ButtonRegroupClick();
			w.Game.Step(2);
			var card = UnGroupHeroController.mIns.uigrid.GetComponentsInChildren<HeroPanShow>().Single(c => c.roleValue.ID == spare.OwnID.ToString());
			Tap(w, card);
			Assert.Equal(1, card.roleValue.CacheTeam);
			Assert.Equal(2, card.roleValue.Position);
			w.Do("tap UI Root (2D)/Team/Regroup/buttonSure");   // the regroup panel's OK, by its path as the player taps it
			Assert.Equal(1, card.roleValue.Team);
			Assert.True(w.RunUntil(() => spare.Team == 1), w.Show());
			Assert.Equal(2, spare.Place);
			Assert.Equal(2, BattleBeforeController.mIns.GetTeamList(1).Count);
			BattleBeforeController.mIns.ButtonRegroupClick();   // opened again: one card, the hero left out's
			w.Game.Step(2);
			Assert.Single(UnGroupHeroController.mIns.uigrid.GetComponentsInChildren<HeroPanShow>());
		}
	}

	[Fact]
	public void BorrowAFriendsHero_FromAnotherPlayer()
	{
		using (var w = TestWorld.Start())
		{
			var friend = Register(w, "f");
			var other = Register(w, "g");
			OpenPreparation(w, false);
			Tap(w, Team(2).toggle);   // a look at team 2, then team 1 is chosen again
			Tap(w, Team(1).toggle);
			var card = Hire(w);
			Assert.True(card.isFriend);
			Assert.Equal(friend.Name, card.roleValue.OwnerName);
			Assert.Equal(1, card.roleValue.Team);
			Assert.Contains(card.roleValue, LocalValue.mIns.friendList);
			Assert.Contains(card.roleValue, BattleBeforeController.mIns.GetTeamList(1));

			// opened again: the friend's hero kept on the team gets no second entry or card, the other friend's one card
			string otherHero = other.Heroes.Keys.First().ToString();
			var before = LocalValue.mIns.friendList.Single(r => r.ID == otherHero);
			Tap(w, BattleBeforeController.mIns.buttonHire);
			Assert.True(w.RunUntil(() => LocalValue.mIns.friendList.Exists(r => r.ID == otherHero && r != before)), w.Show());
			w.Game.Step(2);
			Assert.Single(LocalValue.mIns.friendList, r => r.ID == card.roleValue.ID);
			Assert.Single(HireController.mIns.uigrid.GetComponentsInChildren<HeroPanShow>());
		}
	}

	// The hire list's first friend's hero into the team shown.
	static HeroPanShow Hire(TestWorld w)
	{
		Tap(w, BattleBeforeController.mIns.buttonHire);
		Assert.True(w.RunUntil(() => HireController.mIns.uigrid.GetComponentsInChildren<HeroPanShow>().Length > 0), w.Show());
		var card = HireController.mIns.uigrid.GetComponentsInChildren<HeroPanShow>().First();
		Tap(w, card);
		Tap(w, HireController.mIns.buttonSure);
		return card;
	}

	// The offline attack's cost: the battle's fight/fight takes each own hero's healthcon vitality on the server, the friend's hero borrowed
	// into the team nothing; the result screen's Back, later than a point's time in the game, logs in to the vitality taken.
	[Fact]
	public void OfflineAttack_OwnHeroesSpendVitality_TheBorrowedHeroNone()
	{
		using (var w = TestWorld.Start())
		{
			var friend = Register(w, "f");
			int friendSp = friend.Heroes.Values.First().Sp, vitality = LocalValue.mIns.roleValue[0].Vitality;
			AttackOffline(w, x => Hire(x));
			var (bc, battleMap) = (BattleController.mIns, MapController.mIns);
			LocalData.mIns.config.WarTime = 2;
			Tap(w, bc.buttonBattle);
			Assert.Equal(2, bc.heros.Count);
			int left = vitality - LocalData.mIns.config.Healthcon;
			Assert.True(w.RunUntil(() => w.Player.Heroes.Values.First().Sp == left), w.Show());
			Assert.Equal(friendSp, friend.Heroes.Values.First().Sp);
			Assert.True(w.RunUntil(() => bc.isGameOver, 20), w.Show());
			w.Run(LocalData.mIns.config.Healthtime);
			w.Do("tap BattleResult/buttonBack");
			Assert.True(w.RunUntil(() => w.Game.Scene == "MapScene" && LocalValue.mIns.gameState == GameState.Map
				&& MapController.mIns != battleMap && MapController.mIns != null && GameController.mIns != null, 30), w.Show());
			Assert.Equal(left, LocalValue.mIns.roleValue[0].Vitality);
		}
	}

	// Team checks: a friend's hero can't lead a team (10119), and a team takes one friend's hero (10108).
	[Fact]
	public void FriendHeroes_CantBeFirst_AndOnlyOneATeam()
	{
		using (var w = TestWorld.Start(p => p.Heroes.Values.First().Team = 0))
		{
			Register(w, "f1");
			Register(w, "f2");
			OpenPreparation(w, false);
			Tap(w, BattleBeforeController.mIns.buttonHire);
			Assert.True(w.RunUntil(() => HireController.mIns.uigrid.GetComponentsInChildren<HeroPanShow>().Length == 2), w.Show());
			var cards = HireController.mIns.uigrid.GetComponentsInChildren<HeroPanShow>();
			Tap(w, cards[0]);
			Assert.True(w.Shows(10119), w.Show());
			Assert.Equal(0, cards[0].roleValue.CacheTeam);

			// with an own hero in the team, one friend goes in, the second is refused
			LocalValue.mIns.roleValue[0].CacheTeam = 1;
			Team(1).UpdateTeamShow();
			Tap(w, cards[0]);
			Assert.Equal(1, cards[0].roleValue.CacheTeam);
			Tap(w, cards[1]);
			Assert.True(w.Shows(10108), w.Show());
			Assert.Equal(0, cards[1].roleValue.CacheTeam);
		}
	}

	[Fact]
	public void BuyAShield_AddsShieldTimeAndTakesGems_ThenCoolsDown()
	{
		using (var w = TestWorld.Start(p => p.Diamond = 500))
		{
			Tap(w, TopInfoController.mIns.buttonBuyShiled);
			var shield = ShiledController.mIns.shileds[0];
			var row = LocalData.mIns.listShiled[0];
			Tap(w, shield.buttonBuy);
			Assert.Equal(500 - row.protectNum, LocalValue.mIns.gem);
			Assert.True(w.RunUntil(() => w.Player.ProtectEnd > 0), w.Show());
			Assert.Equal(500 - row.protectNum, w.Player.Diamond);
			Assert.InRange(LocalValue.mIns.shiledTimer.LeftProtectTime(), row.protectTime - 5, row.protectTime);

			Tap(w, shield.buttonBuy);   // cooling down: nothing happens
			Assert.Equal(500 - row.protectNum, LocalValue.mIns.gem);
		}
	}

	[Fact]
	public void Shield_WithoutEnoughGems_ShowsTheGemDialogAndBuysNothing()
	{
		using (var w = TestWorld.Start(p => p.Diamond = 0))
		{
			Tap(w, TopInfoController.mIns.buttonBuyShiled);
			Tap(w, ShiledController.mIns.shileds[0].buttonBuy);
			Assert.True(w.Shows(10002) || w.Show().Contains("dialog"), w.Show());
			w.Run(1);
			Assert.Equal(0, w.Player.ProtectEnd);
			Assert.True(LocalValue.mIns.shiledTimer.LeftProtectTime() <= 0);
		}
	}

	// The heroes find the defender's buildings, fight them down (BehaviorDesigner tasks on BaseAI), and the
	// battle ends in fight/settlement with the loot, stars and points.
	[Fact]
	public void AttackAnotherPlayersMap_TheHeroesWinAndTheLootIsSettled()
	{
		using (var w = TestWorld.Start(p => { p.Gold = 5000; p.Heroes.Values.First().Level = 10; }))
		{
			var defender = SmallBase(w);
			defender.Gold = 4000;
			defender.Buildings.Values.First(b => b.X == 6 && b.Y == 1).HarvestFrom -= 1e7;   // a full mine
			AttackOffline(w);
			var bc = BattleController.mIns;
			Assert.Single(bc.mineBattleInfo);   // the mine
			Tap(w, bc.buttonBattle);
			Assert.Single(bc.heros);
			Assert.True(w.RunUntil(() => bc.isGameOver, 60), w.Show());
			Assert.Equal(3, bc.star);
			Assert.True(bc.goldRob > 0, "loot " + bc.maxGoldRob);
			Assert.True(w.RunUntil(() => w.Player.Fights == 1), w.Show());
			Assert.Equal(1, w.Player.Wins);
			Assert.Equal(5000 + bc.goldRob, w.Player.Gold);
			Assert.Equal(4000 - bc.goldRob, defender.Gold);
			Assert.True(BattleResultController.mIns.body.activeSelf);
		}
	}

	// A trap that fires on the attacking hero is used up: fight/delTrap takes it off the defender's map.
	[Fact]
	public void TrapThatFires_IsTakenOffTheDefendersMap()
	{
		using (var w = TestWorld.Start(p => p.Heroes.Values.First().Level = 10))
		{
			var defender = SmallBase(w);
			defender.Buildings[999999] = new GameServer.Building { OwnID = 999999, TypeID = 4001, X = 7, Y = 1 };
			AttackOffline(w);
			Assert.Contains(BuildComponent.BuildComponentList, c => c.mBuildingInfo.BuildingType == 3 && c.GetComponent<TowerController>() != null);
			Assert.True(defender.Buildings.ContainsKey(999999));
			Tap(w, BattleController.mIns.buttonBattle);
			Assert.True(w.RunUntil(() => !defender.Buildings.ContainsKey(999999), 60), w.Show());
		}
	}

	[Fact]
	public void AttackWithAnEmptyTeam_Shows10107()
	{
		using (var w = TestWorld.Start())
		{
			Register(w, "d");
			OpenPreparation(w, false);
			LocalValue.mIns.roleValue[0].Team = 0;
			BattleBeforeController.mIns.AttackOffline(Team(1));
			w.Game.Step(2);
			Assert.True(w.Shows(10107), w.Show());
			Assert.Equal(GameState.Map, LocalValue.mIns.gameState);
		}
	}

	// Back home with one message thread, the new one (the old socket closed at the tap's frame end): another player's raid
	// still reaches the player.
	[Fact]
	public void ReturnHomeFromABattle_LogsInAgain()
	{
		using (var w = TestWorld.Start())
		{
			var other = Register(w, "d");
			AttackOffline(w);
			var (old, battleMap) = (MessageManger.mIns, MapController.mIns);
			w.Do("tap Battle/buttonBack");
			Assert.True(w.RunUntil(() => w.Game.Scene == "MapScene" && LocalValue.mIns != null && LocalValue.mIns.gameState == GameState.Map
				&& MapController.mIns != battleMap && MapController.mIns != null && GameController.mIns != null && w.Server.Game.IsOnline(w.Player.Id), 30), w.Show());
			Assert.True(MessageManger.mIns != old && MessageManger.mIns.threadRun && !old.threadRun, "the old message thread runs on");
			RaidFrom(w, other);
			Assert.True(w.RunUntil(() => w.Shows(10109), 10), w.Show());
		}
	}
	// The team leaves on socket 192 (the server marks it out), costs gold and vitality (kept by the server for
	// the next login), and when its time is up the poll asks fight/teamReturn and the reward popup pays the loot.
	[Fact]
	public void OnlineRaid_TeamLeavesAndItsLootIsCollectedOnReturn()
	{
		using (var w = TestWorld.Start(p => p.Gold = 1000))
		{
			LocalData.mIns.configTransform["ReturnHour"] = 3;
			var hero = LocalValue.mIns.roleValue[0];
			int vitality = hero.Vitality, gold = LocalValue.mIns.gold;
			OpenPreparation(w, true);
			Tap(w, Team(1).buttonBattle);
			Assert.Equal(gold - LocalData.mIns.config.WarMoney, LocalValue.mIns.gold);
			Assert.Equal(vitality - LocalData.mIns.config.Healthcon, hero.Vitality);
			Assert.True(Team(1).teamValue.isInBattle);
			Assert.False(Team(1).buttonBattle.enabled);
			Assert.True(w.RunUntil(() => w.Player.TeamsOut.ContainsKey(1)), w.Show());
			Assert.Equal((LocalValue.mIns.gold, hero.Vitality), (w.Player.Gold, w.Player.Heroes.Values.First().Sp));

			w.Player.LootGold = 300;   // what the team robbed
			Assert.True(w.RunUntil(() => !w.Player.TeamsOut.ContainsKey(1) && !Team(1).teamValue.isInBattle, 10), w.Show());
			Assert.Equal(1200, w.Player.Gold);
			int before = LocalValue.mIns.gold;
			w.Do("tap UI Root (2D)/Team/OnlineReward/buttonSure", "tap UI Root (2D)/Team/OnlineReward/buttonSure");   // the reward popup's OK, tapped again as it closes
			Assert.Equal(before + 300, LocalValue.mIns.gold);

			vitality = hero.Vitality;
			w.LogIn();
			Assert.Equal((1200, vitality), (LocalValue.mIns.gold, LocalValue.mIns.roleValue[0].Vitality));
		}
	}

	[Fact]
	public void OnlineRaid_TiredHeroShows10118_ShortOfGoldShows10117()
	{
		using (var w = TestWorld.Start(p => p.Gold = 50))
		{
			OpenPreparation(w, true);
			Tap(w, Team(1).buttonBattle);
			Assert.True(w.Shows(10117), w.Show());
			Assert.False(Team(1).teamValue.isInBattle);

			LocalValue.mIns.roleValue[0].Vitality = 0;
			Tap(w, Team(1).buttonBattle);
			Assert.True(w.Shows(10118), w.Show());
			Assert.False(Team(1).teamValue.isInBattle);
		}
	}

	// Another player's raid arrives on the socket; giving up pays the robbed share (fight/giveUp); left alone, dialog
	// 10109 accepts itself after 10 s and loads the base in BeAttacked mode where the AI fights by itself.
	[Fact]
	public void AttackedByAnotherPlayer_SurrenderPaysTheShare_LeftAloneTheDefenceStarts()
	{
		using (var w = TestWorld.Start(p => p.Gold = 1000))
		{
			var attacker = Register(w, "a");
			RaidFrom(w, attacker);
			Assert.True(w.RunUntil(() => w.Shows(10109), 10), w.Show());
			UICamera.Tap(OpenDialog().cancelButton.gameObject);
			Assert.True(w.RunUntil(() => w.Player.Gold < 1000), w.Show());
			Assert.Equal(w.Player.Gold, LocalValue.mIns.gold);
			Assert.Equal(1000 - w.Player.Gold, attacker.LootGold);
			Assert.True(w.RunUntil(() => OpenDialog() == null), w.Show());

			RaidFrom(w, attacker);
			Assert.True(w.RunUntil(() => w.Shows(10109), 10), w.Show());
			Assert.True(w.RunUntil(() => w.Game.Scene == "MapScene" && LocalValue.mIns.gameState == GameState.BeAttacked
				&& BattleController.mIns != null && BattleController.mIns.heros.Count == 1, 30), w.Show());
		}
	}

	// A dig's monster raid: hero/getMyMap, dialog 10115, and the fight loads the own base with the monster team.
	[Fact]
	public void MonsterRaidAfterADig_FightLoadsTheBaseAgainstTheMonsterTeam()
	{
		using (var w = TestWorld.Start())
		{
			LocalValue.mIns.monsterTeam = LocalData.mIns.monsterTeam.First();
			BattleManager.mIns.BeAttackByMonster(null);
			Assert.True(w.RunUntil(() => w.Shows(10115), 10), w.Show());
			w.Confirm();
			Assert.True(w.RunUntil(() => w.Game.Scene == "MapScene" && LocalValue.mIns.gameState == GameState.BeAttackedByMonster
				&& BattleController.mIns != null && BattleController.mIns.heros.Count > 0, 20), w.Show());
		}
	}
	// The battle timer: when config WarTime runs out the battle ends lost, and the settlement says so.
	[Fact]
	public void BattleTimer_RunningOut_EndsTheBattleLost()
	{
		using (var w = TestWorld.Start(p => p.Gold = 1000))
		{
			Register(w, "d");
			AttackOffline(w);
			var bc = BattleController.mIns;
			LocalData.mIns.config.WarTime = 2;
			Tap(w, bc.buttonBattle);
			Assert.True(w.RunUntil(() => bc.isGameOver, 20), w.Show());
			Assert.True(w.RunUntil(() => w.Player.Fights == 1), w.Show());
			Assert.Equal(0, w.Player.Wins);
			Assert.True(BattleResultController.mIns.body.activeSelf);
		}
	}

	// With the server gone the connection drops: dialog 10022 and reconnect tries; after five failures 10030, whose OK
	// goes back to the login and stops the message thread.
	[Fact]
	public void LostConnection_Shows10022_ThenAfterFiveFailedReconnects10030()
	{
		using (var w = TestWorld.Start())
		{
			w.Server.Stop();
			Assert.True(w.RunUntil(() => DialogController.mIns.ReconnectDialog.gameObject.activeInHierarchy, 20), w.Show());   // 10022
			Assert.True(w.RunUntil(() => w.Shows(10030), 90), w.Show());   // tries at 1, 16, 31, 46 and 61 s
			var old = MessageManger.mIns;
			w.Confirm();
			Assert.True(w.RunUntil(() => w.Game.Scene == "LoginScene", 20), w.Show());
			Assert.False(old.threadRun, "the message thread runs on");
		}
	}

	// Units, bullets and buffs

	// A melee hit (BaseAI) and an aura (BuffRangeTrigger): an aura whose owner is new in the battle, its own trigger not yet
	// made, lets a unit leave its range; an invincible defender takes no damage while an invincible attacker still deals it;
	// the hit's second effect lands on a defender with no target of its own, and the defender's reflect sends the blow back.
	[Fact]
	public void MeleeHit_TheDefendersInvincibilityAndReflect_AndUnitsWithoutTheirOwnTarget()
	{
		using (var w = TestWorld.Start(p => p.Heroes.Values.First().Level = 10))
		{
			var defender = SmallBase(w);
			AttackOffline(w);
			var bc = BattleController.mIns;
			UICamera.Tap(bc.buttonBattle.gameObject);
			var (hero, mine) = (bc.heros.Single(), bc.mineBattleInfo.Single());
			Assert.Null(hero.battleInfo.monsterTrigger);
			var aura = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Battle/BuffRangeTrigger"))).GetComponent<BuffRangeTrigger>();
			aura.Initial(LocalData.mIns.skill.First(s => s.SkillID == 20002), hero.battleInfo);
			aura.OnTriggerExit(mine.monsterTrigger.sphereColloder);
			w.Game.Step(3);

			var skill = hero.battleInfo.normalSkill;
			mine.baseAI.isInvincible = true;
			Assert.Equal(0, hero.CaculatDamage(hero.battleInfo, mine, skill));
			mine.baseAI.isInvincible = false;
			hero.isInvincible = true;
			Assert.True(hero.CaculatDamage(hero.battleInfo, mine, skill) < 0);
			hero.isInvincible = false;

			Resources.RegisterPrefab("Skill Particals/hit31", () => new GameObject("hit31"));
			skill.HitEffect2 = "hit31";
			hero.battleInfo.role.RoleRange = 1;   // melee
			mine.role.RoleAgainst = 1;            // reflects the whole blow
			Assert.Null(mine.baseAI.attackTarget);
			hero.skill = skill;
			hero.attackTarget = hero.damageTarget = mine;
			hero.hitTargets.Clear();
			int heroHp = hero.battleInfo.hp, mineHp = mine.hp;
			hero.IAttack();
			Assert.True(mine.hp < mineHp && hero.battleInfo.hp < heroHp, mineHp + " " + mine.hp + " " + heroHp + " " + hero.battleInfo.hp);
		}
	}

	// Battle flow
	// A won battle: the hero's attack has ended (isAttackEnd, what a tower is told), and a battle begun again on the
	// same screen has config WarTime in full, not the time the last one left.
	[Fact]
	public void WonBattle_TheAttackEnds_TheNextBattleHasTheFullTime()
	{
		using (var w = TestWorld.Start(p => p.Heroes.Values.First().Level = 10))
		{
			var defender = SmallBase(w);
			AttackOffline(w);
			var bc = BattleController.mIns;
			Tap(w, bc.buttonBattle);
			var hero = bc.heros.Single();
			Assert.True(w.RunUntil(() => bc.isGameOver, 60), w.Show());
			Assert.True(hero.isAttackEnd);
			bc.BeginClick();
			Assert.Equal(TimeSpan.FromSeconds(LocalData.mIns.config.WarTime), bc.battleTime);
		}
	}

	// Giving up to a dig's monster raid loses the share fight/giveUp takes on the server (the own base's level).
	[Fact]
	public void MonsterRaid_SurrenderLosesTheServersShare()
	{
		using (var w = TestWorld.Start(p => p.Gold = 1000))
		{
			BattleManager.mIns.BeAttackByMonster(null);
			Assert.True(w.RunUntil(() => w.Shows(10115), 10), w.Show());
			UICamera.Tap(OpenDialog().cancelButton.gameObject);
			Assert.True(w.RunUntil(() => w.Player.Gold < 1000), w.Show());
			w.Game.Step(2);
			Assert.Equal(w.Player.Gold, LocalValue.mIns.gold);
		}
	}

	// A creep (UnitCreep) attacks the enemies in its alert range one at a time, the nearest first: two within its attack
	// range where it stands, then it walks to the third.
	[Fact]
	public void Creep_AttacksTheNextEnemyInRange_ThenWalksToTheLast()
	{
		PlayerLoop.Reset();
		try
		{
			new GameObject("creep").AddComponent<UnitCreep>();
			GameObject Enemy(Vector3 at) { var go = new GameObject("enemy") { layer = 1 }; go.AddComponent<SphereCollider>(); go.transform.position = at; return go; }
			var (near, next, far) = (Enemy(new Vector3(1, 0, 0)), Enemy(new Vector3(0, 0, 2)), Enemy(new Vector3(0, 0, -4)));
			Assert.True(PlayerLoop.RunUntil(() => near == null, 15));
			Assert.True(PlayerLoop.RunUntil(() => next == null, 15));
			Assert.True(PlayerLoop.RunUntil(() => far == null, 15));
		}
		finally { PlayerLoop.Reset(); }
	}

	// An arrow (RotaByDirection) that stops keeps the direction it last moved in.
	[Fact]
	public void Arrow_StandingStill_KeepsItsDirection()
	{
		PlayerLoop.Reset();
		try
		{
			var arrow = new GameObject("arrow").AddComponent<RotaByDirection>();
			for (int i = 0; i < 10; i++) { arrow.transform.position += new Vector3(1, 1, 0); PlayerLoop.Step(); }
			var facing = arrow.transform.rotation;
			PlayerLoop.Run(1);
			Assert.Equal(facing, arrow.transform.rotation);
		}
		finally { PlayerLoop.Reset(); }
	}
}
