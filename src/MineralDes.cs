/*
 * Shows a mine building's output figure: it finds the recipe whose ProductID equals the building's
 * list id, sums the point-based percentage and a helper buff percentage, and multiplies the base
 * gain by that sum plus one. Show stores the building and refreshes; when a helper with time left
 * exists, it picks an icon for the building's resource type and starts a coroutine that counts the
 * remaining time down once per second. Refresh reads mBi, so Show must have set it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MineralDes : MonoBehaviour
{
	public UISprite iconBig;
	public UISprite icon;
	public UILabel oreType;
	public UILabel output;
	public UILabel totalAddtion;
	public UILabel totalProductivity;
	public UILabel skillAddition;
	public GameObject produce;
	public UILabel produceType;
	public UISprite spriteType;

	public GameObject leftOreHelper;
	public UISprite oreHelperSprite;
	public UILabel oreHelperLabel;
	/// <summary>
	/// Set only by Show; Refresh and the countdown coroutine both read it.
	/// </summary>
	BuildingInfo mBi;


	public void Show(BuildingInfo bi,int pr,int c,int r)
	{
		mBi = bi;
		Refresh (pr,c,r);
		gameObject.SetActive(true);

		if (mBi.oreHelper != null && bi.oreHelper.LeftTime () > 0) {
			leftOreHelper.SetActive (true);
			// The first item whose ResType matches supplies the icon; when several match, which
			// one wins depends on dictionary enumeration order.
			foreach (KeyValuePair<string, PropItem> item in LocalData.mIns.dictPropItem) {
				if (item.Value.ResType == mBi.ResType) {
					oreHelperSprite.spriteName = item.Value.Icon;
					break;
				}
			}

			// Each Show starts a new countdown; Unity stops coroutines when Hide deactivates the
			// GameObject.
			StartCoroutine (UpdateoreHelper ());
		} else {
			leftOreHelper.SetActive (false);
		}
	}
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Refresh(int pr,int c,int r)
	{

		// Find returns null when no recipe matches this building, and the next line then throws
		// NullReferenceException.
		OperateRecipe opo = LocalData.mIns.OperateRecipeList.Find ((OperateRecipe p) => {
			return p.ProductID == mBi.BuildinglistID ;
		});
		iconBig.spriteName = opo.ProductIcon;
		oreType.text = MLocalization.instance.Get (opo.ProductName);
		
		
		string[] produceAdd = opo.ProduceAdd.Split(',');
		string[] creationAdd = opo.CreationAdd.Split(',');
		string[] researchAdd = opo.ResearchAdd.Split(',');
		float pointsAddition = 0f;

		produce.gameObject.SetActive(false);
		
		// Same "step,rate" rule and integer division as the production panel; each matching kind
		// overwrites the sprite and label, so the last of produce, creation and research is the
		// one shown.
		if (produceAdd[0] != "-1")
		{
			pointsAddition += pr / int.Parse(produceAdd[0]) * float.Parse(produceAdd[1]);
			
			produce.gameObject.SetActive(true);
			spriteType.spriteName = "icon_produce";
			produceType.text = MLocalization.instance.Get("ui_product_10022") + ")";
		}
		if (creationAdd[0] != "-1")
		{
			pointsAddition += c / int.Parse(creationAdd[0]) * float.Parse(creationAdd[1]);
			spriteType.spriteName = "icon_creation";
			produceType.text = MLocalization.instance.Get("ui_product_10024");
			produce.gameObject.SetActive(true);
		}
		if (researchAdd[0] != "-1")
		{
			pointsAddition += r / int.Parse(researchAdd[0]) * float.Parse(researchAdd[1]);
			spriteType.spriteName = "icon_research";
			produceType.text = MLocalization.instance.Get("ui_product_10023")+")";
			produce.gameObject.SetActive(true);
		}
	

		totalProductivity.text = string.Format("+{0:0%}",pointsAddition);

		
		string skillAddVal = "0";
		if (mBi.oreHelper != null)
		{
			// The helper's recipe is the one whose BuffAdd begins with the buff id; its second
			// part is the rate, and "0" is kept when none matches.
			OperateRecipe opoHelper = LocalData.mIns.OperateRecipeList.Find ( (OperateRecipe p)=>{ 
				return p.BuffAdd.Split (',') [0] ==  mBi.oreHelper.buffID.ToString();
			 });

			
			if (opoHelper != null)
				skillAddVal = opoHelper.BuffAdd.Split (',') [1];
			
			skillAddition.text = string.Format("+{0:0%}",float.Parse(skillAddVal));
		}
		else{
			skillAddition.text = string.Format("+{0:0%}",0);
		}

		
		if (opo.GoldGain > 0)
		{
			icon.spriteName = "icon_gold";
			
			// Output is (points percentage + helper rate + 1) × gain × 60, truncated. Example:
			// percentage 0.5, helper "0.25", GoldGain 10 gives 1.75 × 10 × 60 = 1050.
			output.text=((int)((pointsAddition+float.Parse(skillAddVal)+1)*opo.GoldGain*60)).ToString();
		}
		else if (opo.IronGain > 0)
		{
			icon.spriteName = "icon_iron";
			output.text=((int)((pointsAddition+float.Parse(skillAddVal)+1)*opo.IronGain*60)).ToString();
		}
		else if (opo.MagicGain > 0)
		{
			icon.spriteName = "icon_magic";
			output.text=((int)((pointsAddition+float.Parse(skillAddVal)+1)*opo.MagicGain*60)).ToString();
		}
		
		
		// The total shown leaves out the base 1 that the output figure includes.
		totalAddtion.text = string.Format("+{0:0%}",float.Parse(skillAddVal)+pointsAddition);
	}

	/// <summary>
	/// Rewrites the label with the remaining time every second while the helper has time left, then
	/// hides the helper row once it runs out.
	/// </summary>
	public IEnumerator UpdateoreHelper()
	{
		while (mBi.oreHelper.LeftTime () > 0) {
			oreHelperLabel.text = MMtool.TimeToString (mBi.oreHelper.LeftTime ());
			yield return new WaitForSeconds (1f);
		}
		leftOreHelper.SetActive (false);
		yield return null;
	}
	
}
