/*
 * Runs the monster feeding screen, where other stored monsters are spent to level up, mutate and
 * feed the selected one. Each entry Show sets where Close and the result panel go, then the main
 * Show fills a grid with stored monsters whose items call FeedListAdd and FeedListRemove. Each
 * change to feedList runs PutMonsterUpdate, which recomputes the level, mutation, skill, hunger
 * and cost previews. The button sprite name doubles as the enabled flag: "button_common8" means
 * the upgrade may be sent, "button_common4" means it may not. UpgradeMonster and
 * ConfirmUpgradeMonster send the request and, on success, apply the server's monster data locally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MonsterUpgradePanelManager : MonsterUIBase
{
	/// <summary>
	/// Assigned on the first Show, which also caches the growth and skill tables and sets up the
	/// sort toggle once.
	/// </summary>
	public static MonsterUpgradePanelManager mIns = null;//静态实例
	public MonsterUpgradeEndPanel monsterUpgradeEndPanel;
	public UIToggle sortToggle;
	public UIScrollView scrollView;
	public GameObject Grid;//升级素材容器
	public GameObject Item;//升级素材预设对象
	public UILabel[] levelUp;//等级，突变，技能，饥饿
	/// <summary>
	/// Emptied only by FeedListClear; its entries are left out of the storage grid on Show.
	/// </summary>
	public List<BuildingInfo> feedList = new List<BuildingInfo>();//升级素材 列表
	/// <summary>
	/// A shallow copy of buildingInfo taken before each Show, handed to EndShowCall as the
	/// before-state.
	/// </summary>
	public BuildingInfo recordBuildingInfo;//临时储存
	public BuildingInfo buildingInfo;//角色
	public List<RoleGrowing> roleGrowingList;//角色成长
	public List<Skill> skill;

	public ConsumableRequired[] consumableRequired;//消耗判定
	public UISprite buttonSprite;//升级祭坛」升级建筑 背景底图
	public List<UpgradeMonsterItem> upgradeMonsterItem;//升级建筑的素材列表

	/// <summary>
	/// Preview results written by levelCalculate and GainHungerUp.
	/// </summary>
	int afterUpgradeLv = 0;
	float afterUpgradeExp = 0;
	float afterUpgradeHunger = 0;

	/// <summary>
	/// Set only by the map-building Show; other entry points leave it as it was.
	/// </summary>
	BuildComponent mBc;

	public UILabel tipMaxLevel;
	public UILabel tipExp;


	public Dictionary<int, mutationStruct> mutationDic = new Dictionary<int, mutationStruct>();
	/// <summary>
	/// Keeps the component so its monster can be refreshed after a successful upgrade, then clears
	/// the feed list before showing.
	/// </summary>
	public void Show (ref BuildComponent bc, float hunFill = 0)
	{
		mBc = bc;
		Close = HideToMap;
		monsterUpgradeEndPanel.EndShowCall = monsterUpgradeEndPanel.ShowFromMapBuildComp;
		buildingInfo = bc.mBuildingInfo;
		FeedListClear ();
		Show (ref buildingInfo);

		if (hunFill != 0)
		{
			// A nonzero hunFill starts the draining hunger bar animation.
			StartCoroutine (ReduceHunger (hunFill));
		}
	}

	public void ShowFromMonsterPub(ref BuildingInfo bi, float hunFill = 0)
	{
		MonsterPubManager.mIns.HideNotShowGrid ();
		Close = HideToMonsterPub;
		monsterUpgradeEndPanel.EndShowCall = monsterUpgradeEndPanel.ShowFromMonsterPub;
		buildingInfo = bi;
		FeedListClear ();
		Show (ref bi);


		if (hunFill != 0)
		{
			StartCoroutine (ReduceHunger (hunFill));
		}
	}


	/// <summary>
	/// Sets the bar to hf, waits one second, then lowers it by 0.1 every 0.1 seconds, clamped at 0;
	/// for example, 0.35 goes to about 0.25, 0.15, 0.05 and then 0.
	/// </summary>
	public IEnumerator ReduceHunger(float hf)
	{
		hunFill.silder.value = hf;

		yield return new WaitForSeconds (1f);
		while (hunFill.silder.value > 0) {
			hunFill.InitSildeValue(Mathf.Max(0,hunFill.silder.value - 0.1f));

			yield return new WaitForSeconds (0.1f);
		}
	}

	public void ShowFromInfo(ref BuildingInfo bi)
	{
		Show (ref bi);
	}

	public void ShowFeedListClear(ref BuildingInfo bi)
	{
		FeedListClear ();
		Show (ref bi);
	}

	/// <summary>
	/// Order matters here: the before-copy is taken first, then base.Show, then the grid, the feed
	/// slots, the previews, the cost and the level-cap tip.
	/// </summary>
	public override void Show (ref  BuildingInfo bi)
	{
		if (mIns == null) {
			mIns = this;
			roleGrowingList = LocalData.mIns.RoleGrowingList;
			skill = LocalData.mIns.skill;
			UIGrid grid = Grid.GetComponent<UIGrid> ();
			InitSortToggle(ref grid);
		}
		
		// The copy is made from the buildingInfo field as it stands, not from bi.
		recordBuildingInfo = buildingInfo.getShallowCopy ();
		base.Show (ref bi);
		int storageCount = LocalValue.mIns.monsterStorage.Count;

		// The parameters are named (y, x), so x minus y sorts in descending order: higher Level
		// first, then higher RoleID, then higher RoleRank. Levels 3 and 5 put 5 first.
		LocalValue.mIns.monsterStorage.Sort(delegate(BuildingInfo y, BuildingInfo x) {
			if(x.Level != y.Level)
				return x.Level - y.Level;
			else
			{
				if(x.role.RoleID != y.role.RoleID)
					return x.role.RoleID - y.role.RoleID;
				else
					return x.role.RoleRank - y.role.RoleRank;
			}
		});

		BuildingInfo[] biArray = LocalValue.mIns.monsterStorage.ToArray(); 

		for (int a = 0; a < storageCount; a++) {
			// Skips the monster being upgraded and any monster already chosen as food.
			if(biArray[a] ==mBi || feedList.Contains(biArray[a]))
			{
				continue;
			}
			// Each remaining monster gets a new item whose callbacks route clicks back to this
			// panel.
			GameObject tempGameobject = NGUITools.AddChild (Grid, Item);
			UpgradeMonsterItem umitemTemp = tempGameobject.GetComponent<UpgradeMonsterItem> ();
			umitemTemp.Init (ref biArray [a]);
			umitemTemp.ListADD = FeedListAdd;
			umitemTemp.ListRemove = FeedListRemove;
			umitemTemp.GridRefresh = RepositionGrid;
			umitemTemp.storageTransform = Grid.transform;
			umitemTemp.storageScrollView = scrollView;
			umitemTemp.m_list = upgradeMonsterItem;
		}


		int fedCount = feedList.Count;
		BuildingInfo[] biarray = feedList.ToArray ();
		// The first fedCount slots of upgradeMonsterItem are re-initialised with the feed entries
		// in order, so the list must hold at least that many slots.
		for (int i = 0; i < fedCount; i++) {
			upgradeMonsterItem [i].Init (ref biarray [i]);
			upgradeMonsterItem[i].ListADD = FeedListAdd;
			upgradeMonsterItem[i].ListRemove = FeedListRemove;
			upgradeMonsterItem[i].GridRefresh = RepositionGrid;
			upgradeMonsterItem[i].storageTransform = Grid.transform;
			upgradeMonsterItem[i].storageScrollView = scrollView;
			upgradeMonsterItem[i].m_list = upgradeMonsterItem;
		}
		// The remaining slots are only rewired and keep their current content.
		for (int j = fedCount; j < upgradeMonsterItem.Count; j++) {
			upgradeMonsterItem[j].ListADD = FeedListAdd;
			upgradeMonsterItem[j].ListRemove = FeedListRemove;
			upgradeMonsterItem[j].GridRefresh = RepositionGrid;
			upgradeMonsterItem[j].storageTransform = Grid.transform;
			upgradeMonsterItem[j].storageScrollView = scrollView;
			upgradeMonsterItem[j].m_list = upgradeMonsterItem;
		}

		GainLevelUp ();
		buttonSprite.spriteName = "button_common4";
		// The sprite chosen here can still be turned back to disabled by UpdateMoney when a cost
		// can't be paid.
		if (feedList == null || feedList.Count < 1) {
			buttonSprite.spriteName = "button_common4";
		} else {
			buttonSprite.spriteName = "button_common8";
		}

		UpdateMoney ();

		// dungeonCore is indexed by the heart building's level minus one, and its Levellimit caps
		// monster level.
		if (buildingInfo.Level >= LocalData.mIns.dungeonCore [LocalValue.mIns.heartBuilding.BuildingLevel - 1].Levellimit) {
			tipMaxLevel.gameObject.SetActive(true);
			tipMaxLevel.text = string.Format (MLocalization.instance.Get ("ui_monster_10024"), LocalData.mIns.dungeonCore [LocalValue.mIns.heartBuilding.BuildingLevel - 1].Levellimit);
		}
		else
			tipMaxLevel.gameObject.SetActive(false);

		ShowActive ();
	}

	//获得等级提升
	public void GainLevelUp()
	{
		// Each food monster adds 80% of the RoleExpAll for its own level plus its RoleExp;
		// RoleExpAll 100 and RoleExp 10 give 90.
		float feedExp = 0;
		afterUpgradeLv = 0;
		if(feedList != null && feedList.Count > 0)
		{
			RoleGrowing RoleGrowingVIP = null;

			foreach(BuildingInfo feed in feedList)
			{
				RoleGrowingVIP = roleGrowingList.Find (p => p.ExpType == feed.role.RoleExpType && p.RoleLevel == feed.Level);
				feedExp += (RoleGrowingVIP.RoleExpAll * 0.8f) + feed.role.RoleExp;
			}
			
			RoleGrowing RoleGrowingNow = roleGrowingList.Find (p => p.ExpType == mBi.role.RoleExpType && p.RoleLevel == mBi.Level);
			// The experience needed for the next level is the current level row's RoleExp scaled
			// by RoleExpRate.
			float levelNeededVIPNow = RoleGrowingNow.RoleExp * buildingInfo.role.RoleExpRate;
			levelCalculate (buildingInfo.roleValue.RoleExpCurr, feedExp, levelNeededVIPNow, 0);
		}
		else
		{
			// With no food, afterUpgradeLv stays 0, which keeps the cap tip in FeedList hidden.
			levelUp[0].text = "+0";
		}

		tipExp.text = "+" + (int)feedExp;
	}

	/// <summary>
	/// Recursively spends experience one level at a time. With currExp 30, addExp 90 and need 100,
	/// the total is 120, so one level is gained and 20 is carried into the next row's need; if 20
	/// falls short, the preview is Level+1 with 20 exp.
	/// </summary>
	void levelCalculate (float currExp, float addExp, float need, int addLevl) 
	{
		float feedingTotal = currExp + addExp;
		if(feedingTotal < need)
		{
			currExp = feedingTotal;
			levelUp[0].text = "+" + addLevl;
			afterUpgradeLv = buildingInfo.Level + addLevl;
			afterUpgradeExp = currExp;
		}
		else
		{
			// Levelling stops at the lower of the role's RoleLevelMax and the dungeon core
			// Levellimit.
			if(buildingInfo.Level + addLevl < buildingInfo.role.RoleLevelMax && buildingInfo.Level + addLevl < LocalData.mIns.dungeonCore[LocalValue.mIns.heartBuilding.BuildingLevel - 1].Levellimit)
			{
				addExp = addExp + currExp - need;
				addLevl ++;
				
				currExp = 0;
				
				levelUp[0].text = "+" + addLevl.ToString();
				afterUpgradeLv = buildingInfo.Level + addLevl;
				afterUpgradeExp = currExp;
				
				RoleGrowing RoleGrowingVIP = roleGrowingList.Find (p => p.ExpType == buildingInfo.role.RoleExpType && p.RoleLevel == (buildingInfo.Level + addLevl));
				float levelNeededVIP = RoleGrowingVIP.RoleExp * buildingInfo.role.RoleExpRate;
				levelCalculate (currExp, addExp, levelNeededVIP, addLevl);
			}
			else
			{
				// At a cap, experience left over is dropped and afterUpgradeExp becomes 0.
				levelUp[0].text = "+" + addLevl.ToString();
				afterUpgradeLv = buildingInfo.Level + addLevl;
				afterUpgradeExp = 0;
			}
		}
	}

	public int totalMutationHp;
	public int totalMutationAtk;
	public int totalMutationDef;
	public int totalMutationProduce;
	public int totalMutationResearch;
	public int totalMutationCreation;
	//获得突变提升
	public void MutationUp()
	{
		if (feedList != null && feedList.Count > 0) {
			// Only the largest RoleAdditionalRate among the food counts; dividing by 100 and
			// formatting with 0% turns 25 into "+25%".
			float mutationAdd = feedList.Select (s => s.role.RoleAdditionalRate).Max ();
			
			levelUp[1].text = "+" + string.Format("{0:0%}", Mathf.Max(mutationAdd / 100,0));
		} else {
			levelUp[1].text = "+0%";
		}
	}
	
	//获得技能提升
	public void GainSkillUp()
	{
		if (feedList != null && feedList.Count > 0) {		
			float growPoint = 0;
			foreach(BuildingInfo feed in feedList)
			{
				// Only food sharing the target's special skill adds its RoleSkillCombine, and the
				// total is capped at 100%.
				if(feed.role.RoleSpecialSkill == buildingInfo.role.RoleSpecialSkill)
				{
					growPoint += feed.role.RoleSkillCombine;
				}
			}

			levelUp[2].text = "+" + string.Format("{0:0%}", Mathf.Min(growPoint,1));
		} else {
			levelUp[2].text = "+0%";
		}
	}

	//获得饥饿提升
	public void GainHungerUp()
	{
		float foodAdd = 0;
		if (feedList != null && feedList.Count > 0) {
			// Each food monster adds the configured "MonsterFood" amount; 3 monsters at 20 each
			// against RoleMaxFood 200 show "+30%".
			foodAdd = LocalData.mIns.configTransform["MonsterFood"] * feedList.Count;
			
			levelUp[3].text = "+" + string.Format("{0:0%}", Mathf.Min((foodAdd) / buildingInfo.role.RoleMaxFood,1));
		
		} else {
			levelUp[3].text = "+0%";
		}

		// The projected food never passes RoleMaxFood.
		afterUpgradeHunger = Mathf.Min(buildingInfo.roleValue.RoleFood + foodAdd , buildingInfo.role.RoleMaxFood);
	}

	//消耗资源
	public void UpdateMoney()
	{
		RoleGrowing RGVip = null;
					
		// Costs come from the growth row for the monster's current type and level.
		RGVip = roleGrowingList.Find (p => p.ExpType == buildingInfo.role.RoleExpType && p.RoleLevel == buildingInfo.Level);
				
		// i is the next free cost slot, filled in the order gold, iron, magic, gem for each
		// positive cost, so gold and gem alone fill slots 0 and 1.
		int i = 0;

		if (RGVip.RoleGold > 0) {
			consumableRequired [i].icon.spriteName = "icon_gold";
			consumableRequired [i].gameObject.SetActive(true);
			consumableRequired [i].numRequired.text = RGVip.RoleGold.ToString ();

			if (LocalValue.mIns.GoldCanBuy (RGVip.RoleGold)) {
				consumableRequired [i].numRequired.color = Color.white;
			} else {
				// A cost that can't be paid is shown in red and disables the upgrade button.
				consumableRequired [i].numRequired.color = Color.red;
				buttonSprite.spriteName = "button_common4";
			}

			i++;
		}
		if (RGVip.RoleIron > 0) {
			consumableRequired [i].icon.spriteName = "icon_iron";
			consumableRequired [i].gameObject.SetActive(true);
			consumableRequired [i].numRequired.text = RGVip.RoleIron.ToString ();

			if (LocalValue.mIns.OreCanBuy (RGVip.RoleIron)) {
				consumableRequired [i].numRequired.color = Color.white;
			} else {
				consumableRequired [i].numRequired.color = Color.red;
				buttonSprite.spriteName = "button_common4";
			}
			
			i++;
		}

		if (RGVip.RoleMagic > 0) {
			consumableRequired [i].icon.spriteName = "icon_magic";
			consumableRequired [i].gameObject.SetActive(true);
			consumableRequired [i].numRequired.text = RGVip.RoleMagic.ToString ();

			if (LocalValue.mIns.SpringCanBuy (RGVip.RoleMagic)) {
				consumableRequired [i].numRequired.color = Color.white;
			} else {
				consumableRequired [i].numRequired.color = Color.red;
				buttonSprite.spriteName = "button_common4";
			}
			
			i++;
		}

		if (RGVip.RoleGem > 0) {
			consumableRequired [i].icon.spriteName = "icon_gem";
			consumableRequired [i].gameObject.SetActive(true);
			consumableRequired [i].numRequired.text = RGVip.RoleGem.ToString ();
			
			if (LocalValue.mIns.GemCanBuy (RGVip.RoleGem)) {
				consumableRequired [i].numRequired.color = Color.white;
			} else {
				consumableRequired [i].numRequired.color = Color.red;
				buttonSprite.spriteName = "button_common4";
			}
			
			i++;
		}

		// Slots left unused are hidden.
		for (; i<consumableRequired.Length; i++) {
			consumableRequired [i].gameObject.SetActive(false);
		}

	}

	//升级按钮
	public void UpgradeMonster()
	{
		// Acts only while the button sprite marks it as enabled.
		if (buttonSprite.spriteName == "button_common8") {
			// Any food monster with RoleRank above 3 first needs confirming through dialog 10025,
			// whose confirm runs ConfirmUpgradeMonster.
			if(feedList.Find(p=>p.role.RoleRank > 3) != null)
			{
				DialogController.mIns.DialogControllerShow(10025,ConfirmUpgradeMonster,null,null,0,ItemType.Gem);
			}
			else
			{
				ConfirmUpgradeMonster(null);
			}

		}
	}

	public void ConfirmUpgradeMonster(Hashtable hashtable)
	{
		Hashtable ht = new Hashtable();
		ht.Add ("userid", LocalValue.mIns.playerID);
		ht.Add ("id", buildingInfo.buildID);
		
		string food = null;
		foreach(BuildingInfo feedingMonster in feedList)
		{
			// The food IDs are joined with a trailing comma, for example "12,15,".
			food = food + feedingMonster.buildID + ",";
		}
		ht.Add ("food", food);
		
		if (!string.IsNullOrEmpty (food) && buttonSprite.spriteName == "button_common8") {
			WebServer.mIns.LoadDBCode("monster","update",ht,val =>
			{
				Dictionary<string, object> rootObject = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string,object>>(val);
				if (rootObject.ContainsKey("message"))
				{
					// The message value is written back to JSON and parsed again to get it as a
					// dictionary.
					string _val = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(rootObject["message"]);
					Dictionary<string, object> message = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string,object>>(_val);
					if(message.ContainsKey("megContext") && message["megContext"].Equals("Success"))
					{
						gameObject.SetActive(false);

						//成长后的monster数据
						string _val1 = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(rootObject["monster"]);
						Dictionary<string, object> monster = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string,object>>(_val1);
						
						// Food monsters are removed from storage only after the server reports
						// success.
						LocalValue.mIns.monsterStorage.RemoveAll(p=>feedList.Contains(p));

						MMtool.NoHomeMonsterReCall();
						// The cost row is looked up before Level is overwritten below, so the
						// amount deducted matches the pre-upgrade cost that was shown.
						RoleGrowing root = roleGrowingList.Find (p => p.ExpType == buildingInfo.role.RoleExpType && p.RoleLevel == buildingInfo.Level);

						// Costs are passed negated, so ReapAndPay takes them away.
						LocalValue.mIns.ReapAndPay(-root.RoleGold,
						                           -root.RoleIron,
						                           -root.RoleMagic,
						                           -root.RoleGem);
						
						buildingInfo.Level = int.Parse(monster["RoleLevel"].ToString());
						buildingInfo.roleValue.RoleExpCurr = int.Parse(monster["RoleExpCurr"].ToString());
						buildingInfo.roleValue.RoleFood = float.Parse(monster["RoleFood"].ToString());
						buildingInfo.roleValue.foodTime = float.Parse(monster["FoodTime"].ToString());
						buildingInfo.roleValue.specialSkilllv = int.Parse(monster["RoleSpecialSkillLevel"].ToString());
						
						// Restarts the local food timer from the server's values.
						buildingInfo.roleValue.recordFoodTime = Time.realtimeSinceStartup;
						
						// The totals are reset so that only this response's mutations are added to
						// the stats.
						totalMutationHp = 0;
						totalMutationAtk = 0;
						totalMutationDef = 0;
						totalMutationProduce = 0;
						totalMutationResearch = 0;
						totalMutationCreation = 0;

						if(rootObject.ContainsKey("additional"))
						{
							MutationDic(rootObject["additional"] as Dictionary<string, object>[],
							            ref totalMutationHp,
							            ref totalMutationAtk,
							            ref totalMutationDef,
							            ref totalMutationProduce,
							            ref totalMutationResearch,
							            ref totalMutationCreation);

							buildingInfo.roleValue.roleHpValue              += totalMutationHp;
							buildingInfo.roleValue.roleAttackValue          += totalMutationAtk;
							buildingInfo.roleValue.roleDefenseValue         += totalMutationDef;
							buildingInfo.roleValue.roleProduceValue         += totalMutationProduce; 
							buildingInfo.roleValue.roleResearchValue        += totalMutationResearch;
							buildingInfo.roleValue.roleCreationValue        += totalMutationCreation;
						}

						if(mBc != null)
						{
							mBc.UpdateMonster();
						}
						
						// Passes the before-copy and the updated monster to whichever result view
						// the entry Show chose.
						monsterUpgradeEndPanel.EndShowCall(recordBuildingInfo,buildingInfo);
						int curr=0;
						// The highest Level across monsterStorage is reported to MissionManager.
						foreach(BuildingInfo mon in LocalValue.mIns.monsterStorage)
						{
							if(mon.Level>curr)curr=mon.Level;
						}
						MissionManager.mIns.Trigger(ConditionType.MonsterMaxLevel,curr.ToString());

					}

				}
			});
		} else {
			print ("请选择食物");
		}
	}


	//只有重新显示，才会把feedList 清空
	public void FeedListClear()
	{
		feedList.Clear ();
	}

	//投食功能
	public void FeedListAdd(ref BuildingInfo bi)
	{
		// Ignores a duplicate add; both add and remove refresh every preview.
		if (!feedList.Contains (bi)) {
			feedList.Add(bi);
		}

		PutMonsterUpdate ();
	}

	public void FeedListRemove(ref BuildingInfo bi)
	{
		if (feedList.Contains (bi)) {
			feedList.Remove(bi);
		}
		PutMonsterUpdate ();
	}
	
	public void PutMonsterUpdate()
	{
		// The enabled sprite is set first so that UpdateMoney and FeedList can turn it off;
		// setting it later would enable an unaffordable or empty upgrade.
		buttonSprite.spriteName = "button_common8";

		GainLevelUp ();
		MutationUp ();
		GainSkillUp ();
		GainHungerUp ();
		UpdateMoney ();
		FeedList ();
	}

	public void FeedList()
	{
		if (feedList == null || feedList.Count < 1) {
			buttonSprite.spriteName = "button_common4";
		}

		// Shows the cap tip when the projected level reaches the dungeon core limit.
		if (afterUpgradeLv >= LocalData.mIns.dungeonCore [LocalValue.mIns.heartBuilding.BuildingLevel - 1].Levellimit) {
			tipMaxLevel.gameObject.SetActive(true);
			tipMaxLevel.text = string.Format (MLocalization.instance.Get ("ui_monster_10024"), LocalData.mIns.dungeonCore [LocalValue.mIns.heartBuilding.BuildingLevel - 1].Levellimit);
		}
		else
			tipMaxLevel.gameObject.SetActive(false);
	}

	//表格重置
	public void RepositionGrid()
	{
		// Tells the grid to lay its children out again.
		Grid.GetComponent<UIGrid> ().repositionNow = true;
	}

	public void MutationDic(Dictionary<string, object>[] output, ref int tHp, ref int tAtk, ref int tDef, ref int tProduce, ref int tResearch, ref int tCreation)
	{
		mutationDic.Clear ();

		// Each entry carries an OwnID and one stat key, matched in the order HP, attack, defense,
		// produce, research, creation, and its value is added to the matching total.
		foreach (Dictionary<string,object> buildTemp in output) {

			
			int id = int.Parse(buildTemp["OwnID"].ToString());
			
			
			
			string mutationType = null;
			int mutationValue = 0;
			if(buildTemp.ContainsKey("RoleHpValue"))
			{
				mutationValue = int.Parse(buildTemp["RoleHpValue"].ToString());
				mutationType = "RoleHpValue";
				tHp += mutationValue;
			}
			else if(buildTemp.ContainsKey("RoleAttackValue"))
			{
				mutationValue = int.Parse(buildTemp["RoleAttackValue"].ToString());
				mutationType = "RoleAttackValue";
				tAtk += mutationValue;
			}
			else if(buildTemp.ContainsKey("RoleDefenseValue"))
			{
				mutationValue = int.Parse(buildTemp["RoleDefenseValue"].ToString());
				mutationType = "RoleDefenseValue";
				tDef += mutationValue;
			}
			else if(buildTemp.ContainsKey("RoleProduceValue"))
			{
				mutationValue = int.Parse(buildTemp["RoleProduceValue"].ToString());
				mutationType = "RoleProduceValue";
				tProduce += mutationValue;
			}
			else if(buildTemp.ContainsKey("RoleResearchValue"))
			{
				mutationValue = int.Parse(buildTemp["RoleResearchValue"].ToString());
				mutationType = "RoleResearchValue";
				tResearch += mutationValue;
			}
			else if(buildTemp.ContainsKey("RoleCreationValue"))
			{
				mutationValue = int.Parse(buildTemp["RoleCreationValue"].ToString());
				mutationType = "RoleCreationValue";
				tCreation += mutationValue;
			}
	
			mutationStruct mStruct = new mutationStruct();
			mStruct.type = mutationType;
			mStruct.value = mutationValue;
			
			
			// A duplicate OwnID is logged and not stored, though its value was already added to
			// the total; an entry with none of the keys is stored with a null type and 0.
			if(!mutationDic.ContainsKey(id))
			{
				mutationDic.Add(id,mStruct);
			}
			else
			{
				Debug.LogError("重复ID");
			}
		}

	}
}
