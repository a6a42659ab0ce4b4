/*
 * Shows one summon offer priced in magic, gems or items, and sends the purchase to the server. A
 * TypeOne, TypeTwo or TypeThree call stores the SummonReq, fills the cost label and icon, colours
 * prices by what the player can afford, and activates the object. The matching BuyButton or Res
 * method must come after it, because they read that stored request. Each buy checks affordability,
 * then storage room, then posts a "monster"/"buy" request. Its callback adds the returned monsters
 * to storage, shows each one, deducts the cost locally and refreshes the colours.
 */
using UnityEngine;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections.Generic;

public class SummonType : MonoBehaviour
{
	public UILabel cost;
	public UISprite Icon;
	/// <summary>
	/// Parallel to resCost and indexed together. UpdateTextThree and ResOne to ResThree use indices
	/// 0 to 2, so both arrays need at least three entries.
	/// </summary>
	public UISprite[] resSprite;
	public UILabel[] resCost;
		
	[HideInInspector]
	public TweenAlpha iconTweenAlpha;
	public TweenPosition iconTweenPosition;
	
	/// <summary>
	/// Stays null until a Type method runs, so buying or tapping a resource before that throws.
	/// </summary>
	private SummonReq   summonReq;
	public SummonMonsterSuccessed summonMonsterSuccessed;
	
	/// <summary>
	/// The tweens are fetched from the icon's object only when they were not assigned beforehand.
	/// </summary>
	public void Start()
	{
		if (iconTweenAlpha == null)
		{
			iconTweenAlpha = Icon.gameObject.GetComponent<TweenAlpha>();
		}
		if (iconTweenPosition == null)
		{
			iconTweenPosition = Icon.gameObject.GetComponent<TweenPosition>();
		}
	}
	
	public void TypeOne(SummonReq sr)//魔法
	{
		summonReq          = sr;
		cost.text          = sr.MagicReq.ToString();
		Icon.spriteName    = sr.IconRes;
		UpdateTextOne();
		this.gameObject.SetActive(true);
	}
	public void TypeTwo(SummonReq sr)//金子
	{
		summonReq          = sr;
		cost.text          = sr.GemReq.ToString();
		Icon.spriteName    = sr.IconRes;
		UpdateTextTwo();
		this.gameObject.SetActive(true);
	}
	public void TypeThree(SummonReq sr)//物品
	{
		summonReq          = sr;
		UpdateTextThree();
		Icon.spriteName    = sr.IconRes;
		this.gameObject.SetActive(true);
	}
	
	void UpdateTextOne()
	{
		// White means the current magic covers MagicReq and red means it does not. BuyButtonOne
		// calls this again after paying so the colour follows the new balance.
		if (LocalValue.mIns.SpringCanBuy(summonReq.MagicReq))
		{
			cost.color = Color.white;
		}
		else
		{
			cost.color = Color.red;
		}
	}
	
	void UpdateTextTwo()
	{
		if (LocalValue.mIns.GemCanBuy(summonReq.GemReq))
		{
			cost.color = Color.white;
		}
		else
		{
			cost.color = Color.red;
		}
	}
	
