/*
 * Runs the recharge panel. Show plays the open animation and, after a short delay, fills the grid
 * with one PaymentItem per configured payment; the tab buttons swap between this list and the
 * pay-award list. A PaymentItem starts a purchase, which raises the static onPay event; the
 * plugin's result comes back to OnPayRecall, which asks the server to check the order and credits
 * money and diamonds on success. Award rows claim through RequestPayAward. Closing plays the
 * animation backwards and then clears both grids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class PaymentController : MonoBehaviour {

	/// <summary>
	/// Subscribers receive the amount, a product description and the payment's MoneyID as text.
	/// </summary>
	public delegate void PayHandler(float Money,string ProductInfo,string CPInfo);
	public static event PayHandler onPay;
	public static PaymentController mIns;

	public GameObject body;
	public GameObject background;
	public GameObject pfbPaymentItem;
	public GameObject pfbPayAwardItem;
	public GameObject goGridPayment;
	public GameObject goGridPayAward;
	public GameObject goScrollViewPayment;
	public GameObject goScrollViewPayAward;

	public UISprite uiSpriteBackground;
	public Color colorPayment;
	public Color colorPayAward;

	public UIGrid uiGridPayment;
	public UIGrid uiGridPayAward;
	public UIScrollBar uiScrollBarPayment;
	public UIScrollBar uiScrollBarPayAward;
	public UIButton uiButtonShow;
	public UIButton uiButtonPayment;
	public UIButton uiButtonPayAward;
	public UIButton uiButtonClose;
	public UILabel labelTotalMoney;
	public UILabel labelPayResult;

	public UISprite spriteTopArrow;
	public UISprite spriteBottomArrow;

	public new Animation animation;

	private int totalMoney;
	private Payment curPayment;
	/// <summary>
	/// Keeps Show from restarting the open animation while the panel is already up;
	/// AnimationEndHide resets it.
	/// </summary>
	private bool isShow = false;
	/// <summary>
	/// False from the start of an order check until the server answers; purchases are ignored
	/// meanwhile.
	/// </summary>
	private bool canPay = true;

	void Awake()
	{
		mIns = this;
	}

	void Start () {
		EventDelegate.Add(uiScrollBarPayment.onChange, OnScrollBarPaymentChange);
		EventDelegate.Add(uiScrollBarPayAward.onChange, OnScrollBarPayAwardChange);
		
		EventDelegate.Add(uiButtonClose.onClick, OnButtonClose);
		EventDelegate.Add(uiButtonShow.onClick, Show);
		EventDelegate.Add(uiButtonPayment.onClick, OnPayment);
		EventDelegate.Add(uiButtonPayAward.onClick, OnPayAward);
		// The plugin's pay result arrives in OnPayRecall.
		DownJoyPlugin.onPayResult += OnPayRecall;
		labelPayResult.text = string.Empty;
	}

	public void ShowDialog(Hashtable hashtable)
	{
		Show();
	}

	public void Show()
	{
		if(!isShow)
		{
			isShow = true;
			StartCoroutine(AnimationShow());
			StartCoroutine(DelayShow());
		}
	}

	public IEnumerator DelayShow()
	{
		// yield return 1 waits one frame before clearing stale rows; the 0.3 s wait then lets the
		// open animation run before the list is built.
		yield return 1;
		ClearChildOfPayment();
		yield return new WaitForSeconds(0.3f);
		background.SetActive(true);
		ShowPaymentList();
	}

	public IEnumerator AnimationShow()
	{
		yield return 1;
		body.SetActive(true);
		// Speed 1 plays the clip forward; OnButtonClose reuses the same clip with speed -1.
		animation["pubPanel"].speed = 1f;;
		animation.Play("pubPanel");
	}

	private void OnPayAward()
	{
		uiSpriteBackground.color = colorPayAward;
		ClearChildOfPayAward();
		goScrollViewPayment.SetActive(false);
		goScrollViewPayAward.SetActive(true);
		// One row is created per entry in the player's gift values; each row looks up its own
		// definition in PayAwardItem.Init.
		foreach (var i in LocalValue.mIns.dictGiftValue)
		{
			GameObject go = NGUITools.AddChild(goGridPayAward, pfbPayAwardItem);
			if (go != null)
			{
				PayAwardItem script = go.GetComponent<PayAwardItem>();
				if (script != null)
				{
					script.Init(i.Value);
				}
				go.SetActive(true);
			}
		}
		// repositionNow makes the grid lay out the new children on its next update, and value 0
		// scrolls back to the start.
		uiGridPayAward.repositionNow = true;
		uiScrollBarPayAward.value = 0;
	}

	private void OnPayment()
	{
		ClearChildOfPayment();
		ShowPaymentList();
	}

	private void ClearChildOfPayment()
	{
		// Destroy only takes effect at the end of the frame, so childCount stays fixed during the
		// loop and each index stays valid. SetActive(false) hides the rows at once, and
		// DetachChildren then takes them out of the grid so the next layout ignores them.
		for (int i = 0; i < goGridPayment.transform.childCount; i++)
		{
			goGridPayment.transform.GetChild(i).gameObject.SetActive(false);
			Destroy(goGridPayment.transform.GetChild(i).gameObject);
		}
		goGridPayment.transform.DetachChildren();
	}

	private void ClearChildOfPayAward()
	{
		for (int i = 0; i < goGridPayAward.transform.childCount; i++)
		{
			goGridPayAward.transform.GetChild(i).gameObject.SetActive(false);
			Destroy(goGridPayAward.transform.GetChild(i).gameObject);
		}
		goGridPayAward.transform.DetachChildren();
	}

	public void ShowPaymentList()
	{
		uiSpriteBackground.color = colorPayment;
		goScrollViewPayment.SetActive(true);
		goScrollViewPayAward.SetActive(false);
		for (int i = 0; i < LocalData.mIns.listPayment.Count; i++)
		{
			GameObject go = NGUITools.AddChild(goGridPayment, pfbPaymentItem);
			if (go != null)
			{
				PaymentItem script = go.GetComponent<PaymentItem>();
				if (script != null)
				{
					script.Init(LocalData.mIns.listPayment[i]);
				}
				go.SetActive(true);
			}
		}
		uiGridPayment.repositionNow = true;
		uiScrollBarPayment.value = 0;
	}
	
	public void OpenDownJoyPay(Payment payment,string ProductInfo,string CPInfo)
	{
		// While an order check is pending the call is dropped; with no onPay subscriber nothing
		// happens.
		if(canPay)
		{
			// Kept so the check callback knows which amounts to credit.
			curPayment = payment;
			if(onPay != null){
				onPay(payment.MonetaryAmount,ProductInfo,CPInfo);
			}
		}
	}
	
	void OnPayRecall(bool isSuccess,string msg)
	{
		if(isSuccess)
		{
			// On success msg is passed on as the order number.
			StartCoroutine(RequestPayCheck(msg));
		}
		else
		{
			DialogController.mIns.DialogControllerShow(10121);
		}
	}
	
	IEnumerator RequestPayCheck(string orderNo)
	{
		canPay = false;
		// Waits 3 s before asking the server to check the order.
		yield return new WaitForSeconds(3);

		Hashtable ht = new Hashtable ();
		ht.Add ("userid",LocalValue.mIns.playerID);
		ht.Add ("order",orderNo);
		WebServer.mIns.LoadDBCode ("pay", "check", ht, (string val) => {
			// canPay is restored as soon as any response arrives, before parsing, so a reply
			// without message or msgid still re-enables payment.
			canPay = true;
			Dictionary<string,object> dic=JsonReader.Deserialize<Dictionary<string,object>>(val);
			if(!dic.ContainsKey("message"))
				return;
			Dictionary<string,object> message = dic["message"] as Dictionary<string,object>;
			if(!message.ContainsKey("msgid"))
				return;
			string msgid = message["msgid"].ToString();
			// "200" is the success code; any other msgid is shown as a dialog.
			if(msgid != "200")
			{
				DialogController.mIns.DialogControllerShow(msgid);
			}
			else
			{
				AudioManager.mIns.PlaySound(ESoundName.sound_part015);
				DialogController.mIns.DialogControllerShow(10120);
				LocalValue.mIns.payMoney += curPayment.MonetaryAmount;
				// Adds the paid amount toward pay awards and passes both diamond counts together,
				// e.g. 60 diamonds plus 6 bonus diamonds gives 66 as the fourth argument.
				LocalValue.mIns.ReapAndPay(0, 0, 0, curPayment.DiamondsNum + curPayment.SDiamondsNum);
			}
		});
	}

	public void RequestPayAward(PayAwardItem payAwardItem)
	{
		Hashtable ht = new Hashtable ();
		ht.Add ("userid",LocalValue.mIns.playerID);
		// The gift's MoneyAmount is sent as the award id.
		ht.Add ("id",payAwardItem.giftValue.MoneyAmount);
		WebServer.mIns.LoadDBCode ("pay", "getBonus", ht, (string val) => {
			Dictionary<string,object> Message = JsonReader.Deserialize<Dictionary<string,object>>(val);
			Dictionary<string,object> message = Message["message"] as Dictionary<string,object>;
			// Only a msgid other than "200" counts as failure; a reply without msgid takes the
			// success path and reads the "bonus" object.
			if(message.ContainsKey("msgid") && !message["msgid"].ToString().Equals("200"))
			{
				string msgid = message["msgid"].ToString();
				DialogController.mIns.DialogControllerShow(msgid);
			}
			else
			{
				Dictionary<string,object> output = Message["bonus"] as Dictionary<string,object>;
				AudioManager.mIns.PlaySound(ESoundName.sound_part015);
				MMtool.Bonus(output);
				// Setting State 1 and refreshing the row disables its button.
				payAwardItem.giftValue.State = 1;
				payAwardItem.SetButtonState();
			}
		});
	}

	void GainPayAward(PayAwardItem payAwardItem, Dictionary<string, object> output)
	{
		if (output.ContainsKey ("items"))
		{
			IList list=output["items"] as IList;
			foreach(Dictionary<string,object> item in list)
			{
				string id=item["ItemID"].ToString();
				int num = int.Parse(item["Num"].ToString());
				MMtool.GainItem(id, num);
			}
		}
		MMtool.GainMonsters(output);
		payAwardItem.giftValue.State = 1;
		payAwardItem.SetButtonState();
	}

	private void OnButtonClose()
	{
		// Setting time to the clip's end and speed to -1 plays the open animation backwards. Time
		// still equals the clip length when it is passed to Invoke, so AnimationEndHide runs once
		// the reverse play ends.
		animation["pubPanel"].time = animation["pubPanel"].clip.length;
		animation["pubPanel"].speed = -1f;
		animation.Play("pubPanel");
		Invoke("AnimationEndHide", animation["pubPanel"].time);
	}

	public void AnimationEndHide()
	{
		ClearChildOfPayment();
		ClearChildOfPayAward();
		body.SetActive(false);
		body.transform.localScale = Vector3.one;
		background.SetActive(false);
		isShow = false;
	}

	private void OnScrollBarPaymentChange()
	{
		// With fewer than 7 payment rows both arrows hide. Values under 0.01 count as the top and
		// values over 0.99 as the bottom, so each end shows only the arrow toward the other end.
		if (goGridPayment.transform.childCount < 7)
		{
			spriteTopArrow.enabled = false;
			spriteBottomArrow.enabled = false;
			return;
		}
		if (uiScrollBarPayment.value < 0.01)
		{
			spriteTopArrow.enabled = false;
			spriteBottomArrow.enabled = true;
		}
		else if (uiScrollBarPayment.value > 0.99)
		{
			spriteTopArrow.enabled = true;
			spriteBottomArrow.enabled = false;
		}
		else
		{
			spriteTopArrow.enabled = true;
			spriteBottomArrow.enabled = true;
		}
	}

	private void OnScrollBarPayAwardChange()
	{
		// Works as for the payment list, but the award list hides both arrows below 5 rows.
		if (goGridPayAward.transform.childCount < 5)
		{
			spriteTopArrow.enabled = false;
			spriteBottomArrow.enabled = false;
			return;
		}
		if (uiScrollBarPayAward.value < 0.01)
		{
			spriteTopArrow.enabled = false;
			spriteBottomArrow.enabled = true;
		}
		else if (uiScrollBarPayAward.value > 0.99)
		{
			spriteTopArrow.enabled = true;
			spriteBottomArrow.enabled = false;
		}
		else
		{
			spriteTopArrow.enabled = true;
			spriteBottomArrow.enabled = true;
		}
	}
}
