/*
 * Draws the countdown for the gold summon. Show polls UpdateCD every 0.1 s, and the fill equals
 * the time left divided by the full cooldown, so 300 of 600 gives 0.5. When the countdown reaches
 * zero, polling stops, the button sprite is set by affordability, and the timer hides itself.
 */
using UnityEngine;

public class PubTime : MonoBehaviour 
{
	public HeroPub heroPub;
	public UILabel time;
	public UISprite cd;
	public UISprite buttonSprite;
	private float CDTime;

	public void Show()
	{
		buttonSprite.spriteName = "button_common4";
		CDTime = (int)LocalData.mIns.configTransform ["herotime"];
		gameObject.SetActive (true);
		InvokeRepeating ("UpdateCD", 0, 0.1f);
	}

	public void UpdateCD()
	{
		float time = heroPub.CDLeft();
		cd.fillAmount = time / CDTime;
		this.time.text = 
			MMtool.TimeToString(time);
		if(time <= 0)
		{
			CancelInvoke("UpdateCD");
			if((int)LocalData.mIns.configTransform ["heromoney"] > LocalValue.mIns.gold)
			{
				buttonSprite.spriteName = "button_common4";
			}
			else
			{
				buttonSprite.spriteName = "button_common2";
			}
			gameObject.SetActive(false);
		}
	}
}
