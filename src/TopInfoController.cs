/*
 * Drives a top info bar: a shield countdown label, a grid of farmer-disappear entries, and gold
 * additions. Start, ShiledTimePass and AddShiledTime share one repeating once-a-second invoke.
 * That invoke reads LocalValue's shield timer, and when no time is left it cancels itself and
 * shows a fixed localized text.
 */
using UnityEngine;
using System.Collections;
using System;
public class TopInfoController : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so other scripts can use it from their Start on.
	/// </summary>
	public static TopInfoController mIns;

	public GameObject body;

	private TimeSpan farmerTime;

	public UIGrid uigrid;
	public FarmerDisappearShow farmerDisappearShowPre;

	public UIButton buttonBuyShiled;
	public UILabel labelShiledTime;

	public int teste = 20;

	void Awake()
	{
		mIns = this;
	}

	// Use this for initialization
	void Start () {
		EventDelegate.Add(buttonBuyShiled.onClick,OnBuyShiledClick);
		if(LocalValue.mIns.shiledTimer.LeftProtectTime() > 0)
		{
			InvokeRepeating("ShiledTimePass",0,1);
		}
		else
		{			
			labelShiledTime.text = MLocalization.instance.Get("protectBuy_10005");
		}
	}

	void ShiledTimePass()
	{
		if(LocalValue.mIns.shiledTimer.LeftProtectTime() > 0)
		{
			float _leftTime = LocalValue.mIns.shiledTimer.LeftProtectTime();
			TimeSpan timeSpan = TimeSpan.FromSeconds (_leftTime);
			labelShiledTime.text = GetTimeString(timeSpan);

		}
		else
		{
			CancelInvoke("ShiledTimePass");
			labelShiledTime.text = MLocalization.instance.Get("protectBuy_10005");
		}
	}

	/// <summary>
	/// Shows at most the two largest units. 90061 s (1 d 1 h 1 m 1 s) gives days and hours, and
	/// 3725 s gives hours 1 and minutes 2. A span under one whole second returns an empty string.
	/// </summary>
	public  static string GetTimeString(TimeSpan ts){
		string str = string.Empty;
		//day
		if(ts.Days > 0)
		{
			if(ts.Hours == 0)
			{
				str = string.Format(MLocalization.instance.Get("protectBuy_10010"),ts.Days);				
			}
			else
			{
				str = string.Format(MLocalization.instance.Get("protectBuy_10004"),ts.Days,ts.Hours);
			}
		}
		else if(ts.Days == 0 && ts.Hours > 0)
		{
			str = string.Format(MLocalization.instance.Get("protectBuy_10006"),ts.Hours,ts.Minutes);
		}
		else if(ts.Hours == 0 && ts.Minutes > 0)
		{
			str = string.Format(MLocalization.instance.Get("protectBuy_10007"),ts.Minutes,ts.Seconds);
		}
		else if(ts.Minutes == 0 && ts.Seconds > 0)
		{
			str = string.Format(MLocalization.instance.Get("protectBuy_10008"),ts.Seconds);
		}

		return str;

	}

	/// <summary>
	/// Cancels first, so restarting never leaves two repeating invokes. It restarts even if the
	/// countdown had already expired.
	/// </summary>
	public void AddShiledTime(float t)
	{
		CancelInvoke("ShiledTimePass");
		LocalValue.mIns.shiledTimer.leftTime += t;
		InvokeRepeating("ShiledTimePass",0,1);
	}

	void OnBuyShiledClick()
	{
		ShiledController.mIns.Show();
	}

	public void Show()
	{
		body.SetActive(true);
	}

	public void Hide()
	{
		body.SetActive(false);
	}

	public void FarmerDisappear(float _time)
	{
		FarmerDisappearShow disappearShow = Instantiate(farmerDisappearShowPre) as FarmerDisappearShow;
		disappearShow.FarmerDisappear(_time);
		disappearShow.transform.parent = uigrid.transform;
		// Resets local scale to 1 after parenting the new entry under the grid.
		disappearShow.transform.localScale = new Vector3(1,1,1);

		RePositionFarmerDisappear();
	}		

	public void RePositionFarmerDisappear()
	{
		StartCoroutine(YiledReposition());
	}

	/// <summary>
	/// Yielding a number waits one frame, so the grid repositions after the new child has been
	/// parented.
	/// </summary>
	IEnumerator YiledReposition()
	{
		yield return 1;
		uigrid.repositionNow = true;
	}

	public void DigGoldAdd(int _count)
	{
		LocalValue.mIns.gold += _count;
	}
}
