/*
 * The tests come in two kinds. The first five start a full TestWorld and play the tutorial through
 * the UI and the server, checking LocalValue's mission lists, the prompt text and the server's
 * Tutorial states. The last three build LocalData, LocalValue and a MissionManager on bare
 * GameObjects with Setup, then call Trigger, OpenMission and JumpMission directly. missionValue
 * holds the open steps and completeMissionValue the finished ones. Dispose destroys Setup's
 * objects and clears the three singletons, so each test starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The mission rules of MissionManager, on LocalValue's mission lists and LocalData's tutorial rows.
public class MissionTests : IDisposable
{
	readonly List<GameObject> made = new List<GameObject>();

	MissionManager Setup(params Mission[] rows)
	{
		// The object is made inactive before LocalData is added, so Unity defers its Awake. mIns
		// and the mission rows are set by hand instead.
		GameObject data = new GameObject("localData");
		data.SetActive(false);
		LocalData.mIns = data.AddComponent<LocalData>();
		LocalData.mIns.mission = new List<Mission>(rows);
		GameObject value = new GameObject("dontDestroy");
		value.AddComponent<LocalValue>();
		GameObject manager = new GameObject("MissionManager");
		made.AddRange(new[] { data, value, manager });
		return manager.AddComponent<MissionManager>();
	}

	public void Dispose()
	{
		// DestroyImmediate removes the objects at once rather than at the end of a frame.
		made.ForEach(UnityEngine.Object.DestroyImmediate);
		LocalData.mIns = null;
		LocalValue.mIns = null;
		MissionManager.mIns = null;
	}

	static Mission Row(int id, ConditionType trigger, string triggerData)
	{
		Mission m = new Mission();
		m.TutorialId = id;
		m.TutorialTrigger1 = (int)trigger;
		m.TriggerData1 = triggerData;
		// Every row is made mandatory and given one trigger. A caller can set a second trigger on
		// the returned row.
		m.TutorialMust = 1;
		return m;
	}

	static int[] Ids(List<MissionValue> list)
	{
		return list.ConvertAll(p => p.ID).ToArray();
	}

	// A new account's first login of the day: the first step's prompt, and no mailbox over it.
	[Fact]
	public void NewPlayerStartsAtTheFirstStepAndMovesOnWhenItIsDone()
	{
		using (TestWorld w = TestWorld.Start(p => p.LastLoginDay = null, true))
		{
			Mission first = LocalData.mIns.mission[0], second = LocalData.mIns.mission[1];
			Assert.Equal(new[] { first.TutorialId }, Ids(LocalValue.mIns.missionValue));
			Assert.Equal(GuideState.Guide, LocalValue.mIns.guideState);
			Assert.Equal(MLocalization.instance.Get(first.TutorialDes), GuidePromptController.mIns.labelDescript.text);
			w.Run(2);
			Assert.DoesNotContain("Notice/uiGridObj/NoticeItem", w.Show());

			// Firing the first row's own trigger completes it. The prompt must switch to the
			// second row's text within five seconds, leaving only that row open.
			MissionManager.mIns.Trigger((ConditionType)first.TutorialTrigger1, first.TriggerData1);
			Assert.Equal(new[] { first.TutorialId }, Ids(LocalValue.mIns.completeMissionValue));
			Assert.True(w.RunUntil(() => GuidePromptController.mIns.labelDescript.text == MLocalization.instance.Get(second.TutorialDes), 5), w.Show());
			Assert.Equal(new[] { second.TutorialId }, Ids(LocalValue.mIns.missionValue));
		}
	}

	// The heart's upgrade sped up at 1304 opens the last forced step (1306: tap anywhere); in the same session its tap ends
	// the guide and the prompt's text leaves the screen.
	[Fact]
	public void TheLastForcedStepEndsTheGuideAndItsPromptGoes()
	{
		// The server's record sets 1304 to 2, removes 1306, and gives the 2001 building a running
		// upgrade, so the speed-up opens 1306 in this session.
		using (TestWorld w = TestWorld.Start(p => { p.Tutorial[1304] = 2; p.Tutorial.Remove(1306); p.Buildings.Values.First(b => b.TypeID == 2001).UpgradeEnd = 3600; }))
		{
			BuildComponent heart = BuildComponent.BuildComponentList.Find(c => c.mBuildingInfo != null && c.mBuildingInfo.BuildingID == 2001);
			UICamera.Tap(heart.BackGround.gameObject);
			HomeBaseTests.TapMenu(w, "button_cdreduce");
			w.Confirm();
			string text = MLocalization.instance.Get(LocalData.mIns.mission.Find(m => m.TutorialId == 1306).TutorialDes);
			// Both the open list reading exactly 1306 and that step's text being on screen are
			// awaited before the tap.
			Assert.True(w.RunUntil(() => Ids(LocalValue.mIns.missionValue).SequenceEqual(new[] { 1306 }) && w.Show().Contains(text), 10), w.Show());
			w.Run(1);
			UICamera.Tap(heart.BackGround.gameObject);
			Assert.True(w.RunUntil(() => LocalValue.mIns.guideState == GuideState.Free && !w.Show().Contains(text), 5), w.Show());
		}
	}

	// The prompt shown again before its Hide has played out stays up. A guide whose collider is given before Start (as the
	// Inspector does): its step done, the collider is back on its own layer.
	[Fact]
	public void APromptShownAgainStays_AGuideGivenItsColliderRestoresItsLayer()
	{
		using (TestWorld w = TestWorld.Start(null, true))
		{
			Mission first = LocalData.mIns.mission[0];
			// Hide and Show are called in the same frame, and two seconds later the body must
			// still be active.
			GuidePromptController.mIns.Hide();
			GuidePromptController.mIns.Show(LocalValue.mIns.missionValue[0]);
			w.Run(2);
			Assert.True(GuidePromptController.mIns.body.activeSelf);

			GameObject target = new GameObject("guideTarget"), button = new GameObject("guideButton");
			// Layer 5 is the button's own layer and must come back after the step. The collider is
			// assigned before the guide's Start runs.
			button.layer = 5;
			Guide guide = target.AddComponent<Guide>();
			guide.mCollider = button.AddComponent<BoxCollider>();
			guide.conditionType = (ConditionType)first.TutorialTrigger1;
			guide.param = first.TriggerData1;
			guide.isDestroy = guide.isMoveCamera = false;
			guide.delayShowTime = 1;
			w.Run(2);
			// While the guide is live, its collider sits on MissionManager's tutorialLayer. Once
			// the trigger has fired, a second later it must be back on 5.
			Assert.Equal(MissionManager.mIns.tutorialLayer, button.layer);
			MissionManager.mIns.Trigger((ConditionType)first.TutorialTrigger1, first.TriggerData1);
			w.Run(1);
			Assert.Equal(5, button.layer);
		}
	}

	[Fact]
	public void ProgressIsKeptByTheServerAndALoginContinuesAtTheStepReached()
	{
		using (TestWorld w = TestWorld.Start(null, true))
		{
			Mission first = LocalData.mIns.mission[0], second = LocalData.mIns.mission[1];
			MissionManager.mIns.Trigger((ConditionType)first.TutorialTrigger1, first.TriggerData1);
			// Two entries in the server's record show the completion reached it: the first row
			// Complete and the second Running. A fresh LogIn must then reopen the second row.
			Assert.True(w.RunUntil(() => w.Player.Tutorial.Count == 2), w.Show());
			Assert.Equal((int)MissionState.Complete, w.Player.Tutorial[first.TutorialId]);
			Assert.Equal((int)MissionState.Running, w.Player.Tutorial[second.TutorialId]);

			w.LogIn();
			Assert.Equal(new[] { second.TutorialId }, Ids(LocalValue.mIns.missionValue));
			Assert.Equal(GuideState.Guide, LocalValue.mIns.guideState);
			Assert.True(w.RunUntil(() => GuidePromptController.mIns.labelDescript.text == MLocalization.instance.Get(second.TutorialDes), 5), w.Show());
		}
	}

	// The guided raid (1023) reached as a player does, by the regroup of 1021 after tapping the Gold Mine (its round menu
	// lifts it onto the HUD and back): the goblins take the mine, their captain walks back out (FighterPath.WalkComplete,
	// GuideAttackEnd) and the tutorial moves on to 1027.
	[Fact]
	public void TheGuidedRaidEndsAndTheTutorialMovesOn()
	{
		using (TestWorld w = TestWorld.Start(p =>
		{
			// These ids are marked complete and 1021 running, so the session opens at the regroup
			// step. The command list then plays the taps from the mine to the regroup
			// confirmation.
			foreach (int id in new[] { 1001, 1002, 1005, 1007, 1008, 1009, 1011, 1012, 1014, 1016, 1020 }) p.Tutorial[id] = (int)MissionState.Complete;
			p.Tutorial[1021] = (int)MissionState.Running;
		}, true))
		{
			w.Do("tap Gold Mine/BackGround", "wait 1", "tap Monster Pool/BackGround", "wait 1", "call MonsterPubManager.Hide", "tap Battle/buttonBattleBefore",
				"wait 1", "tap Battle/Before/buttonOffline", "wait 1", "tap Battle/Before/buttonRegroup", "wait 1", "tap Team/Regroup/buttonSure", "wait 2");
			Assert.Equal(new[] { 1023 }, Ids(LocalValue.mIns.missionValue));
			// The raid plays out in game time, so up to 90 seconds are allowed for 1027 to open.
			// After that the guide must be free and the server must hold 1023 as Complete.
			Assert.True(w.RunUntil(() => LocalValue.mIns.missionValue.Exists(m => m.ID == 1027), 90), w.Show());
			Assert.Equal(GuideState.Free, LocalValue.mIns.guideState);
			Assert.Equal((int)MissionState.Complete, w.Player.Tutorial[1023]);
		}
	}

	[Fact]
	public void MeetingTheTriggerCompletesTheMissionAndOpensTheNextRow()
	{
		MissionManager mm = Setup(Row(1001, ConditionType.HitButton, "1002"), Row(1002, ConditionType.GuideClick, "1027"));
		// The two lists collect ids from the add and complete events, in the order they fire.
		List<int> added = new List<int>(), done = new List<int>();
		mm.OnMissionAdd += mv => added.Add(mv.ID);
		mm.OnMissionComplete += mv => done.Add(mv.ID);
		mm.OpenMission(LocalData.mIns.mission[0], false);
		Assert.Equal(GuideState.Guide, LocalValue.mIns.guideState);
		PlayerLoop.Step();   // announced in the next frame

		// First the right type with the wrong data, then the right data with the wrong type:
		// neither call may complete 1001.
		mm.Trigger(ConditionType.HitButton, "1001");
		mm.Trigger(ConditionType.ClickAny, "1002");
		Assert.Empty(done);

		// The matching trigger completes 1001 and opens 1002. The events are checked after one
		// more step.
		mm.Trigger(ConditionType.HitButton, "1002");
		PlayerLoop.Step();
		Assert.Equal(new[] { 1001 }, done.ToArray());
		Assert.Equal(new[] { 1001, 1002 }, added.ToArray());
		Assert.Equal(new[] { 1002 }, Ids(LocalValue.mIns.missionValue));
		Assert.Equal(new[] { 1001 }, Ids(LocalValue.mIns.completeMissionValue));
		// CheckIsCurrentMissionTrigger compares both the type and the data of the open step.
		Assert.True(mm.CheckIsCurrentMissionTrigger(ConditionType.GuideClick, "1027", LocalValue.mIns.missionValue[0]));
		Assert.False(mm.CheckIsCurrentMissionTrigger(ConditionType.GuideClick, "1009", LocalValue.mIns.missionValue[0]));

		// 1002 has no following row, so completing it leaves nothing open and sets the guide to
		// Free.
		mm.Trigger(ConditionType.GuideClick, "1027");
		Assert.Empty(LocalValue.mIns.missionValue);
		Assert.Equal(GuideState.Free, LocalValue.mIns.guideState);
	}

	[Fact]
	public void BothTriggersAreNeededAndLevelsPassAtOrAbove()
	{
		Mission row = Row(1103, ConditionType.MonsterMaxLevel, "5");
		row.TutorialTrigger2 = (int)ConditionType.HitButton;
		row.TriggerData2 = "1005";
		MissionManager mm = Setup(row);
		mm.OpenMission(row, false);
		// Level 4 is below 5, so only the button trigger counts and the row stays open. Level 6
		// then meets the first trigger, both are met, and the row closes.
		mm.Trigger(ConditionType.MonsterMaxLevel, "4");
		mm.Trigger(ConditionType.HitButton, "1005");
		Assert.Single(LocalValue.mIns.missionValue);
		mm.Trigger(ConditionType.MonsterMaxLevel, "6");
		Assert.Empty(LocalValue.mIns.missionValue);
	}

	[Fact]
	public void JumpedMissionStaysForTheCallerAndOpensNothing()
	{
		// Map.cs:447-450 and BuildComponent.cs:2374-2377: open a later step, jump the current one, remove it.
		MissionManager mm = Setup(
			Row(1304, ConditionType.ClickSpeedUp, "1"),
			Row(1305, ConditionType.ClickAny, "1"),
			Row(1306, ConditionType.ClickAny, "1"));
		mm.OpenMission(LocalData.mIns.mission[0], false);

		// 1306 is opened while 1304 is still open. JumpMission then moves 1304 into
		// completeMissionValue but leaves it in missionValue and opens nothing, so 1305 never
		// appears.
		mm.OpenMission(LocalData.mIns.mission[2], false);
		mm.JumpMission(LocalValue.mIns.missionValue[0].ID);
		Assert.Equal(new[] { 1304, 1306 }, Ids(LocalValue.mIns.missionValue));
		LocalValue.mIns.missionValue.Remove(LocalValue.mIns.missionValue[0]);

		Assert.Equal(new[] { 1306 }, Ids(LocalValue.mIns.missionValue));
		Assert.Equal(new[] { 1304 }, Ids(LocalValue.mIns.completeMissionValue));
		// With 1306 still open, the guide stays in the Guide state.
		Assert.Equal(GuideState.Guide, LocalValue.mIns.guideState);
	}
}
