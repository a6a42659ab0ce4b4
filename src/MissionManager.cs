/*
 * Runs the tutorial and missions. The running missions are LocalValue.missionValue (filled from the
 * login data), the finished ones LocalValue.completeMissionValue, the rows LocalData.mission
 * (Json/tutorial, in step order). Trigger reports what the player did: a running mission whose
 * trigger (TutorialTrigger1/2 with TriggerData1/2) matches marks it done, and once both are done (a
 * trigger of 0 or with triggerComplete set in the row needs nothing) the mission completes:
 * OnMissionComplete, a MissionComplete trigger with its id, then the next row opens, appended to
 * missionValue and announced by OnMissionAdd. Levels compare as "at least" (see
 * MissionValue.ComPareType), everything else as equal strings. The purpose fields say what the step
 * is about: a forced mission (TutorialMust 1) keeps guideState at Guide and shows the prompt panel,
 * and a Battle purpose starts the scripted raid of the team in PurposeData1. Guide components added
 * here report clicks as GuideClick with their id. A player with no mission yet starts at the first
 * row, with a FirstLogin trigger. Each mission that opens or completes is reported to the server
 * (user/tutorial: id, status), which hands the states back in the login data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour {
	public static MissionManager mIns;

	public delegate void MissionHandler(MissionValue mv);
	public event MissionHandler OnMissionAdd;
	public event MissionHandler OnMissionComplete;

	/// <summary>
	/// The layer guided colliders and the building menu buttons are moved to.
	/// </summary>
	public int tutorialLayer = 10;

	/// <summary>
	/// A new player's first row, when forced, holds guideState at Guide before the scene's Starts run (the mailbox
	/// waits while the tutorial leads).
	/// </summary>
	void Awake() {
		mIns = this;
		if (IsNewPlayer() && LocalData.mIns.mission[0].TutorialMust == 1) {
			LocalValue.mIns.guideState = GuideState.Guide;
		}
	}

	bool IsNewPlayer() {
		return LocalValue.mIns.missionValue.Count == 0 && LocalValue.mIns.completeMissionValue.Count == 0 && LocalData.mIns.mission.Count > 0;
	}

	/// <summary>
	/// One frame late, so the scene's other objects have started (the raid needs the map's).
	/// </summary>
	IEnumerator Start() {
		yield return null;
		if (IsNewPlayer()) {
			OpenMission(LocalData.mIns.mission[0], false);
			Trigger(ConditionType.FirstLogin, "1");
		} else if (LocalValue.mIns.missionValue.Count > 0) {
			ShowPrompt(LocalValue.mIns.missionValue[0]);
		}
	}

	public void Trigger(ConditionType conditionType, string param) {
		List<MissionValue> running = new List<MissionValue>(LocalValue.mIns.missionValue);
		foreach (MissionValue mv in running) {
			if (!CheckIsCurrentMissionTrigger(conditionType, param, mv)) {
				continue;
			}
			Mission m = mv.mission;
			if (IsMatch(m.TutorialTrigger1, m.TriggerData1, conditionType, param, mv)) {
				mv.conditionComplete1 = true;
			}
			if (IsMatch(m.TutorialTrigger2, m.TriggerData2, conditionType, param, mv)) {
				mv.conditionComplete2 = true;
			}
			if (IsDone(m.TutorialTrigger1, m.triggerComplete1, mv.conditionComplete1) && IsDone(m.TutorialTrigger2, m.triggerComplete2, mv.conditionComplete2)) {
				CompleteMission(mv);
			}
		}
	}

	/// <summary>
	/// True when mv is running and one of its triggers not yet done is this condition.
	/// </summary>
	public bool CheckIsCurrentMissionTrigger(ConditionType conditionType, string param, MissionValue mv) {
		if (mv == null || mv.mission == null || mv.missionState == MissionState.Complete || !LocalValue.mIns.missionValue.Contains(mv)) {
			return false;
		}
		Mission m = mv.mission;
		return (!IsDone(m.TutorialTrigger1, m.triggerComplete1, mv.conditionComplete1) && IsMatch(m.TutorialTrigger1, m.TriggerData1, conditionType, param, mv))
			|| (!IsDone(m.TutorialTrigger2, m.triggerComplete2, mv.conditionComplete2) && IsMatch(m.TutorialTrigger2, m.TriggerData2, conditionType, param, mv));
	}

	/// <summary>
	/// Appends the mission to the running ones and announces it, after its TutorialDelay when isDelay.
	/// </summary>
	public void OpenMission(Mission mission, bool isDelay) {
		if (mission == null || IsKnown(mission.TutorialId)) {
			return;
		}
		MissionValue mv = new MissionValue();
		mv.ID = mission.TutorialId;
		mv.mission = mission;
		mv.missionState = MissionState.Running;
		LocalValue.mIns.missionValue.Add(mv);
		Report(mv);
		if (mission.TutorialMust == 1 && LocalValue.mIns.guideState != GuideState.Guide) {
			LocalValue.mIns.guideState = GuideState.Guide;
		}
		// Announced a frame later at the soonest: a step that jumps ahead opens the next one before it takes itself off
		// missionValue, and the prompt reads missionValue[0].
		StartCoroutine(YieldAdd(mv, isDelay ? mission.TutorialDelay : 0));
	}

	/// <summary>
	/// Skips a running mission: it counts as complete but opens nothing. The caller takes it out of
	/// missionValue.
	/// </summary>
	public void JumpMission(int id) {
		MissionValue mv = LocalValue.mIns.missionValue.Find(p => p.ID == id);
		if (mv == null || mv.missionState == MissionState.Complete) {
			return;
		}
		mv.missionState = MissionState.Complete;
		LocalValue.mIns.completeMissionValue.Add(mv);
		Report(mv);
		if (OnMissionComplete != null) {
			OnMissionComplete(mv);
		}
		RefreshGuideState();
	}

	/// <summary>
	/// Makes go a guide target reporting GuideClick with guideID.
	/// </summary>
	public void GuideSet(GameObject go, string guideID, System.Action<Guide> callBack) {
		Guide guide = AddGuide(go, guideID);
		if (callBack != null) {
			callBack(guide);
		}
	}

	/// <summary>
	/// Makes the grid's first item a guide target; items are UI, so the map camera stays.
	/// </summary>
	public void GuideSetFirst(Transform grid, string guideID, System.Action<Guide> callBack) {
		if (grid == null || grid.childCount == 0) {
			return;
		}
		Guide guide = AddGuide(grid.GetChild(0).gameObject, guideID);
		guide.cameraType = CameraType.Camera2D;
		guide.isMoveCamera = false;
		if (callBack != null) {
			callBack(guide);
		}
	}

	/// <summary>
	/// A building's guide reports GuideClick with its TutorialType (BuildComponent.Click passes its
	/// clicks on) and stays for later missions.
	/// </summary>
	public void AddGuideForBuildComponent(BuildComponent bc, BoxCollider collider, System.Action<Guide> callBack) {
		Guide guide = AddGuide(bc.gameObject, bc.mBuildingInfo.TutorialType.ToString());
		guide.isDestroy = false;
		guide.SetMCollier(collider);
		if (callBack != null) {
			callBack(guide);
		}
	}

	Guide AddGuide(GameObject go, string guideID) {
		Guide guide = go.GetComponent<Guide>();
		if (guide == null) {
			guide = go.AddComponent<Guide>();
		}
		guide.conditionType = ConditionType.GuideClick;
		guide.param = guideID;
		return guide;
	}

	void CompleteMission(MissionValue mv) {
		mv.missionState = MissionState.Complete;
		LocalValue.mIns.missionValue.Remove(mv);
		LocalValue.mIns.completeMissionValue.Add(mv);
		Report(mv);
		if (OnMissionComplete != null) {
			OnMissionComplete(mv);
		}
		Trigger(ConditionType.MissionComplete, mv.ID.ToString());
		int i = LocalData.mIns.mission.IndexOf(mv.mission);
		if (i >= 0 && i + 1 < LocalData.mIns.mission.Count) {
			OpenMission(LocalData.mIns.mission[i + 1], true);
		}
		RefreshGuideState();
	}

	IEnumerator YieldAdd(MissionValue mv, float delay) {
		yield return new WaitForSeconds(delay);
		if (mv.missionState != MissionState.Complete && LocalValue.mIns.missionValue.Contains(mv)) {
			MissionAdd(mv);
		}
	}

	void MissionAdd(MissionValue mv) {
		if (OnMissionAdd != null) {
			OnMissionAdd(mv);
		}
		ShowPrompt(mv);
	}

	/// <summary>
	/// For a forced mission in its game state: the prompt panel, and the scripted raid for a Battle
	/// purpose.
	/// </summary>
	void ShowPrompt(MissionValue mv) {
		if (mv.mission == null || mv.mission.TutorialMust != 1) {
			return;
		}
		if (GuidePromptController.mIns) {
			GuidePromptController.mIns.Show(mv);
		}
		int teamID;
		if (mv.mission.TutorialPurpose1 == (int)ConditionType.Battle && BattleManager.mIns && int.TryParse(mv.mission.PurposeData1, out teamID)) {
			string t = ((int)LocalValue.mIns.gameState) + "," + ((int)LocalValue.mIns.guideState);
			if (mv.mission.GameState == "-1" || mv.mission.GameState == t) {
				BattleManager.mIns.GuidAttack(teamID);
			}
		}
	}

	/// <summary>
	/// Guide while a forced mission runs; otherwise Free, and the prompt panel goes.
	/// </summary>
	void RefreshGuideState() {
		bool must = LocalValue.mIns.missionValue.Exists(p => p.missionState != MissionState.Complete && p.mission != null && p.mission.TutorialMust == 1);
		if (must) {
			if (LocalValue.mIns.guideState != GuideState.Guide) {
				LocalValue.mIns.guideState = GuideState.Guide;
			}
		} else if (LocalValue.mIns.guideState == GuideState.Guide) {
			LocalValue.mIns.guideState = GuideState.Free;
			if (GuidePromptController.mIns) {
				GuidePromptController.mIns.Hide();
			}
		}
	}

	/// <summary>
	/// Tells the server the mission's state, which the login data hands back ("tutorial": id, status).
	/// </summary>
	void Report(MissionValue mv) {
		if (WebServer.mIns == null) {
			return;
		}
		Hashtable t = new Hashtable();
		t.Add("userid", LocalValue.mIns.playerID);
		t.Add("id", mv.ID);
		t.Add("status", (int)mv.missionState);
		WebServer.mIns.LoadDBCode("user", "tutorial", t, null);
	}

	bool IsKnown(int id) {
		return LocalValue.mIns.missionValue.Exists(p => p.ID == id) || LocalValue.mIns.completeMissionValue.Exists(p => p.ID == id);
	}

	bool IsDone(int type, bool inRow, bool met) {
		return type == 0 || inRow || met;
	}

	/// <summary>
	/// type is a ConditionType number (0 = none); levels pass at or above data.
	/// </summary>
	bool IsMatch(int type, string data, ConditionType conditionType, string param, MissionValue mv) {
		if (type == 0 || type != (int)conditionType) {
			return false;
		}
		if (mv.ComPareType(conditionType) == 1) {
			int need, have;
			if (int.TryParse(data, out need) && int.TryParse(param, out have)) {
				return have >= need;
			}
		}
		return data == param;
	}
}
