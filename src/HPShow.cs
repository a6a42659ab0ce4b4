/*
 * A health bar: SetValue moves the main slider at once and tweens the lag slider to it over 0.3 s.
 * It also shows the bar and schedules CheckHitTime, which fades the bar out when no new hit
 * arrived within hideCheckTime seconds.
 */
using UnityEngine;

public class HPShow : MonoBehaviour
{
	public bool isDebug;

	public UISlider sliderHP;
	public UISlider sliderHPLag;
	public UISprite spriteBack;

	public UIWidget uiWidget;

	public float lastHitTime;
	public int hideCheckTime=3;
	private float lagAlpha=0.7f;

	private int hp=-1;//作为判断血量是否改变的基础参数，伤血值不是整数的时候，//main.hp太小，int后有可能是一样的


	void Start()//好尴尬，为了让血条显示层订在最上面
	{
		// Pushes z beyond the map depth from height times row times IncreaseZ, plus another 3600.
		transform.localPosition=new Vector3(transform.localPosition.x,transform.localPosition.y,-MapController.mIns.height*MapController.mIns.row*LocalValue.mIns.IncreaseZ-3600);
	}

	public void SetValue(int _hp,int maxHP)
	{
		// The cached hp starts at -1, so the first call always updates; repeated identical values
		// do nothing.
		if(hp!=_hp)
		{
			hp=_hp;

			// For example, 30 of 120 HP gives 0.25.
			float value=(float)_hp/maxHP;
			
			lastHitTime=Time.time;
			lagAlpha=sliderHPLag.alpha;
			Show();
			
			sliderHP.value=value;

			iTween.Stop(gameObject);
			if(sliderHPLag.value!=sliderHP.value)
			{
				iTween.ValueTo(gameObject,iTween.Hash("from",sliderHPLag.value,"to",sliderHP.value,"time",0.3f,"onupdate","OnUpdate"));
			}

			CancelInvoke("CheckHitTime");
			Invoke("CheckHitTime",hideCheckTime);
		}
	}

	void OnUpdate(float v)
	{
		sliderHPLag.value=v;
		// When the lag bar reaches empty, the whole bar fades out.
		if(v==0)
		{
			Hide();
		}
	}

	public void Show()
	{
		uiWidget.alpha=1;

		sliderHPLag.alpha=lagAlpha;
	}

	public void Hide()
	{		
		iTween.ValueTo(gameObject,iTween.Hash("from",uiWidget.alpha,"to",0,"time",0.3f,"onupdate","OnAlphaUpdate"));
	}

	void OnAlphaUpdate(float v)
	{
		uiWidget.alpha=v;
	}

	void CheckHitTime()
	{
		if(Time.time-lastHitTime>=hideCheckTime)
		{	
			Hide();
		}
	}

}
