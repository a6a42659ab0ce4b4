/*
 * Runs the hero summoning panel, which has one gold summon with a cooldown and one gem summon.
 * Init reads the prices and the cooldown length from config and hooks the panel to the uiMutex
 * toggle: switching it on calls Show and switching it off calls Hide. Both summon buttons post a
 * request to the server. On success the reply creates a RoleValue, which is added to
 * LocalValue.mIns.roleValue, and pubSummonSuccesed plays the reveal. The gold cooldown lives in
 * LocalValue as a duration plus a start timestamp, and CDLeft and PubTime both read it from there.
 */
using UnityEngine;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

public class HeroPub : MonoBehaviour 
{
	public UIToggle uiMutex;
	public GameObject leftCardRoot;
	public GameObject CenterCardRoot;
	public Animation animation;
	public PubSummonSuccesedController pubSummonSuccesed;
	public UILabel goldNeed;
	public UILabel DiaNeed;
	public UIButton uiButtonGold;
	public UIButton uiButtonDiamond;
	public UISprite spriteButtonGold;
	public UISprite spriteButtonDiamond;
	public UISprite spriteBack;
	public PubTime[] pubTime;
	private int heroDiaPrice;
	private int heroGoldPrice;
	private float CDTime;

	#region 继承函数
	private bool isGoldToMeet;
	private bool isDiamondToMeet;
	/// <summary>
	/// Waits 0.1 s, then greys out the gold button and turns its price red if the player's gold is
	/// below the price. Otherwise it restores the white price and the enabled button.
	/// </summary>
	private IEnumerator CanGoldToMeet()
	{
		yield return new WaitForSeconds(0.1f);
		if(LocalValue.mIns.gold < heroGoldPrice)
		{
			goldNeed.color = Color.red;
			uiButtonGold.enabled = false;
			spriteButtonGold.spriteName = "button_common4";
		}
		else
		{
			goldNeed.color = Color.white;
			uiButtonGold.enabled = true;
			spriteButtonGold.spriteName = "button_common2";
		}
	}
	/// <summary>
	/// Does the same check as CanGoldToMeet, but against gems and the diamond price.
	/// </summary>
	private IEnumerator CanDiamondToMeet()
	{
		yield return new WaitForSeconds(0.1f);
		if(LocalValue.mIns.gem < heroDiaPrice)
		{
			DiaNeed.color = Color.red;
			uiButtonDiamond.enabled = false;
			spriteButtonDiamond.spriteName = "button_common4";
		}
		else
		{
			DiaNeed.color = Color.white;
			uiButtonDiamond.enabled = true;
			spriteButtonDiamond.spriteName = "button_common6";
		}
	}
	#endregion

	#region 其他函数

	public void Init()
	{
		// These values must be loaded before either summon runs, because both summons and the
		// cooldown read them. PubSummonSuccesedController.Start calls this method.
		heroDiaPrice = (int)LocalData.mIns.configTransform ["herozs"];
		heroGoldPrice = (int)LocalData.mIns.configTransform ["heromoney"];
		// The cooldown is in seconds, since CDLeft measures it against Time.realtimeSinceStartup.
		CDTime = (int)LocalData.mIns.configTransform ["herotime"];
		goldNeed.text = heroGoldPrice.ToString ();
		DiaNeed.text = heroDiaPrice.ToString ();
		// Lets the toggle be switched fully off, so that UIMutex can reach its Hide branch.
		uiMutex.optionCanBeNone = true;
		spriteBack.enabled = false;
		EventDelegate.Add (uiMutex.onChange, UIMutex);
	}

	public void Show()
	{
		gameObject.SetActive (true);
		pubTime [0].Show();
		CoverSceneMange.mIns.ExecuteOppositeDelegate(gameObject);
		StartCoroutine("AnimationShow");
		spriteBack.enabled = true;
	}

	public void Hide()
	{
		// Plays the open clip backwards from its last frame. After one clip length,
		// AnimationEndHide deactivates the panel; for a 0.5 s clip that happens 0.5 s later.
		animation ["pubPanel"].time = animation ["pubPanel"].clip.length;
		animation ["pubPanel"].speed = -1;
		animation.Play ("pubPanel");
		Invoke("AnimationEndHide", animation ["pubPanel"].time);
	}

	public IEnumerator AnimationShow()
	{
		// Waits one frame after Show activated the object before playing the clip forward.
		yield return 1;
		animation["pubPanel"].speed = 1;
		animation.Play("pubPanel");
	}

	public void AnimationEndHide()
	{
		gameObject.SetActive(false);
		spriteBack.enabled = false;
	}

