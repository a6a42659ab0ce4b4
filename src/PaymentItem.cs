/*
 * Shows one purchase option with its price, diamond counts and icon. On Android it hands its
 * Payment to PaymentController to start paying.
 */
using UnityEngine;

public class PaymentItem : MonoBehaviour {

	public UIButton uiButtonPayment;
	public UISprite uiSpriteDiamond;
	public UISprite uiSpriteBackLight;
	public UILabel uiLabelSDiamondsNum;
	public UILabel uiLabelDiamondsNum;
	public UILabel uiLabelMonetaryAmount;

	private Payment payment;
	
	void Start () {
		EventDelegate.Add(uiButtonPayment.onClick, OnPayment);
	}

	public void Init(Payment _payment)
	{
		payment = _payment;
		uiLabelMonetaryAmount.text = MLocalization.instance.Get("ui_chongzhi_10002") + payment.MonetaryAmount.ToString();
		uiLabelDiamondsNum.text = payment.DiamondsNum.ToString();
		// The bonus-diamond label is a localized prefix, the count and a localized suffix.
		uiLabelSDiamondsNum.text = MLocalization.instance.Get("ui_chongzhi_10003") + payment.SDiamondsNum.ToString() + MLocalization.instance.Get("info_title_10021");
		uiSpriteDiamond.spriteName = payment.PictureID;
		// Sizes the sprite to the icon chosen by PictureID.
		uiSpriteDiamond.MakePixelPerfect();
	}
	
	public void OnPayment()
	{
		// Clicks on other platforms do nothing; the localized title goes as product info and
		// MoneyID as text in the last argument.
		if(Application.platform == RuntimePlatform.Android)
		{
			PaymentController.mIns.OpenDownJoyPay(payment, MLocalization.instance.Get("info_title_10021"), payment.MoneyID.ToString());
		}
	}
}