	void UpdateTextThree()
	{
		// i counts the filled slots. Requirements are packed from the left, so with ItemCount1 = 0
		// and ItemCount2 = 3, item 2 goes into slot 0 and slots 1 and 2 are hidden by the final
		// loop.
		int i = 0;
		// A requirement is shown only when its count is positive and the item exists in
		// dictPropItem. Otherwise it takes no slot.
		if (summonReq.ItemCount1 > 0 && LocalData.mIns.dictPropItem.ContainsKey(summonReq.ItemReq1))
		{
			// Reset to white first because the widget is reused between refreshes. Red is applied
			// below only on a shortfall.
			resCost[i].color                = Color.white;
			resSprite[i].gameObject.SetActive(true);
			resCost[i].gameObject.SetActive(true);
			resSprite[i].spriteName         = LocalData.mIns.dictPropItem[summonReq.ItemReq1].Icon;
			if (LocalValue.mIns.dictPropItemValue.ContainsKey(summonReq.ItemReq1))
			{
				// Text is "owned/required": owning 2 of a required 5 gives "2/5", and the check
				// below turns it red.
				resCost[i].text                 = LocalValue.mIns.dictPropItemValue[summonReq.ItemReq1].ItemCount + "/" + summonReq.ItemCount1.ToString();
				if (summonReq.ItemCount1 > LocalValue.mIns.dictPropItemValue[summonReq.ItemReq1].ItemCount)
				{
					resCost[i].color = Color.red;
				}
			}
			else
			{
				// An item missing from the player's values counts as zero owned. Because the count
				// is positive here, it is always short and shown red.
				resCost[i].text                 = 0 + "/" + summonReq.ItemCount1.ToString();
				resCost[i].color = Color.red;
			}
			i++;
		}
		
		if (summonReq.ItemCount2 > 0 && LocalData.mIns.dictPropItem.ContainsKey(summonReq.ItemReq2))
		{
			resCost[i].color             = Color.white;
			resSprite[i].gameObject.SetActive(true);
			resCost[i].gameObject.SetActive(true);
			resSprite[i].spriteName         = LocalData.mIns.dictPropItem[summonReq.ItemReq2].Icon;
			if (LocalValue.mIns.dictPropItemValue.ContainsKey(summonReq.ItemReq2))
			{
				resCost[i].text                 = LocalValue.mIns.dictPropItemValue[summonReq.ItemReq2].ItemCount + "/" + summonReq.ItemCount2.ToString();
				if (summonReq.ItemCount2 > LocalValue.mIns.dictPropItemValue[summonReq.ItemReq2].ItemCount)
				{
					resCost[i].color = Color.red;
				}
			}
			else
			{
				resCost[i].text                 = 0 + "/" + summonReq.ItemCount2.ToString();
				resCost[i].color = Color.red;
			}
			i++;
		}
		
		if (summonReq.ItemCount3 > 0 && LocalData.mIns.dictPropItem.ContainsKey(summonReq.ItemReq3))
		{
			resCost[i].color             = Color.white;
			resSprite[i].gameObject.SetActive(true);
			resCost[i].gameObject.SetActive(true);
			resSprite[i].spriteName         = LocalData.mIns.dictPropItem[summonReq.ItemReq3].Icon;
			if (LocalValue.mIns.dictPropItemValue.ContainsKey(summonReq.ItemReq3))
			{
				resCost[i].text                 = LocalValue.mIns.dictPropItemValue[summonReq.ItemReq3].ItemCount + "/" + summonReq.ItemCount3.ToString();
				if (summonReq.ItemCount3 > LocalValue.mIns.dictPropItemValue[summonReq.ItemReq3].ItemCount)
				{
					resCost[i].color = Color.red;
				}
			}
			else
			{
				resCost[i].text                 = 0 + "/" + summonReq.ItemCount3.ToString();
				resCost[i].color = Color.red;
			}
			i++;
		}
		
		// Hides every slot left after the packed requirements, so stale icons from a previous
		// offer disappear.
		for (; i<3; i++)
		{
			resSprite[i].gameObject.SetActive(false);
			resCost[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Dialog 10023 appears when magic is insufficient and 10017 when storage is full.
	/// </summary>
	public void BuyButtonOne()
	{
		if (LocalValue.mIns.SpringCanBuy(summonReq.MagicReq))
		{
			if(!StorageFull())
			{
				Hashtable hashTable = new Hashtable();
				hashTable.Add("userid", LocalValue.mIns.playerID);
				hashTable.Add("id", summonReq.SummonID);
				WebServer.mIns.LoadDBCode("monster", "buy", hashTable, (string val)=>{
					Dictionary<string,object> output = JsonReader.Deserialize<Dictionary<string,object>>(val);
					AnalyticMonster(output);
					// Magic is deducted locally only inside the server callback, after the
					// purchased monsters have been added. The amount goes in the third argument,
					// negated.
					LocalValue.mIns.ReapAndPay(0, 0, -summonReq.MagicReq, 0);
					UpdateTextOne();
				});
			}
			else
			{
				DialogController.mIns.DialogControllerShow(10017);
			}
		}
		else
		{
			DialogController.mIns.DialogControllerShow(10023);
		}
	}
	
	public void BuyButtonTwo()
	{
		// Gems are checked with GemCanBuyWithDialog, and this method has no failure branch of its
		// own.
		if (LocalValue.mIns.GemCanBuyWithDialog(summonReq.GemReq))
		{
			if(!StorageFull())
			{
				Hashtable hashTable = new Hashtable();
				hashTable.Add("userid", LocalValue.mIns.playerID);
				hashTable.Add("id", summonReq.SummonID);
				WebServer.mIns.LoadDBCode("monster", "buy", hashTable, (string val)=>{
					Dictionary<string,object> output = JsonReader.Deserialize<Dictionary<string,object>>(val);
					AnalyticMonster(output);
					LocalValue.mIns.ReapAndPay(0, 0, 0, -summonReq.GemReq);
					UpdateTextTwo();
				});
			}
			else
			{
				DialogController.mIns.DialogControllerShow(10017);
			}
		}
	}
	
	public void BuyButtonThree()
	{
		// The item path asks ProCanSummonMonster whether all required items are owned.
		// ProSummonMonsterCost then removes them in the callback before the slots are redrawn.
		if (LocalValue.mIns.ProCanSummonMonster(summonReq))
		{
			if(!StorageFull())
			{
				Hashtable hashTable = new Hashtable();
				hashTable.Add("userid", LocalValue.mIns.playerID);
				hashTable.Add("id", summonReq.SummonID);
				WebServer.mIns.LoadDBCode("monster", "buy", hashTable, (string val)=>{
					Dictionary<string,object> output = JsonReader.Deserialize<Dictionary<string,object>>(val);
					AnalyticMonster(output);
					LocalValue.mIns.ProSummonMonsterCost(summonReq);
					UpdateTextThree();
				});
			}
			else
			{
				DialogController.mIns.DialogControllerShow(10017);
			}
		}
		else
		{
			DialogController.mIns.DialogControllerShow(10024);
		}
	}
	/// <summary>
	/// Storage counts as full when the owned count is at least the MonsterStorage of the core entry
	/// for the heart building's level. Level 3 reads dungeonCore[2], and with a capacity of 10,
	/// owning 10 means full. The level must be at least 1.
	/// </summary>
	public bool StorageFull()
	{
		bool ret = true;
		int ownCount = LocalValue.mIns.monsterStorage.Count;
		DungeonCore dungeonCore = LocalData.mIns.dungeonCore[LocalValue.mIns.heartBuilding.BuildingLevel-1];
		if(ownCount < dungeonCore.MonsterStorage)
		{
			ret = false;
		}
		
		return ret;
	}
	
	
	/// <summary>
	/// Pops the item's name 0.20 units above slot 0. It reads ItemReq1 directly rather than
	/// whatever item the packing placed in that slot.
	/// </summary>
	public void ResOne()
	{
		DialogController.mIns.AnyKeyHideShow(LocalData.mIns.dictPropItem[summonReq.ItemReq1].ItemName,
			resSprite[0].transform.position + Vector3.up * 0.20f);
	}
	public void ResTwo()
	{
		DialogController.mIns.AnyKeyHideShow(LocalData.mIns.dictPropItem[summonReq.ItemReq2].ItemName,
		resSprite[1].transform.position + Vector3.up * 0.20f);
	}
	public void ResThree()
	{
		DialogController.mIns.AnyKeyHideShow(LocalData.mIns.dictPropItem[summonReq.ItemReq3].ItemName,
		resSprite[2].transform.position + Vector3.up * 0.20f);
	}
	
	/// <summary>
	/// Matches the first building whose type is MosterPool. It is used to refresh that building
	/// after a summon.
	/// </summary>
	private static System.Predicate<BuildComponent> isMonsterPub = delegate(BuildComponent p){
		return p.mBuildingInfo.BuildingType == BuildType.MosterPool;
	};
	/// <summary>
	/// Expects "monsters" to be an array of dictionaries, and without that key nothing happens.
	/// Every field goes through ToString and Parse, so a missing key or non-numeric value throws.
	/// </summary>
	public void AnalyticMonster(Dictionary<string, object> output)
	{
		if(output.ContainsKey("monsters"))
		{
			Dictionary<string, object>[] tempDic = output["monsters"] as Dictionary<string, object>[];
			for( int i = 0; i < tempDic.Length; i++)
			{
				int gerRoleID  = int.Parse(tempDic[i]["RoleID"].ToString());
				int gertLevel  = int.Parse(tempDic[i]["RoleLevel"].ToString());
				string gerOwnID= tempDic[i]["OwnID"].ToString();
				
				int gerRolePassiveSkill1       = int.Parse(tempDic[i]["RolePassiveSkill1"].ToString());
				int gerRolePassiveSkill1Level  = int.Parse(tempDic[i]["RolePassiveSkill1Level"].ToString());
				int gerRoleExpCurr             = int.Parse(tempDic[i]["RoleExpCurr"].ToString());
				float gerRoleFood              = float.Parse(tempDic[i]["RoleFood"].ToString());
				int gerRoleSpecialSkillLevel   = int.Parse(tempDic[i]["RoleSpecialSkillLevel"].ToString());
				// Hunger is not read from the response and always starts at 0.
				float gerRoleHunger            = 0f;
				
				int gerRoleHpValue             = int.Parse(tempDic[i]["RoleHpValue"].ToString());
				int gerRoleAttackValue         = int.Parse(tempDic[i]["RoleAttackValue"].ToString());
				int gerRoleDefenseValue        = int.Parse(tempDic[i]["RoleDefenseValue"].ToString());
				int gerRoleProduceValue        = int.Parse(tempDic[i]["RoleProduceValue"].ToString());
				int gerRoleResearchValue       = int.Parse(tempDic[i]["RoleResearchValue"].ToString());
				int gerRoleCreationValue       = int.Parse(tempDic[i]["RoleCreationValue"].ToString());
				
				int gerRoleBuildID             = int.Parse(tempDic[i]["BuildID"].ToString());
				
				RoleValue addRole = new RoleValue(gerRoleBuildID, gerRoleID, gerOwnID, gertLevel, gerRolePassiveSkill1, gerRolePassiveSkill1Level, gerRoleSpecialSkillLevel,
				gerRoleExpCurr, gerRoleFood, gerRoleHunger, gerRoleHpValue, gerRoleAttackValue, gerRoleDefenseValue,
				gerRoleProduceValue, gerRoleResearchValue, gerRoleCreationValue);
				// Marks the role as newly summoned before it is wrapped and stored.
				addRole.newCall = true;
				BuildingInfo buildingInfo	       = new BuildingInfo(addRole);
				LocalValue.mIns.monsterStorage.Add(buildingInfo);
				// A local copy is needed because Show takes the component by ref, and this cannot
				// be passed by ref in a class.
				SummonType summonType = this;
				summonMonsterSuccessed.Show(ref buildingInfo, ref summonType);
			}
			// Runs once after all monsters are added. It requires a monster-pool building in
			// BuildComponentList, since Find returns null otherwise.
			BuildComponent.BuildComponentList.Find(isMonsterPub).ShowNewMonster();
		}
	}
}