	public void DiaSummon()
	{
		// When the roster is already at the HeroNum limit, dialog 10125 is shown instead of
		// sending any request.
		if(LocalValue.mIns.roleValue.Count >= LocalData.mIns.config.HeroNum)
		{
			DialogController.mIns.DialogControllerShow (10125, null, null, null, 0, ItemType.Gem);
		}
		else if(LocalValue.mIns.GemCanBuyWithDialog(heroDiaPrice))
		{
			Hashtable ht = new Hashtable();
			ht.Add("userid", LocalValue.mIns.playerID);
			WebServer.mIns.LoadDBCode("hero", "buyByDia", ht, delegate(string val) {
				Dictionary<string, object> jd = JsonReader.Deserialize<Dictionary<string, object>>(val);
				// An error reply carries msgid, which is shown as a dialog. A success reply
				// carries OwnID and HeroID.
				if(jd.ContainsKey("msgid"))
				{
					string id = jd["msgid"].ToString();
					DialogController.mIns.DialogControllerShow (id, null, null, null, 0, ItemType.Gem);
					
				}
				else if(jd.ContainsKey("OwnID"))
				{
					CenterCardRoot.SetActive(false);
					// The negative last argument deducts the gem price locally.
					StartCoroutine(LocalValue.mIns.ReapAndPay(false, gameObject.transform.localPosition, 0, 0, 0, -heroDiaPrice));
					RoleValue rv = new RoleValue();
					rv.ID = jd["OwnID"].ToString();
					rv.TypeID = int.Parse(jd["HeroID"].ToString());
					// GetPosition runs before Add, so the new hero is not counted yet.
					rv.Position = GetPosition();
					LocalValue.mIns.roleValue.Add (rv);
					Role r = LocalData.mIns.role.Find (p=>p.RoleID == rv.TypeID).getCopy();
					// A new hero starts with its vitality at the template's RoleSpMax.
					rv.Vitality = r.RoleSpMax;
					pubSummonSuccesed.Show(r, "pubCenter");
				}
			});
		}
	}

	public void GoldSummon()
	{
		if(LocalValue.mIns.roleValue.Count >= LocalData.mIns.config.HeroNum)
		{
			DialogController.mIns.DialogControllerShow (10125, null, null, null, 0, ItemType.Gem);
		}
		else if(CDLeft() <= 0)
		{
			if(LocalValue.mIns.GoldCanBuy(heroGoldPrice))
			{
				Hashtable ht = new Hashtable();
				ht.Add("userid", LocalValue.mIns.playerID);
				WebServer.mIns.LoadDBCode("hero", "buyByGold", ht, delegate(string val) {
					Dictionary<string, object> jd = JsonReader.Deserialize<Dictionary<string, object>>(val);
					if(jd.ContainsKey("msgid"))
					{
						string id = jd["msgid"].ToString();
						DialogController.mIns.DialogControllerShow (id, null, null, null, 0, ItemType.Gem);
					}
					else if(jd.ContainsKey("OwnID"))
					{
						leftCardRoot.SetActive(false);
						// Deducts the gold price locally, through the first amount argument.
						StartCoroutine(LocalValue.mIns.ReapAndPay(false, gameObject.transform.localPosition, -heroGoldPrice, 0, 0, 0));
						RoleValue rv = new RoleValue();
						rv.ID = jd["OwnID"].ToString();
						rv.TypeID = int.Parse(jd["HeroID"].ToString());
						rv.Position = GetPosition();
						LocalValue.mIns.roleValue.Add (rv);
						Role r = LocalData.mIns.role.Find (p=>p.RoleID == rv.TypeID).getCopy();
						rv.Vitality = r.RoleSpMax;
						pubSummonSuccesed.Show(r, "pubLeft");
						// Restarts the cooldown by storing its full length and the current real
						// time. pubTime[0] then counts it down.
						LocalValue.mIns.HeroLeftTime = CDTime;
						LocalValue.mIns.recordHeroLeftTime = Time.realtimeSinceStartup;
						pubTime [0].Show();
						if(LocalValue.mIns.guideState == GuideState.Guide)
						{
							MissionManager.mIns.Trigger (ConditionType.ServerBack, "1003");
						}
					}
				});
			}
			else
			{
				DialogController.mIns.DialogControllerShow (10011, null, null, null, 0, ItemType.Gem);
			}
		}
	}

	/// <summary>
	/// Returns one more than the number of heroes whose IsInArray is false. With 3 such heroes the
	/// result is 4.
	/// </summary>
	public int GetPosition()
	{
		int a = 1;
		List<RoleValue> list = LocalValue.mIns.roleValue.FindAll (p=>p.IsInArray==false);
		a = list.Count + 1;
		return a;
	}

	/// <summary>
	/// Returns the seconds left on the gold cooldown, and the value goes negative once it has run
	/// out. For example, a length of 600 recorded at time 100 and read at time 250 gives 600 - 150
	/// = 450.
	/// </summary>
	public float CDLeft()
	{
		return LocalValue.mIns.HeroLeftTime - (Time.realtimeSinceStartup - LocalValue.mIns.recordHeroLeftTime);
	}

	#endregion

	/// <summary>
	/// This is the toggle's onChange handler, registered in Init.
	/// </summary>
	public void UIMutex()
	{
		if(!uiMutex.value)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	public void Close()
	{
		// Setting the toggle to false fires onChange, which then hides the panel through UIMutex.
		uiMutex.value = false;
	}
}
