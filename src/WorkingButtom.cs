/*
 * Shows the status of a running smithy job. Show sets the product's name and icon and finds the
 * job's WorkingComp by building ID. It then starts UpdateTime once a second; UpdateTime refreshes
 * the remaining time and the gem cost to speed up the job. When the job ends, UpdateTime stops
 * itself and switches to the end-of-work button layout. The action buttons pass straight through
 * to SmithyManage.
 */
using UnityEngine;

public class WorkingButtom : MonoBehaviour {
	public UISprite icon;
	public UILabel Name;
	public GameObject tGO;
	public UILabel time;
	public UILabel speedCost;
	public UILabel additional;
	public SmithyManage smithyManage;
	public ConsumableRequired[] earnings;
	public GameObject[] button;
	private WorkingComp wc;
	public GameObject bonus;
	public GameObject shouyi;

	#region 其他函数
	public void Show(OperateRecipe orp, ref BuildComponent bc, int pr, int c, int r)
	{
		additional.gameObject.SetActive (false);
		button [0].gameObject.SetActive (true);
		button [2].gameObject.SetActive (true);
		tGO.gameObject.SetActive (true);
		button [1].gameObject.SetActive (false);
		Name.text = MLocalization.instance.Get (orp.ProductName);
		icon.spriteName = orp.ProductIcon;
		// The job is looked up by building ID, so a WorkingComp must already exist for this
		// building.
		wc = LocalValue.mIns.workingCompDic [bc.mBuildingInfo.buildID];
		float t = wc.LeftWorkingTime();
		time.text = MMtool.TimeToString (t);
		// 更新时间
		InvokeRepeating ("UpdateTime", 0, 1);
		// The earnings shown are chosen in order: a bonus when BonusID > 0, then the item
		// description when an item gain exists, then a single resource amount.
		if(orp.BonusID > 0)
		{
			bonus.gameObject.SetActive(true);
			earnings[0].gameObject.SetActive (false);
			earnings[1].gameObject.SetActive (false);
			shouyi.gameObject.SetActive(false);
		}
		else if(orp.ItemGainCount > 0 && LocalData.mIns.dictPropItem.ContainsKey(orp.ItemGain))
		{
			bonus.gameObject.SetActive(false);
			earnings[1].gameObject.SetActive (false);
			earnings[0].gameObject.SetActive (true);
			shouyi.gameObject.SetActive(false);
			if(LocalData.mIns.dictPropItem.ContainsKey(orp.ItemGain))
			{
				earnings[0].numRequired.text = LocalData.mIns.dictPropItem[orp.ItemGain].Description;
			}
			else
			{
				earnings[0].gameObject.SetActive (false);
			}
		}
		else
		{
			bonus.gameObject.SetActive(false);
			earnings[0].gameObject.SetActive (false);
			earnings[1].gameObject.SetActive (true);
			shouyi.gameObject.SetActive(false);
			// Only the first positive gain is shown, checked in the order exp, gold, iron, magic.
			// With both ExpGain 5 and GoldGain 10, only the exp of 5 appears.
			if(orp.ExpGain > 0)
			{
				earnings[1].icon.spriteName = "icon_exp";
				earnings[1].numRequired.text = orp.ExpGain.ToString();
			}
			else if(orp.GoldGain > 0)
			{
				earnings[1].icon.spriteName = "icon_gold";
				earnings[1].numRequired.text = orp.GoldGain.ToString();
			}
			else if(orp.IronGain > 0)
			{
				earnings[1].icon.spriteName = "icon_iron";
				earnings[1].numRequired.text = orp.IronGain.ToString();
			}
			else if(orp.MagicGain > 0)
			{
				earnings[1].icon.spriteName = "icon_magic";
				earnings[1].numRequired.text = orp.MagicGain.ToString();
			}
		}
		gameObject.SetActive (true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
	public void UpdateTime()
	{
		float t = wc.LeftWorkingTime();
		time.text = MMtool.TimeToString (t);
		// The speed-up cost is recomputed from the whole seconds left each tick.
		speedCost.text = LocalValue.mIns.DiamonCost ((int)t).ToString ();
		if(wc.IsWorkingEnd())
		{
			CancelInvoke("UpdateTime");
			WorkingEndButton();
		}
	}
	public void WorkingEndButton()
	{
		// Hides buttons 0 and 2 and the timer, and shows button 1.
		button [0].gameObject.SetActive (false);
		button [2].gameObject.SetActive (false);
		button [1].gameObject.SetActive (true);
		tGO.gameObject.SetActive (false);
	}

	public void SpeedUp()
	{
		smithyManage.WorkingSpeedUp ();
	}

	public void CancelWorking()
	{
		smithyManage.CancelWorking ();
	}

	public void Collect()
	{
		smithyManage.Collect ();
	}
	#endregion
}
