using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
	readonly ITestOutputHelper output;
	public BattleTests(ITestOutputHelper o) { output = o; }

	static GameServer.Player Register(TestWorld w, string name)
	{
		var reply = w.Server.Game.Handle("user", "regUser", new GameServer.Req(new NameValueCollection { { "name", name }, { "password", "secret1" } }));
		using (var doc = JsonDocument.Parse(reply))
			return w.Server.Game.PlayerById(int.Parse(doc.RootElement.GetProperty("userid").GetString()));
	}

	[Fact]
	public void Explore()
	{
		using (var w = TestWorld.Start(p => p.Gold = 5000))
		{
			var other = Register(w, w.Name + "d");
			UICamera.Tap(BattleController.mIns.buttonBattleBefore.gameObject);
			w.Game.Step(5);
			output.WriteLine("state " + BattleBeforeController.mIns.battleBeforeState + " body " + BattleBeforeController.mIns.body.activeSelf);
			UICamera.Tap(BattleBeforeController.mIns.buttonOffline.gameObject);
			w.Game.Step(5);
			foreach (var ts in TeamController.mIns.teamShow) output.WriteLine("team " + ts.teamID + " n=" + BattleBeforeController.mIns.GetTeamList(ts.teamID).Count + " btn " + ts.buttonBattle.enabled);
			foreach (var ts in BattleBeforeController.mIns.teamShow) output.WriteLine("bb team " + ts.teamID);
			foreach (var rv in LocalValue.mIns.roleValue) output.WriteLine("hero " + rv.ID + " team " + rv.Team + " cache " + rv.CacheTeam + " pos " + rv.Position + " vit " + rv.Vitality);
			var t1 = TeamController.mIns.teamShow.First(t => t.teamID == 1);
			UICamera.Tap(t1.buttonBattle.gameObject);
			w.Game.Step(5);
			bool ok = w.RunUntil(() => w.Game.Scene == "MapScene" && LocalValue.mIns.gameState == GameState.AttackOffline && BattleController.mIns != null && BattleController.mIns.body.activeSelf, 20);
			output.WriteLine("battle " + ok + " scene " + w.Game.Scene + " state " + LocalValue.mIns.gameState);
			var bc = BattleController.mIns;
			w.Game.Step(5);
			output.WriteLine("mines " + bc.mineBattleInfo.Count + " comps " + BuildComponent.BuildComponentList.Count + " attack " + LocalValue.mIns.attackTeam.Count);
			output.WriteLine("guide " + LocalValue.mIns.guideState + " btn active " + bc.buttonBattle.gameObject.activeInHierarchy + " enabled " + bc.buttonBattle.isEnabled + " handlers " + bc.buttonBattle.onClick.Count + " bcactive " + bc.gameObject.activeInHierarchy + " " + Host.Game.PathOf(bc.buttonBattle.gameObject) + " back " + bc.buttonBack.onClick.Count + " same " + (bc == UnityEngine.Object.FindObjectOfType<BattleController>()) + " bt " + bc.battleTime + " bm " + (BattleManager.mIns.gameObject == bc.gameObject));
			foreach (var e in PlayerLoop.exceptions) output.WriteLine("EXC " + e.GetType().Name + " " + e.Message + " " + e.StackTrace.Split('\n')[0]);
			output.WriteLine("started " + typeof(MonoBehaviour).GetField("m_Started", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bc) + " live " + typeof(MonoBehaviour).GetField("m_Live", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bc));
			var beh = (System.Collections.IList)typeof(PlayerLoop).GetField("s_Behaviours", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			output.WriteLine("inloop " + beh.Contains(bc) + " n " + beh.Count + " tmpl " + typeof(GameObject).GetField("m_Template", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bc.gameObject) + " destroyed " + typeof(UnityEngine.Object).GetField("m_Destroyed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bc));
			output.WriteLine("handlers now " + bc.buttonBattle.onClick.Count + " bt " + bc.battleTime);
			UICamera.Tap(bc.buttonBattle.gameObject);
			output.WriteLine("heroes direct " + bc.heros.Count);
			w.Game.Step(3);
			output.WriteLine("heroes " + bc.heros.Count + " captain " + (bc.captainHero != null));
			for (int i = 0; i < 40 && !bc.isGameOver; i++)
			{
				w.Game.Step(30);
				var h = bc.heros.FirstOrDefault();
				output.WriteLine("t " + Time.time + " hero " + (h == null ? "-" : h.transform.localPosition + " hp " + h.battleInfo.hp + " st " + h.monsterState + " mt " + (h.moveTarget != null) + " at " + (h.attackTarget != null ? h.attackTarget.name + " " + h.attackTarget.hp : "-")) + " time " + bc.labelTime.text);
			}
			output.WriteLine("over " + bc.isGameOver + " star " + bc.star);
			output.WriteLine(w.Show());
		}
	}
}
