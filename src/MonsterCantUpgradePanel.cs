/*
 * Shows how many of item "1005" the player holds and lets them spend one on a monster through the
 * server. The two ShowFrom methods choose the Close callback and then call Show. UseMedicine sends
 * the request. On success it updates the local item count and the monster's food, hides this panel
 * and reopens the upgrade panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class MonsterCantUpgradePanel : MonsterUIBase {
	public MonsterUpgradePanelManager monsterUpgradePanelManager;
	public UILabel reduceHunger;
	PropItemValue reduceHungerItem  ; 
	public UISprite OkButtonSprite;
	public UILabel medcineName;
	public UILabel medcineDes; 
	public void ShowFromMonsterPub(ref BuildingInfo bi)
	{
		MonsterPubManager.mIns.HideNotShowGrid();
		Close =  new CallBack(HideToMonsterPub);
		Show(ref bi); 
	}

	public void ShowFromMapBuildComp(ref BuildingInfo bi)
	{
		Close =  new CallBack(HideToMap);
		Show(ref bi); 
	}


	public override void Show(ref BuildingInfo bi)
	{ 
		base.Show (ref bi);
		// Without a player entry for "1005", a new PropItemValue is used. Its count drives the
		// label, and a count below 1 turns the label red and sets the button_common4 sprite.
		if(LocalValue.mIns. dictPropItemValue.ContainsKey("1005"))
		{
			reduceHungerItem = LocalValue.mIns.dictPropItemValue["1005"]; 
		}
		else
		{
			reduceHungerItem = new PropItemValue();  
		}
		reduceHunger.text = reduceHungerItem.ItemCount.ToString();

		if(reduceHungerItem.ItemCount>0)
		{
			reduceHunger.color = Color.white;
			OkButtonSprite.spriteName = "button_common2";
		}
		else
		{
			reduceHunger.color = Color.red;
			OkButtonSprite.spriteName = "button_common4";
		}
		// LocalData must hold an entry keyed "1005", because the dictionary indexer throws if it
		// is absent.
		medcineName.text = LocalData.mIns.dictPropItem["1005"].ItemName;
		medcineDes.text = LocalData.mIns.dictPropItem["1005"].Description;
		ShowActive();

	}



	public void UseMedicine()
	{
		// With no item in hand, no request is sent.
		if(reduceHungerItem.ItemCount>0)
		{
			Hashtable table = new Hashtable();
			table.Add("userid",LocalValue.mIns.playerID);
			table.Add("id",mBi.buildID); 
			
			
			WebServer.mIns.LoadDBCode("monster","deductFood",table,(val) => {
				Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string,object>>(val);
				if(dict.ContainsKey("megContext")&&dict["megContext"].Equals("Success"))
				{  
					LocalValue.mIns.PropCost(reduceHungerItem.ItemID,1);   

					// Food drops by one full RoleMaxFood and is clamped at 0. For example, with a
					// maximum of 100, food of 150 becomes 50 and food of 80 becomes 0.
					mBi.roleValue.RoleFood = Mathf.Max(0f,mBi.roleValue.RoleFood-mBi.role.RoleMaxFood);
					Hide ();
					// If a map component is selected, the upgrade panel reopens for it; otherwise
					// it reopens for the building info stored for the pub view. Both paths pass
					// the current slider value.
					if(CompDetailGridContoller.mIns.mComp!=null)
					{
						monsterUpgradePanelManager.Show(ref CompDetailGridContoller.mIns.mComp,hunFill.silder.value);
					}
					else if(CompDetailGridContoller.mIns.mComp==null)
					{
						 monsterUpgradePanelManager.ShowFromMonsterPub(ref CompDetailGridContoller.mIns.mBi,hunFill.silder.value);
					}

				}
			} );
		}
	}

	 
}
