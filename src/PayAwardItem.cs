/*
 * Shows one pay-award row for a GiftValue. Init finds the matching Gift definition by MoneyAmount,
 * sets the localized title and calls SetButtonState. PaymentController calls SetButtonState again
 * after a successful claim. The button sends the row to PaymentController.RequestPayAward.
 */
using UnityEngine;

public class PayAwardItem : MonoBehaviour {

	public UIButton uiButtonPayAward;
	public UISprite uiSpritePayAward;
	public UILabel uiLabelPayAward;
	public UILabel uiLabelTitle;

	public Gift gift;
	public GiftValue giftValue;

	// Use this for initialization
	void Start () {
		EventDelegate.Add(uiButtonPayAward.onClick, OnPayAward);
	}

	public void Init(GiftValue _giftValue)
	{
		giftValue = _giftValue;
		// The lookup is by MoneyAmount; with no match gift stays null, the title is left as it is
		// and SetButtonState does nothing.
		gift = LocalData.mIns.listGift.Find(p => p.MoneyAmount == giftValue.MoneyAmount);
		if (gift != null)
		{
			uiLabelTitle.text = MLocalization.instance.Get(gift.TextID);
		}
		SetButtonState();
	}

	public void SetButtonState()
	{
		if (gift == null)
			return;

		// State 1 marks a claimed award: the sprite is hidden and both the button and its collider
		// are disabled, so the row takes no clicks. States other than 0 and 1 change nothing.
		if (giftValue.State == 1)
		{
			uiSpritePayAward.spriteName = "button_common7";
			uiSpritePayAward.color = new Color32(244, 240, 204, 255);
			uiSpritePayAward.enabled = false;
			uiLabelPayAward.text = MLocalization.instance.Get("ui_chongzhi_10007");
			uiLabelPayAward.color = new Color32(153, 102, 51, 255);
			uiLabelPayAward.effectStyle = UILabel.Effect.None;
			uiButtonPayAward.enabled = false;
			uiButtonPayAward.collider.enabled = false;
		}
		else if (giftValue.State == 0)
		{
			// An award is claimable only once the total paid reaches the gift's amount, e.g.
			// payMoney 50 against MoneyAmount 100 leaves the button disabled with the 10006 text.
			if (LocalValue.mIns.payMoney < gift.MoneyAmount)
			{
				uiSpritePayAward.spriteName = "button_common7";
				uiSpritePayAward.color = new Color32(244, 240, 204, 255);
				uiLabelPayAward.text = MLocalization.instance.Get("ui_chongzhi_10006");
				uiLabelPayAward.color = new Color32(153, 102, 51, 255);
				uiLabelPayAward.effectStyle = UILabel.Effect.None;
				uiButtonPayAward.enabled = false;
			}
			else
			{
				uiSpritePayAward.spriteName = "button_common5";
				uiSpritePayAward.color = new Color32(255, 255, 255, 255);
				uiLabelPayAward.text = MLocalization.instance.Get("ui_chongzhi_10005");
				uiLabelPayAward.color = new Color32(255, 255, 255, 255);
				uiLabelPayAward.effectStyle = UILabel.Effect.Shadow;
				uiButtonPayAward.enabled = true;
			}
		}
	}

	public void OnPayAward()
	{
		PaymentController.mIns.RequestPayAward(this);
	}
}
