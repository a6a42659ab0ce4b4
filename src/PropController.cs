/*
 * Runs the item bag panel. Show builds a working list from every item definition, filling in owned
 * counts or placeholder text, then opens the panel; after 0.2 s one PropItemShow is created per
 * item and the first is selected. Selecting a tile calls UpdateCurPropState, which sets
 * curPropItemShow. OnUse sends that item to the server and applies the result locally. Closing
 * plays the animation in reverse and clears the tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class PropController : MonoBehaviour {

	public UIButton buttonClose;
	public UILabel labelName;
	public UILabel labelPropDescribe;
	public UIScrollBar uiScrollBar;
	public GameObject body;
	public GameObject uiGridObj;
	public GameObject buttonUseObj;
	public GameObject upArrow;
	public GameObject downArrow;
	public GameObject propItemPrefab;
	public GameObject blackBackground;
	public Animation animation; 
	public static PropController mIns;

	private UIGrid uiGrid;
	private UIButton buttonUse;
	private PropItemShow curPropItemShow;
	/// <summary>
	/// Both maps are keyed by ItemID: dictPropItem holds the counts and text shown, and
	/// dictPropItemShow holds each item's tile so a gained item's tile can be refreshed.
	/// </summary>
	private Dictionary<string, PropItem> dictPropItem = new Dictionary<string, PropItem>();
	private Dictionary<string, PropItemShow> dictPropItemShow = new Dictionary<string, PropItemShow>();
	/// <summary>
	/// Set for 2 s after each use so repeated taps are ignored.
	/// </summary>
	private bool isUseButtonOnClick = false;

	void Awake()
	{
		mIns = this;
	}

	void Start ()
	{
		buttonUse = buttonUseObj.GetComponent<UIButton>();
		uiGrid = uiGridObj.GetComponent<UIGrid>();
		EventDelegate.Add(buttonClose.onClick, OnClose);
		EventDelegate.Add(buttonUse.onClick, OnUse);
		EventDelegate.Add(uiScrollBar.onChange, OnScrollBarChang);
	}

	public void Show()
	{
		ClearChild();

		// 加载全部道具
		dictPropItem.Clear();
		dictPropItemShow.Clear();
		foreach (var i in LocalData.mIns.dictPropItem)
		{
			PropItem propItem = i.Value.GetCopy();
			if (LocalValue.mIns.dictPropItemValue.ContainsKey(propItem.ItemID))
			{
				// Owned items take the player's count; items not owned get -1 and placeholder name
				// and description, which PropItemShow displays with an empty count.
				propItem.ItemCount = LocalValue.mIns.dictPropItemValue[propItem.ItemID].ItemCount;
			}
			else
			{
				propItem.ItemCount = -1;
				propItem.ItemName = MLocalization.instance.Get("ui_item_10002");
				propItem.Description = MLocalization.instance.Get("ui_item_10003");
			}
			dictPropItem.Add(propItem.ItemID, propItem);
		}
		body.SetActive(true);
		blackBackground.SetActive(true);

		StartCoroutine(AnimationShow());
		StartCoroutine(DelayShow());
	}

	public IEnumerator AnimationShow()
	{
		yield return 1;
		animation["pubPanel"].speed = 1f;;
		animation.Play("pubPanel");
	}

	public void AnimationEndHide()
	{
		body.SetActive(false);
		blackBackground.SetActive(false);
		ClearChild();
	}

	void OnClose()
	{
		animation["pubPanel"].time = animation["pubPanel"].clip.length;
		animation["pubPanel"].speed = -1f;
		animation.Play("pubPanel");
		// Reverse play from the clip's end lasts the clip length, which is the value time still
		// holds for the Invoke delay.
		Invoke("AnimationEndHide", animation["pubPanel"].time);
	}

	IEnumerator DelayEnableUseButton()
	{
		isUseButtonOnClick = true;
		yield return new WaitForSeconds(2f);
		isUseButtonOnClick = false;
	}

	void OnUse()
	{
		if (isUseButtonOnClick)
		{
			return;
		}
		StartCoroutine(DelayEnableUseButton());

		Hashtable hashtable = new Hashtable();
		Dictionary<string,object> reqData=new Dictionary<string,object>();
		reqData.Add("userid",LocalValue.mIns.playerID);
		// Needs a selected item; curPropItemShow is set when the first tile is selected during
		// InitPropItemShow.
		reqData.Add("itemID",curPropItemShow.item.ItemID);
		string data=JsonWriter.Serialize(reqData);
		hashtable.Add ("data",data);
		WebServer.mIns.LoadDBCode ("item", "useItem", hashtable, (string val) => {
			Dictionary<string,object> output = JsonReader.Deserialize<Dictionary<string,object>>(val);
			// A reply carrying msgid is treated as an error and only shown as a dialog.
			if (output.ContainsKey ("msgid"))
			{
				string msgid = output["msgid"].ToString();
				DialogController.mIns.DialogControllerShow(msgid);
			}
			else
			{
				// The local list and the player's stored count both drop by one.
				dictPropItem[curPropItemShow.item.ItemID].ItemCount--;
				LocalValue.mIns.dictPropItemValue[curPropItemShow.item.ItemID].ItemCount--;

				AudioManager.mIns.PlaySound(ESoundName.sound_part015);
				// An ore-helper item gives each developed building of the item's resource type its
				// own copy of a helper. The helper holds the buff id, the buff's duration from the
				// buff table and the current real time. Other items pay out through MMtool.Bonus.
				if (MMtool.OreHelper(curPropItemShow.item.ItemID))
				{
					OreHelper helper = new OreHelper();
					helper.buffID = curPropItemShow.item.ItemBuffID.ToString();
					helper.buffTime = LocalData.mIns.buff.Find(p => p.BuffID.ToString() == helper.buffID).BuffTime;
					helper.recordTime = Time.realtimeSinceStartup;
					LocalValue.mIns.buildingInfo.FindAll(p => MMtool.BuildingDeveloped(p) && p.ResType == curPropItemShow.item.ResType).ForEach(delegate(BuildingInfo p)
					{
						p.oreHelper = helper.GetCopy();
					});
				}
				else
				{
					MMtool.Bonus(output);
				}
				if(output.ContainsKey("item"))
				{
					Dictionary<string,object> bag = output["item"] as Dictionary<string,object>;
					string id=bag["ItemID"].ToString();
					int num = int.Parse(bag["Num"].ToString());
					// An item returned by the use is added to its count, or replaces the -1 of an
					// item not owned, then is capped at the definition's ItemCount. For example, 2
					// plus 3 with a cap of 4 gives 4, and -1 with 3 gives 3. The real name and
					// description then replace any placeholders.
					if(dictPropItem.ContainsKey(id))
					{
						if(dictPropItem[id].ItemCount>=0)
						{
							dictPropItem[id].ItemCount+=num;
						}
						else
						{
							dictPropItem[id].ItemCount=num;
						}
						if (dictPropItem[id].ItemCount>LocalData.mIns.dictPropItem[id].ItemCount)
						{
							dictPropItem[id].ItemCount=LocalData.mIns.dictPropItem[id].ItemCount;
						}
						dictPropItem[id].ItemName=LocalData.mIns.dictPropItem[id].ItemName;
						dictPropItem[id].Description=LocalData.mIns.dictPropItem[id].Description;
						dictPropItemShow[id].UpdateDisplay();
					}
				}
				curPropItemShow.UpdateDisplay();
				// Hides the use button once the count reaches zero.
				if (dictPropItem[curPropItemShow.item.ItemID].ItemCount <= 0)
				{
					buttonUseObj.SetActive(false);
				}
			}
		});
	}

	void OnScrollBarChang()
	{
		if (uiScrollBar.value < 0.01f)
		{
			upArrow.SetActive(false);
			downArrow.SetActive(true);
		}
		else if (uiScrollBar.value > 0.99f)
		{
			upArrow.SetActive(true);
			downArrow.SetActive(false);
		}
		else
		{
			upArrow.SetActive(true);
			downArrow.SetActive(true);
		}
	}

	public void UpdateCurPropState(PropItemShow propItemShow)
	{
		curPropItemShow = propItemShow;
		if (dictPropItem.ContainsKey(curPropItemShow.item.ItemID))
		{
			labelName.text = curPropItemShow.item.ItemName;
			labelPropDescribe.text = curPropItemShow.item.Description;
			// The use button shows only for usable items with a positive count.
			buttonUseObj.SetActive(curPropItemShow.item.ItemUse && curPropItemShow.item.ItemCount > 0);
		}
	}

	private void ClearChild()
	{
		int len = uiGridObj.transform.childCount;
		for (int i = 0; i < len; i++) 
		{
			// DestroyImmediate removes the child at once, so index 0 is the next child each time;
			// the count is read once before the loop.
			uiGridObj.transform.GetChild(0).gameObject.SetActive(false);
			DestroyImmediate(uiGridObj.transform.GetChild(0).gameObject);
		}
	}

	void InitPropItemShow()
	{
		bool isFirst = true;
		foreach (var i in dictPropItem)
		{
			GameObject go = NGUITools.AddChild(uiGridObj, propItemPrefab);
			PropItemShow script = go.GetComponent<PropItemShow>();
			// Only the first tile is passed true, so it starts selected.
			script.Init(i.Value, isFirst);
			dictPropItemShow.Add(i.Value.ItemID, script);
			if (isFirst)
			{
				isFirst = false;
			}
		}
		uiGrid.repositionNow = true;
		uiScrollBar.value = 0;
	}

	IEnumerator DelayShow()
	{
		yield return new WaitForSeconds(0.2f);
		InitPropItemShow();
	}

	void GetDataFromNet()
	{
		Hashtable hashtable = new Hashtable();
		// This data is plain text in braces, not produced by JsonWriter like OnUse's request.
		string data = "{userid=" + LocalValue.mIns.playerID + "}";
		hashtable.Add("data", data);
		WebServer.mIns.LoadDBCode ("item", "getAll", hashtable, (string val) => {
			Dictionary<string,object>[] output = JsonReader.Deserialize<Dictionary<string,object>[]>(val);
			for (int i = 0; i < output.Length; i++)
			{
				// Entries missing ItemID or Quantity, or with an id not in the item definitions,
				// are skipped. The others index dictPropItem, so Show must have filled it first.
				if (output[i].ContainsKey ("ItemID") && output[i].ContainsKey ("Quantity") && LocalData.mIns.dictPropItem.ContainsKey (output[i]["ItemID"].ToString ()))
				{
					string id = output[i]["ItemID"].ToString ();
					dictPropItem[id].ItemCount = int.Parse (output[i]["Quantity"].ToString ());
					dictPropItem[id].ItemName = LocalData.mIns.dictPropItem[id].ItemName;
					dictPropItem[id].Description = LocalData.mIns.dictPropItem[id].Description;
				}
			}
			StartCoroutine(DelayShow());
		});
	}
}
