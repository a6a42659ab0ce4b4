/*
 * Runs the pre-battle panel as a singleton. It hooks up the button clicks and moves between the
 * select-type, battle-before, hire and regroup states, raising onStateChange on every state
 * assignment. Opening the panel from BattleController's button takes a snapshot of each own role's
 * team and position. ChangeTeamInfo later takes a second snapshot, compares the two and posts only
 * the changed heroes. AttackOnline sends a team's heroes, grouped by CacheTeam, to the server and
 * starts its return timer. AttackOffline gathers roles by Team into LocalValue.attackTeam and
 * starts a local battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class BattleBeforeController : MonoBehaviour {
	public static BattleBeforeController mIns;
	public GameObject body;
	public UITweener tweenerBack, tweenerTitle;
	public TweenPosition tweenerType;
	public UIButton buttonOffline,buttonOnline,buttonBack,buttonRegroup,buttonHire,buttonClose;

	private BattleBeforeState _battleBeforeState;
	/// <summary>
	/// The setter raises onStateChange even when the value is unchanged, so listeners see every
	/// assignment, including repeats.
	/// </summary>
	public BattleBeforeState battleBeforeState{
		get { return _battleBeforeState; }
		set {
			_battleBeforeState = value;
			if(onStateChange != null){
				onStateChange(_battleBeforeState);
			}
		}
	}
	public BattleType battleType;
	public delegate void BattleBeforeHandler(BattleBeforeState bs);

	public event BattleBeforeHandler onStateChange;

	public GameObject heroPanShow;

	public TeamShow [] teamShow = new TeamShow[3];

	////////
	#region ChangeTeam

	List<TeamInfo> initialTeamInfo = new List<TeamInfo>();
	List<TeamInfo> finalTeamInfo = new List<TeamInfo>();

	#endregion



	////////

	void Awake(){
		// The static instance is set in Awake so that other components can reach it from their
		// Start.
		mIns = this;

	}

	// Use this for initialization
	void Start () {
		// The panel subscribes to BattleController's button only when that controller and its
		// button exist; otherwise the panel opens only through direct Show calls.
		if (BattleController.mIns != null && BattleController.mIns.buttonBattleBefore!=null) {
			EventDelegate.Add (BattleController.mIns.buttonBattleBefore.onClick, BattleBeforeClick);
		}
		EventDelegate.Add (buttonOnline.onClick, ButtonOnlineClick);
		EventDelegate.Add (buttonOffline.onClick, ButtonOfflineClick);
		EventDelegate.Add (buttonBack.onClick, ButtonBackClick);
		EventDelegate.Add (buttonHire.onClick, ButtonHireClick);
		EventDelegate.Add (buttonRegroup.onClick, ButtonRegroupClick);
		EventDelegate.Add (buttonClose.onClick, ButtonCloseClick);
	}

	void ButtonCloseClick ()
	{
		// Each role's CacheTeam is overwritten with its current Team, so later GetTeamList calls,
		// which read CacheTeam, see the edits made in the panel.
		foreach (RoleValue rv in LocalValue.mIns.roleValue) {
			if(rv.Team != rv.CacheTeam){
				rv.CacheTeam = rv.Team;
			}
		}
		//回滚
		if (battleBeforeState == BattleBeforeState.SelectType) {
			Hide ();
		} else {
			tweenerBack.PlayReverse ();
			tweenerTitle.PlayReverse ();
			tweenerType.ResetToBeginning ();
			TeamController.mIns.Hide ();
			EventDelegate.Add (TeamController.mIns.tweenerBody.onFinished, OnFinish, true);
		}

	}

	void OnFinish ()
	{
		this.body.SetActive (false);
	}

	void ButtonHireClick ()
	{
		// The state is set before the grids open so that GetCurrentStorage returns the hire grid.
		battleBeforeState = BattleBeforeState.Hire;
		TeamController.mIns.TeamControllerUp ();
		HireController.mIns.Show ();
	}

	public void ButtonRegroupClick(){
		mIns.battleBeforeState = BattleBeforeState.ReGroup;
		TeamController.mIns.TeamControllerUp ();
		UnGroupHeroController.mIns.Show ();
	}

	void ButtonBackClick ()
	{
		battleBeforeState = BattleBeforeState.SelectType;
		// A y of 0 slides the type selector back into place; the online and offline buttons move
		// it to a local y of 1200.
		TypeSelectUp (0);
		TeamController.mIns.Hide ();
	}

	void ButtonOnlineClick ()
	{
		TypeSelectUp (1200);
		battleBeforeState = BattleBeforeState.BattleBefore;
		battleType = BattleType.Online;
		TeamController.mIns.Show ();
	}

	void ButtonOfflineClick ()
	{
		TypeSelectUp (1200);
		battleBeforeState = BattleBeforeState.BattleBefore;
		battleType = BattleType.Offline;
		TeamController.mIns.Show ();
	}

	void BattleBeforeClick ()
	{
		Show ();
		// The baseline snapshot is taken after Show has cleared unrelated friends; ChangeTeamInfo
		// compares against it.
		InitialTeamInfo ();
	}

	public void Show(){
		body.SetActive (true);
		mIns.ClearFriendList ();
		battleBeforeState = BattleBeforeState.SelectType;
		tweenerBack.PlayForward ();
		tweenerTitle.PlayForward ();
		tweenerType.PlayForward ();
	}

	public void Hide(){
		tweenerBack.PlayReverse ();
		tweenerTitle.PlayReverse ();
		tweenerType.PlayReverse ();
		EventDelegate.Add (tweenerBack.onFinished, OnFinish, true);
	}

	public void TypeSelectUp(int _posY){
		iTween.MoveTo (tweenerType.gameObject, iTween.Hash ("y", _posY, "time", 0.5f, "easetype", iTween.EaseType.linear, "islocal", true));
	}

	public UIGrid GetCurrentStorage(){
		// Every state other than Hire falls through to the ungrouped-hero grid.
		if (battleBeforeState == BattleBeforeState.Hire)
			return HireController.mIns.uigrid;
		return UnGroupHeroController.mIns.uigrid;
	}

	public void AttackOnline(TeamShow ts){
		MTAController.mIns.AttackType (0);
		string params_ = string.Empty;
		// Members are chosen by CacheTeam here, whereas AttackOffline matches on Team.
		List<RoleValue> rvList = GetTeamList (ts.teamID);
		if (rvList.Count > 0) {
			Dictionary<string,object> dic = new Dictionary<string,object> ();
			List<HeroIDAndPos> hipList = new List<HeroIDAndPos>();
			// Each hero is sent as its ID, Position and OwnerID, serialized as {"Heros":[...]} and
			// sent with message code 192.
			for(int indexAt=0;indexAt<rvList.Count;indexAt++){
				HeroIDAndPos hip = new HeroIDAndPos();
				hip.ID = rvList[indexAt].ID;
				hip.Pos = rvList[indexAt].Position;
				hip.OwnerID = rvList[indexAt].OwnerID;
				hipList.Add(hip);
			}
			dic.Add("Heros",hipList);
			params_ = JsonWriter.Serialize(dic);
			MessageManger.mIns.SendMessage (params_, 192);
			HeroGoController.mIns.Show(rvList);
		} else {
			Debug.LogError("该Team无角色"+ts.teamID);
			return;
		}

		// The return time comes from the ReturnHour config entry; recordTime stores the real-time
		// start so that elapsed time can be measured against it.
		ts.teamValue.timeLeft = float.Parse(LocalData.mIns.configTransform["ReturnHour"].ToString());
		ts.teamValue.recordTime = Time.realtimeSinceStartup;
		ts.teamValue.isInBattle = true;
		ts.Show (ts.teamValue);
		OnlineRewardController.mIns.AddTeamValue(ts.teamValue);
		OutTeamShowController.mIns.Show (ts.teamValue);
		// Gold is reduced locally by WarMoney, with no balance check in this method.
		LocalValue.mIns.gold -= LocalData.mIns.config.WarMoney;
	}

	public void AttackOffline(TeamShow ts){
		MTAController.mIns.AttackType (1);
		// attackTeam is cleared so that roles from an earlier battle are not carried over. Own
		// roles are added first, then friends.
		LocalValue.mIns.attackTeam.Clear ();
		int team = ts.teamID;
		foreach (RoleValue rv in LocalValue.mIns.roleValue) {
			if(rv.Team == team){
				LocalValue.mIns.attackTeam.Add(rv);
			}
		}
		foreach (RoleValue rv in LocalValue.mIns.friendList) {
			if(rv.Team == team){
				LocalValue.mIns.attackTeam.Add(rv);
			}
		}
		BattleManager.mIns.BeginBattle ();
	}

    #region 通用

	/// <summary>
	/// Returns own roles first, then friends, whose CacheTeam equals team. The list is empty when
	/// none match.
	/// </summary>
	public List<RoleValue> GetTeamList(int team){
		List<RoleValue> rvList = new List<RoleValue> ();
		foreach (RoleValue rv in LocalValue.mIns.roleValue) {
			if (rv.CacheTeam == team) {
				rvList.Add (rv);
			}
		}
		foreach (RoleValue rv in LocalValue.mIns.friendList) {
			if (rv.CacheTeam == team) {
				rvList.Add (rv);
			}
		}
		return rvList;
	}

	#endregion


	#region ChangeTeam

	/// <summary>
	/// Stores one TeamInfo per own role; friends are not included in the snapshot.
	/// </summary>
	private void InitialTeamInfo(){
		initialTeamInfo.Clear ();
		foreach (RoleValue rv in LocalValue.mIns.roleValue) {
			TeamInfo teamInfo = new TeamInfo();
			teamInfo.GetFromRoleValue (rv);
			initialTeamInfo.Add(teamInfo);
		}
	}

	private void FinalTeamInfo(){
		finalTeamInfo.Clear ();
		foreach (RoleValue rv in LocalValue.mIns.roleValue) {
			TeamInfo teamInfo = new TeamInfo();
			teamInfo.GetFromRoleValue (rv);
			finalTeamInfo.Add(teamInfo);
		}
	}

	/// <summary>
	/// This removes matching entries from fina itself, so the caller's list shrinks. An entry with
	/// the same ID and Team is dropped when the team is 0, or when its Position is also unchanged.
	/// For example, hero 5 staying in team 2 at position 3 is dropped, but a move from position 3
	/// to 4 is kept. It returns an empty string when nothing changed, otherwise {"hero":[...]}.
	/// </summary>
	public string CompareTeamInfo(List<TeamInfo> ini,List<TeamInfo> fina){
		string s = string.Empty;

		//删除相同的值
		foreach (TeamInfo ti in ini) {
			TeamInfo temp = fina.Find(p=>p.ID == ti.ID);
			if(temp != null){
				if(temp.Team == ti.Team){
					if(temp.Team == 0 || (temp.Team != 0 && temp.Position == ti.Position))
					fina.Remove(temp);
				}
			}
		}

		if (fina.Count > 0) {
			Dictionary<string,object> dic = new Dictionary<string,object>();
			dic.Add("hero",fina);
			s = JsonWriter.Serialize (dic);
		}
		return s;
	}
	//实时上传的情况下：打完一次之后切换任务之前得到，切换任务之后得到，全局退出前得到
	public void ChangeTeamInfo(){
		// The current state is captured, and only the changed entries are posted to hero/exchange
		// with the player ID; the reply is ignored.
		FinalTeamInfo ();
		string s =  CompareTeamInfo (initialTeamInfo, finalTeamInfo);
		if (!string.IsNullOrEmpty (s)) {
			Hashtable hs = new Hashtable ();
			hs.Add ("userid", LocalValue.mIns.playerID);
			hs.Add ("heros", s);
			Debug.Log ("ChangeTeamInfo");
			WebServer.mIns.LoadDBCode ("hero", "exchange", hs, delegate (string val) {
			});
		}

	}

	//清理掉无关阵型队友
	public void ClearFriendList(){
		// Friends are first collected into a separate list, because removing them from friendList
		// while enumerating it would throw.
		List<RoleValue> thisRole = new List<RoleValue> ();
		RoleValue rv;
		foreach (RoleValue rvtp in LocalValue.mIns.friendList) {
			rv = rvtp;
			// A friend is kept only if its team exists in teamValue and is in battle; friends with
			// team 0 are always removed.
			if (rv.Team != 0) {
				TeamValue tv = LocalValue.mIns.teamValue.Find (p => p.ID == rv.Team);
				if (tv == null || !tv.isInBattle) {
					thisRole.Add (rv);
				}
			} else {
				thisRole.Add (rv);
			}
		}
		foreach (RoleValue rv_ in thisRole) {
			LocalValue.mIns.friendList.Remove (rv_);
		}
	}

	#endregion
}
