/*
 * Runs one battle round from the controller's side. BeginClick spawns a HeroController for each
 * attack-team entry, starts a one-second countdown through TimePass and raises onGameBegin.
 * Resource buildings registered with AddMineToList feed OnHPChange, which recomputes goldRob,
 * mineRob and springRob from lost HP and raises onResourceChange. The round ends in GameOver,
 * reached when the timer runs out, from HeroDeath when no hero is left, or from outside callers;
 * it scores buildings with BattleResourceString, reports to the server unless replaying, and
 * passes battleResult to BattleResultController.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;
using Pathfinding.Serialization.JsonFx;

public class BattleController : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so other components can reach the controller through it only after this
	/// object's Awake has run.
	/// </summary>
	public static BattleController mIns;

	//加载用的物体
	public GameObject body;
	//返回主界面
	public UIButton buttonBack;
	//开始战斗
	public UIButton buttonBattle;
	//侦查敌情
	public UIButton buttonResearch;

	//自己的阵营
	public List<HeroController> heros = new List<HeroController>();
	//主人公
	public HeroController captainHero;
	//被攻击目标
	public BuildComponent targetBuild;
	//被攻击场景元素
	public BattleInfo targetBattleInfo;
	//星星
	public int star = 0;
	//返回上一场战斗
	public UIButton buttonBattleBefore;

	public delegate void GameHandler();
	public event GameHandler onGameOver;
	public event GameHandler onGameBegin;

	public delegate void PathHandler(BattleInfo _target);
	public event PathHandler onPathChange;

	public delegate void ResourceHandler(int gold,int mine,int spring);
	public event ResourceHandler onResourceChange;

	//所有矿点
	public List<BattleInfo> mineBattleInfo = new List<BattleInfo>();
	//可抢夺的资源总量
	public int maxGoldRob;
	private int _goldRob;
	//可抢金币
	public int goldRob{
		get{return _goldRob;}
		set{_goldRob = value;
			
		}
	}
	public int maxMineRob;
	private int _mineRob;
	//可抢水晶
	public int mineRob{
		get{return _mineRob;}
		set{_mineRob = value;
			
		}
	}
	public int maxSpringRob;
	private int _springRob;
	//可抢圣水
	public int springRob{
		get{return _springRob;}
		set{
			_springRob = value;
		}
	}

	private BattleManager battleManager;

	/// <summary>
	/// Static name of the other side, read by BattleSource; outside offline attacks and monster
	/// attacks it is used as the attacker's name.
	/// </summary>
	public static string defencerName;

	public UILabel labelTime;
	/// <summary>
	/// Remaining fight time. It is reset from config WarTime in Start and in each non-guide
	/// BeginClick, and TimePass lowers it one second per call, so it can end one second below zero.
	/// </summary>
	public TimeSpan battleTime = new TimeSpan(0, 0, 0);
	/// <summary>
	/// Makes GameOver run its scoring and reporting once per round; BeginClick resets it only
	/// outside guide mode.
	/// </summary>
	public bool isGameOver = false;
	public int deadHeroCount = 0;

	private BattleResult battleResult = new BattleResult();

	//魂
	public List<GameObject> souls = new List<GameObject>();

	//墓碑
	public List<GameObject> tombstones = new List<GameObject>();

	/// <summary>
	/// Falls back to "Null" when PlayerPrefs holds no user name.
	/// </summary>
	private string playerName{
		get{
			return PlayerPrefs.GetString("userName","Null");
		}
	}

	void Awake(){
		mIns = this;
	}

	// Use this for initialization
	void Start () {

		EventDelegate.Add(buttonBattle.onClick,BeginClick);
		EventDelegate.Add(buttonBack.onClick,BackClick);
		EventDelegate.Add(buttonResearch.onClick,ResearchClick);

		battleTime = TimeSpan.FromSeconds(LocalData.mIns.config.WarTime);

	}

	public void Show(){
		body.SetActive(true);
	}

	public void Hide(){
		body.SetActive(false);
	}

	public IEnumerator BeginBeAttacked(){
		yield return new WaitForSeconds(1.0f);
		BeginClick();
	}

	/// <summary>
	/// Starts a round. Order matters: the setup UI is hidden, the hero list is rebuilt from
	/// LocalValue.mIns.attackTeam, the timer and counters are reset, and onGameBegin is raised last
	/// so listeners see the new heroes.
	/// </summary>
	public void BeginClick(){

		Hide();

		// Only empties the list; ClearHeros is what destroys the hero objects.
		heros.Clear();


		string attackTeamString = string.Empty;
		//上军
		for(int i=0;i<LocalValue.mIns.attackTeam.Count;i++){
			// Entries whose TypeID has no Role are logged and skipped, so each hero keeps its team
			// index i as its slot even when earlier entries were skipped.
			Role foundRole = LocalData.mIns.role.Find(p=>p.RoleID == LocalValue.mIns.attackTeam[i].TypeID);
			Role newRole = foundRole == null ? null : foundRole.getCopy();

			if(newRole!=null){
				GameObject newGO = Instantiate(Resources.Load("Monster/Monster")) as GameObject;
				HeroController hc = newGO.GetComponent<HeroController>();
				hc.Initial( LocalValue.mIns.attackTeam[i],newRole , i,"Monster");
				heros.Add(hc);

				// Builds a comma list with a trailing comma, e.g. IDs 7 and 9 give "7,9,".
				attackTeamString += LocalValue.mIns.attackTeam[i].ID+",";
			}else{
				Debug.LogError(LocalValue.mIns.attackTeam[i].TypeID);
			}

		}

		// Guide battles skip the server report, the timer and the reset of deadHeroCount,
		// isGameOver and star.
		if(LocalValue.mIns.guideState != GuideState.Guide){
			if(!LocalValue.mIns.isReplay){
				Hashtable hs = new Hashtable();
				hs.Add("userid",LocalValue.mIns.playerID);
				hs.Add("heroid",attackTeamString);
				WebServer.mIns.LoadDBCode("fight","fight",hs,val=>{
					print(val);
				});


			}


			labelTime.gameObject.SetActive(true);

			deadHeroCount = 0;
			battleTime = TimeSpan.FromSeconds(LocalData.mIns.config.WarTime);
			// TimeSpan prints as hh:mm:ss, so five characters from index 3 are mm:ss; 180 seconds
			// gives "00:03:00" and shows "03:00".
			labelTime.text = battleTime.ToString().Substring(3,5);
			// TimePass first runs after one second and then every second until GameOver cancels
			// it.
			InvokeRepeating("TimePass",1.0f,1.0f);

			isGameOver = false;
			star = 0;

		}


		StartCoroutine(YieldBehavior());


		if(onGameBegin!=null){
			onGameBegin();
		}

	}

	IEnumerator YieldBehavior(){
		yield return 10;
	}


	//战斗结算
	public void BattleSource(){
		//计算最大资源掠夺
		MaxResourceRob();
		battleResult.CanGetGold = maxGoldRob;
		battleResult.CanGetMine = maxMineRob;
		battleResult.CanGetSpring = maxSpringRob;
		battleResult.GetGold = 0;
		battleResult.GetMine = 0;
		battleResult.GetSpring = 0;

		// Offline attacks put the player on the attacking side; monster raids and every other
		// state put the player on the defending side.
		if(LocalValue.mIns.gameState == GameState.AttackOffline){
			battleResult.AttackerName = playerName;
			battleResult.DefencerName = defencerName;
			battleResult.AttackerCompetitive = LocalValue.mIns.competitive;
			battleResult.DefencerCompetitive = BattleManager.competitive;
		}else if(LocalValue.mIns.gameState == GameState.BeAttackedByMonster){
			battleResult.DefencerName = playerName;
			battleResult.AttackerName = LocalValue.mIns.monsterTeam.TeamName;
			battleResult.AttackerCompetitive = BattleManager.competitive;
			battleResult.DefencerCompetitive = LocalValue.mIns.competitive;
		}else{
			battleResult.AttackerName = defencerName;
			battleResult.DefencerName = playerName;
			battleResult.AttackerCompetitive = BattleManager.competitive;
			battleResult.DefencerCompetitive = LocalValue.mIns.competitive;
		}

		battleResult.Star = 0;

		BattleSourceController.mIns.Show(battleResult);
		TopInfoController.mIns.Hide();
	}

	/// <summary>
	/// Each call removes one second. At exactly zero the label still shows "00:00"; GameOver(false)
	/// fires on the next call, when the value is minus one second.
	/// </summary>
	void TimePass(){
		//倒计时
		battleTime = battleTime.Subtract(new TimeSpan(0, 0, 1)); 

		if(battleTime.TotalSeconds >= 0){
			labelTime.text = battleTime.ToString().Substring(3,5);
		}else{
			GameOver(false);
		}
	}

	void BackClick(){
		BattleResultController.mIns.BackHome();

	}

	void ResearchClick(){
		SetResearchButton(false);
		BattleManager.mIns.GetOtherPlayerMap();
	}

	public void SetResearchButton(bool _is){
		buttonResearch.isEnabled = _is;
	}
	
	
	//设置A*的寻路
	public void SetPath(BattleInfo _target){

		if(onPathChange!=null){
			onPathChange(_target);
		}

	}
	
	
	//死了一个英雄
	public void HeroDeath(HeroController hc){
		deadHeroCount++;
		//从队列中移除
		heros.Remove(hc);
		
		if(heros.Count>0){
			//通知之后的其他兵力，向前移动
			for(int i=0;i<heros.Count;i++){
				// Renumbers survivors so slots stay contiguous from 0; heroes in slots 0, 1, 2
				// with slot 1 dead become 0 and 1.
				heros[i].SetPosition(i);
			}
		}else{
			
			if(LocalValue.mIns.guideState == GuideState.Guide){
				//战斗结束
				BattleManager.mIns.GuideAttackEnd(LocalValue.mIns.monsterTeam.TeamID.ToString());
			}else{
				// Losing every hero counts as a loss; in guide mode BattleManager ends the fight
				// instead.
				GameOver(false);
			}
			
		}
		
	}
	
	public void AddMineToList(BattleInfo bi){
		mineBattleInfo.Add(bi);
		// Every registered building reports HP changes to OnHPChange; adding the same BattleInfo
		// twice would count it twice in every total.
		bi.onHPChange += OnHPChange;
	}
	//计算最大资源掠夺
	void MaxResourceRob(){
		// Sums the full rob values of every registered building with a BuildingInfo, whatever its
		// HP.
		maxGoldRob = 0;
		maxMineRob = 0;
		maxSpringRob = 0;
		foreach(BattleInfo bi in mineBattleInfo){
			if(bi != null && bi.buildComponent != null && bi.buildComponent.mBuildingInfo!=null){
				maxGoldRob+= bi.buildComponent.mBuildingInfo.GoldRob;
				maxMineRob+= bi.buildComponent.mBuildingInfo.MineRob;
				maxSpringRob+= bi.buildComponent.mBuildingInfo.SpringRob;
			}
		}
	}

	//实时HP改变计算可掠夺资源
	void OnHPChange(int _hp,int _maxHP,BuildingInfo _bi){
		// The arguments are ignored; every building is rescanned. Each share is lost-HP fraction
		// times rob value, truncated per building: maxHP 1000, _hp 250, GoldRob 400 gives
		// 750/1000*400 = 300.
		int _gold = 0;
		int _mine = 0;
		int _spring = 0;
		foreach(BattleInfo bi in mineBattleInfo){
			if(bi != null && bi.buildComponent != null && bi.buildComponent.mBuildingInfo!=null){
				_gold+= (int)((bi.maxHP-bi._hp)*1.0f/bi.maxHP*bi.buildComponent.mBuildingInfo.GoldRob);
				_mine+= (int)((bi.maxHP-bi._hp)*1.0f/bi.maxHP*bi.buildComponent.mBuildingInfo.MineRob);
				_spring+= (int)((bi.maxHP-bi._hp)*1.0f/bi.maxHP*bi.buildComponent.mBuildingInfo.SpringRob);
			}
		}
		goldRob = _gold;
		mineRob = _mine;
		springRob = _spring;


		if(onResourceChange !=null){
			onResourceChange(goldRob,mineRob,springRob);
		}
	}


	//获取战斗资源掠夺
	public string BattleResourceString(out int point){

		// Builds the loot JSON for the server and, as a side effect, sets star; point gets the
		// summed BuildingPiont of destroyed buildings.
		int destroyBuildingCount = 0;
		point = 0;

		List<RobResource> rrs = new List<RobResource>();

		//遍历所有资源矿
		foreach(BattleInfo bi in mineBattleInfo){
			//判断矿是否有提供资源
			if(bi!=null && bi.buildComponent != null && bi.buildComponent.mBuildingInfo!=null && bi.hp < bi.maxHP){

				// Undamaged buildings and buildings whose three rob values are all zero are left
				// out of the loot list.
				if(bi.buildComponent.mBuildingInfo.GoldRob !=0 || bi.buildComponent.mBuildingInfo.MineRob!=0 || bi.buildComponent.mBuildingInfo.SpringRob!=0){
					RobResource rr = new RobResource();
					rr.ownID = bi.buildComponent.mBuildingInfo.buildID;
					rr.goldRob = (int)((bi.maxHP - bi.hp)*1.0f/bi.maxHP* bi.buildComponent.mBuildingInfo.GoldRob);
					rr.mineRob = (int)((bi.maxHP - bi.hp)*1.0f/bi.maxHP* bi.buildComponent.mBuildingInfo.MineRob);
					rr.springRob = (int)((bi.maxHP - bi.hp)*1.0f/bi.maxHP* bi.buildComponent.mBuildingInfo.SpringRob);
					rrs.Add(rr);
				}
				

			}

			// Only buildings at 0 HP count as destroyed and add their BuildingPiont.
			if(bi!=null && bi.buildComponent != null && bi.buildComponent.mBuildingInfo!=null && bi.hp <= 0){
				destroyBuildingCount ++;
				point+=bi.buildComponent.mBuildingInfo.BuildingPiont;
			}
		}

		// With 10 buildings and 3 destroyed the ratio is 0.3, giving 2 stars. With no buildings,
		// 0/0 is NaN, which fails every comparison, so star is 0.
		float destroyBuildingPercent = 1.0f * destroyBuildingCount / mineBattleInfo.Count;
		if(destroyBuildingPercent>=0.8f){
			star = 3;
		}else if(destroyBuildingPercent>=0.3f){
			star = 2;
		}else if(destroyBuildingPercent>0){
			star = 1;
		}else{
			star = 0;
		}

		// With no loot the empty string makes GameOver leave out the "data" field.
		if(rrs.Count == 0)
			return string.Empty;

		Dictionary<string , object> mapData = new Dictionary<string , object> ();
		mapData.Add("resourceRob",rrs);
		// The result has the shape {"resourceRob":[...]}, one entry per looted building.
		return JsonWriter.Serialize(mapData);
	}

	/// <summary>
	/// 游戏结束
	/// </summary>
	public void GameOver(bool isWin){

		// The isGameOver check makes repeated calls, e.g. timer and last hero death together, do
		// nothing after the first.
		if(!isGameOver){
			int point = 0;
			// Must run before battleResult.Star is set, because it also updates star.
			string rrs = BattleResourceString(out point);


			if(!LocalValue.mIns.isReplay){
				Hashtable hs = new Hashtable();
				hs.Add("userid",LocalValue.mIns.playerID);
				hs.Add("deadHero",deadHeroCount);
				hs.Add("isSuccess",isWin);

				if(!string.IsNullOrEmpty(rrs))
					hs.Add("data",rrs);

				//战斗类型 ->int
				hs.Add("type",(int)LocalValue.mIns.gameState);

				//移动结算点功能至这里
				hs.Add("point",point);

				//网络访问
				WebServer.mIns.LoadDBCode("fight","settlement",hs,val=>{
					Debug.Log(val);
				});
			}

			isGameOver = true;

			CancelInvoke();

			labelTime.gameObject.SetActive(false);

			battleResult.GetGold = goldRob;
			battleResult.GetMine = mineRob;
			battleResult.GetSpring = springRob;
			
			battleResult.Star = star;
			// The attacker gains the destroyed buildings' points and the defender loses the same
			// amount.
			battleResult.DefencerGetCompetitive =  -point;
			battleResult.AttackerGetCompetitive =  point;
			
			CancelInvoke("TimePass");
			
			//进度条走了多久
			TimeSpan needTime =TimeSpan.FromSeconds(LocalData.mIns.config.WarTime) - battleTime;
			if(needTime > TimeSpan.FromSeconds(LocalData.mIns.config.WarTime))
				needTime = TimeSpan.FromSeconds(LocalData.mIns.config.WarTime);
			
			string stringTime = needTime.ToString().Substring(3,5);
			//展示战斗结果
			
			BattleResultController.mIns.Show(battleResult,isWin,stringTime);
		}
	}

	/// <summary>
	/// Clears the heros.
	/// </summary>
	public void ClearHeros(){
		// Destroys the game objects of non-null entries; the list keeps its entries until the next
		// BeginClick.
		foreach(HeroController hero in heros){
			if(hero != null){
				Destroy(hero.gameObject);
			}
		}
	}


	/// <summary>
	/// Clears the souls.
	/// </summary>
	public void ClearSouls(){
		// Destroys and forgets every tracked soul effect; entries already destroyed elsewhere are
		// skipped.
		foreach(GameObject go in souls){
			if(go != null)
				Destroy(go);
		}
		souls.Clear();
	}
	/// <summary>
	/// Instantiates the soul.
	/// </summary>
	/// <returns>The soul.</returns>
	/// <param name="v">V.</param>
	public void InstantiateSoul(Vector3 v){
		// Souls are tracked so ClearSouls can remove them later.
		GameObject soul = (GameObject)Instantiate(Resources.Load("Particals/monster_soul"));
		soul.transform.position = v;
		souls.Add(soul);
	}

	/// <summary>
	/// Clears the tombstones.
	/// </summary>
	public void ClearTombstones(){
		foreach(GameObject tombstone in tombstones){
			if(tombstone != null)
				Destroy(tombstone);
		}
		tombstones.Clear();
	}
	
	public void InstantiateTombstone(Transform t){
		GameObject newGo = (GameObject)Instantiate(Resources.Load("Battle/Tombstone"));
		// The tombstone takes the dead object's parent and world position, so it sits where the
		// body was.
		newGo.transform.parent = t.parent;
		newGo.transform.position = t.position;
		tombstones.Add(newGo);
	}

}
