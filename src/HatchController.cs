/*
 * Drives the hatch upgrade panel, which shows one of three views for the current egg record: ready
 * to upgrade (cost and cooldown), upgrading (live countdown) or full level. Show stores the egg in
 * LocalEgg, and Init picks the view. Hatach sends "build/update", charges the cost, stamps the
 * start time and switches to AfterUpgrade. That starts a once-a-second UpdateTime, which asks the
 * server to "finish" when the countdown reaches zero. FastHatch asks for gem confirmation, and
 * SpeedUpCallBack sends "fastFinish". Both finish paths replace LocalEgg with the next-level
 * record, then redraw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class HatchController: BaseAnimation
{
	public UILabel rate;
	public UISlider uiSlider;

	public UILabel title;
	public UISprite icon;
	public UILabel diaryTitle;
	public UILabel diaryDes;

	public GameObject beforeUpgrade;
	public GameObject afterUpgrade;
	public GameObject eggFullLevel;


	private BuildingInfo localEgg;
	/// <summary>
	/// Every assignment, including the whole-record swaps after a finish, also writes the egg to
	/// LocalValue.mIns.HatchBuildComp.childBuildIf. Assigning localEgg directly would leave that
	/// copy behind.
	/// </summary>
	public BuildingInfo LocalEgg
	{
		get
		{
			return localEgg;
		}
		set
		{
			localEgg = value;
			LocalValue.mIns.HatchBuildComp.childBuildIf = value;
		}
	}
	public UILabel hatchCount;
	public UILabel hatchCd;
	public UILabel hatchMoney;
	public UISprite moneyIcon;
	public UISprite HatchButtonSprite;
	public UILabel afterHatchCount;
	public UILabel afterHatchCd;

	//button
	public GameObject upGrade;
	public GameObject speedUp;
	public GameObject back;

	public void Show(BuildingInfo bi)
	{
		// Set before Init so that later callbacks (UpdateTime, Hatach, FastHatch) work on this
		// same egg.
		LocalEgg = bi;
		ShowActive();
		Init(bi);
	}

	public void Init(BuildingInfo egg)
	{
		// BuildingRequire of -1 marks a record with no next level; a null egg also falls through
		// to the full-level view.
		if (egg != null && egg.BuildingRequire != -1)
		{
			BuildingInfo hatch = LocalValue.mIns.Hatch;
			title.text = MLocalization.instance.Get(hatch.BuildingName) + string.Format(MLocalization.instance.Get("ui_select_10001"), hatch.BuildingLevel);
			icon.spriteName = hatch.Icon;
			// A positive remaining time means an upgrade is still running, so the countdown view
			// is shown instead of the cost view.
			if (isUpgrading(egg) <= 0)
				BeforeUpgrade(egg);
			else
				AfterUpgrade(egg);

		} else
		{
			EggFullLevel();
		}

	}


	public void Hide()
	{
		ShowInactive();
	}

	public float isUpgrading(BuildingInfo egg)
	{
		// Remaining seconds equal the stored remaining time minus the seconds elapsed since the
		// recorded start. Example: 600 remaining, recorded at 100, now 250, gives 600 - 150 = 450.
		return (egg.RemainUpgradeTime - (Time.realtimeSinceStartup - egg.recodUpgradeTime));
	}


	public void BeforeUpgrade(BuildingInfo egg)
	{
		eggFullLevel.SetActive(false);
		beforeUpgrade.SetActive(true);
		afterUpgrade.SetActive(false);
		hatchCount.text = MLocalization.instance.Get("ui_lair_" + egg.BuildingID);
		HatchButtonSprite.spriteName = "button_common2";
		diaryTitle.text = MLocalization.instance.Get(egg.BuildingName);
		diaryDes.text = MLocalization.instance.Get(egg.Description);
		//get cd
		hatchCd.text = MMtool.TimeToString(egg.CDtime);

		// Gold is checked first, so an egg priced in both gold and spring shows only the gold
		// cost.
		if (egg.GoldRequire > 0)
		{
			moneyIcon.spriteName = "icon_gaingold";
			hatchMoney.text = (egg.GoldRequire).ToString();
			// If the player can't afford it, the button takes the other sprite; Hatach applies the
			// same test before sending anything.
			if (egg.GoldRequire > LocalValue.mIns.gold)
				HatchButtonSprite.spriteName = "button_common4";

		} else if (egg.SpringRequire > 0)
		{
			moneyIcon.spriteName = "icon_gainmagic";
			hatchMoney.text = (egg.SpringRequire).ToString();
			if (egg.SpringRequire > LocalValue.mIns.spring)
				HatchButtonSprite.spriteName = "button_common4";

		} else
		{
			// Reached only when neither cost is positive.
			hatchMoney.text = "error";
			HatchButtonSprite.spriteName = "button_common4";
		}
		// Progress is (level - 1) / (max level - 1), where the max is the DragonEgg record whose
		// BuildingRequire is -1. Example: level 3 of 5 gives 2/4 = 0.5, and the label shows 50
		// percent.
		uiSlider.value = ((float)(egg.BuildingLevel - 1)) / (LocalData.mIns.buildingInfoList.Find(p => p.BuildingRequire == -1 && p.BuildingType == (int)CompBuildingType.DragonEgg).getCopy().BuildingLevel - 1);
		rate.text = string.Format("{0:P0}", uiSlider.value);
	}

	public void AfterUpgrade(BuildingInfo egg)
	{
		diaryTitle.text = MLocalization.instance.Get(egg.BuildingName);
		diaryDes.text = MLocalization.instance.Get(egg.Description);
		eggFullLevel.SetActive(false);
		beforeUpgrade.SetActive(false);
		afterUpgrade.SetActive(true);
		uiSlider.value = ((float)(egg.BuildingLevel - 1)) / (LocalData.mIns.buildingInfoList.Find(p => p.BuildingRequire == -1 && p.BuildingType == (int)CompBuildingType.DragonEgg).getCopy().BuildingLevel - 1);
		rate.text = string.Format("{0:P0}", uiSlider.value);

		afterHatchCount.text = MLocalization.instance.Get("ui_lair_" + egg.BuildingID);

		// Starts immediately (delay 0), then ticks every second until UpdateTime cancels it.
		InvokeRepeating("UpdateTime", 0f, 1f);
	}



	public void UpdateTime()
	{
		if (isUpgrading(LocalEgg) > 0)
			afterHatchCd.text = MMtool.TimeToString(isUpgrading(LocalEgg));
		else
		{
			// Cancelled before the request so that later ticks cannot send another finish while
			// this one is pending.
			CancelInvoke("UpdateTime");
			Hashtable hashtable = new Hashtable();
			hashtable.Add("userid", LocalValue.mIns.playerID);
			hashtable.Add("id", LocalEgg.buildID);

			WebServer.mIns.LoadDBCode("build", "finish", hashtable, (string val) =>
					{
						Dictionary<string, object> reply = JsonReader.Deserialize<Dictionary<string, object>>(val);
						if (reply.ContainsKey("msgid"))
						{
							string msgid = reply["msgid"].ToString();
							// Any code other than "200" only shows the matching dialog and leaves
							// the egg as it was.
							if (msgid != "200")
							{
								DialogController.mIns.DialogControllerShow(msgid);
							} else
							{
								// The next level is the record whose BuildingID equals the current
								// BuildingRequire; it keeps this egg's buildID so later requests
								// address the same building.
								BuildingInfo rb = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == LocalEgg.BuildingRequire).getCopy();
								rb.buildID = LocalEgg.buildID;
								LocalEgg = rb;
								LocalEgg.RemainUpgradeTime = 0;
								LocalEgg.recodUpgradeTime = 0;
								// If the new record has no next level itself, the panel moves to
								// the full-level view.
								if (LocalEgg.BuildingRequire == -1)
								{
									EggFullLevel();
								} else
								{
									BeforeUpgrade(LocalEgg);
								}
							}
						} else if (reply.ContainsKey("Time"))
						{
							// A "Time" reply overwrites the stored remaining time with the
							// server's figure, counted from now, and the countdown runs again.
							LocalEgg.RemainUpgradeTime = (int)reply["Time"];
							LocalEgg.recodUpgradeTime = (int)Time.realtimeSinceStartup;
							InvokeRepeating("UpdateTime", 0f, 1f);
						}
					});




		}
	}

	public void FastHatch()
	{
		// The gem price comes from DiamonCost of the time left (isUpgrading); the dialog shows that
		// price, and confirming it calls SpeedUpCallBack.
		if (LocalValue.mIns.GemCanBuyWithDialog(LocalValue.mIns.DiamonCost((int)isUpgrading(LocalEgg))))
			DialogController.mIns.DialogControllerShow(10015, SpeedUpCallBack, null, null, LocalValue.mIns.DiamonCost((int)isUpgrading(LocalEgg)), ItemType.Gem);
	}

	public void EggFullLevel()
	{
		// The full-level view always describes the max-level record rather than LocalEgg.
		BuildingInfo hatch = LocalData.mIns.buildingInfoList.Find(p => p.BuildingRequire == -1 && p.BuildingType == (int)CompBuildingType.DragonEgg).getCopy();
		diaryTitle.text = MLocalization.instance.Get(hatch.BuildingName);
		diaryDes.text = MLocalization.instance.Get(hatch.Description);

		eggFullLevel.SetActive(true);

		beforeUpgrade.SetActive(false);
		afterUpgrade.SetActive(false);
		// Both numerator and denominator come from the max record, so with max level 5 this is 4/4
		// = 1, shown as 100 percent.
		uiSlider.value = ((float)(hatch.BuildingLevel - 1)) / (LocalData.mIns.buildingInfoList.Find(p => p.BuildingRequire == -1 && p.BuildingType == (int)CompBuildingType.DragonEgg).BuildingLevel - 1);
		rate.text = string.Format("{0:P0}", uiSlider.value);
	}



	public void SpeedUpCallBack(Hashtable hashtable)
	{
		// Stops the countdown so it cannot send its own finish request alongside fastFinish; a
		// refused fastFinish starts it again.
		CancelInvoke("UpdateTime");

		Hashtable ParamsTable = new Hashtable();
		ParamsTable.Add("userid", LocalValue.mIns.playerID);
		ParamsTable.Add("id", LocalEgg.buildID);
		ParamsTable.Add("diamond", LocalValue.mIns.DiamonCost((int)isUpgrading(LocalEgg)));

		WebServer.mIns.LoadDBCode("build", "fastFinish", ParamsTable, (string val) =>
				{
					Dictionary<string, object> reply = JsonReader.Deserialize<Dictionary<string, object>>(val);
					if (reply.ContainsKey("msgid"))
					{
						string msgid = reply["msgid"].ToString();
						if (msgid != "200")
						{
							DialogController.mIns.DialogControllerShow(msgid);
							InvokeRepeating("UpdateTime", 0f, 1f);
						} else
						{
							// Charged before LocalEgg is replaced, so the gem cost is taken from
							// the upgrading egg's remaining time and not from the next-level
							// record.
							LocalValue.mIns.ReapAndPay(0, 0, 0, -LocalValue.mIns.DiamonCost((int)isUpgrading(LocalEgg)));
							BuildingInfo rb = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == LocalEgg.BuildingRequire).getCopy();
							rb.buildID = LocalEgg.buildID;
							LocalEgg = rb;
							LocalEgg.RemainUpgradeTime = 0;
							LocalEgg.recodUpgradeTime = 0;
							if (LocalEgg.BuildingRequire == -1)
							{
								EggFullLevel();
							} else
							{
								BeforeUpgrade(LocalEgg);
							}
						}
					}
				});
	}

	public void Hatach()
	{


		// Stays true when neither cost is positive, so such an egg is sent without a resource
		// check.
		bool tobeHatch = true;
		if (LocalEgg.GoldRequire > 0)
		{
			if (LocalEgg.GoldRequire > LocalValue.mIns.gold)
			{
				tobeHatch = false;

			}
		} else if (LocalEgg.SpringRequire > 0)
		{
			if (LocalEgg.SpringRequire > LocalValue.mIns.spring)
			{
				tobeHatch = false;
			}
		}
		if (tobeHatch)
		{

			Hashtable ParamsTable = new Hashtable();
			ParamsTable.Add("userid", LocalValue.mIns.playerID);
			ParamsTable.Add("id", LocalEgg.buildID);

			WebServer.mIns.LoadDBCode("build", "update", ParamsTable, (string val) =>
					{
						Dictionary<string, object> reply = JsonReader.Deserialize<Dictionary<string, object>>(val);
						if (reply.ContainsKey("msgid"))
						{
							string msgid = reply["msgid"].ToString();
							if (msgid != "200")
							{
								DialogController.mIns.DialogControllerShow(msgid);
							} else
							{
								// The negative first and third arguments deduct the gold and
								// spring costs.
								LocalValue.mIns.ReapAndPay(-LocalEgg.GoldRequire, 0, -LocalEgg.SpringRequire, 0);
								LocalEgg.RemainUpgradeTime = LocalEgg.CDtime;
								// The start time is stored as whole seconds; isUpgrading measures
								// elapsed time against it. Example: CDtime 300 stamped at 42 gives
								// 300 remaining at 42 and 0 at 342.
								LocalEgg.recodUpgradeTime = (int)Time.realtimeSinceStartup;
								AfterUpgrade(LocalEgg);
							}
						}
					});
		}
	}
}
