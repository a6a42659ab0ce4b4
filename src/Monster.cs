/*
 * A model-side component driven by animation events. IAttack, IDamage, IDead and ISoundHurt
 * forward to C# events that AI code subscribes to. IDead plays the death sound, then fades the
 * first material's alpha over one second before raising onDeadOver, or raises it at once when
 * there is no renderer. LateUpdate rewrites z from the rounded y every 0.1 seconds.
 */
using UnityEngine;

public class Monster : MonoBehaviour
{
	public delegate void EventHandler();
	//动画
	public event EventHandler onAttack;
	
	public event EventHandler onDamage;

	public event EventHandler onDead;

	public event EventHandler onDeadOver;

	//音效
	public event Monster.EventHandler onSoundHurt;//受击
	
	public Transform shootPosition;//放箭，或攻击动画发出特效的地方
	public Transform headTransform;//用于显示持续伤害的地方
	public Transform hitTranform;//各种层的数据，单位特效的挂载点
	public Transform shadow;

	public AudioClip audioNormalAttack;
	public AudioClip audioNormalHurt;
	public AudioClip audioDead;

	AudioSource audioSource;

	public SkinnedMeshRenderer myRenderer;

	Vector3 modelScale;

	void Awake()
	{
		// Captured in Awake and restored in Start, since loading the animation can change the
		// model's scale.
		modelScale=transform.localScale;
	}

	void Start()
	{
		//初始动画
		float normalizedTimeWait=Random.Range(0,1f);
		// A random start point desynchronises the idle animation of units spawned together.
		animation["wait"].normalizedTime=normalizedTimeWait;

		audioSource=gameObject.GetComponent<AudioSource>();
		if(audioSource==null)
		{
			audioSource=gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake=false;
		}

		//转动画时，加载的模型比例有可能会发生变化，这里是为了防止
		transform.localScale=modelScale;


		//阴影放在最后面
		if(shadow)
		{
			UISprite us=shadow.GetComponent<UISprite>();
			us.depth=2;
		}
	}

	/// <summary>
	/// 攻击动画帧 事件
	/// </summary>
	public void IAttack()
	{
		if(onAttack!=null)
		{
			onAttack();
		}
	}

	/// <summary>
	/// 死亡动画帧 事件
	/// </summary>
	public void IDead()
	{
		if(onDead!=null)
		{
			onDead();
		}

		if(audioDead)
		{
			AudioManager.mIns.PlaySound(audioDead,audioSource);
		}

		//死亡消失的动画
		if(myRenderer)
		{
			// The transparent shader lets the alpha fade show; the tween runs 255 to 0, and
			// OnMaterialUpdate casts each value to a byte.
			myRenderer.materials[0].shader=Shader.Find("Transparent/Diffuse");
			iTween.ValueTo(gameObject,iTween.Hash("from",255f,"to",0f,"time",1,"onupdate","OnMaterialUpdate","oncomplete","OnDeadComplete"));
		}
		else
		{
			OnDeadComplete();
		}
	}

	void OnMaterialUpdate(float v)
	{
		myRenderer.materials[0].color=new Color32(255,255,255,(byte)v);
	}

	public void IDamage()
	{
		if (onDamage!=null)
		{
			onDamage();
		}
	}

	/// <summary>
	/// 技能音效
	/// </summary>
	public void ISoundSpell()
	{
		if(audioNormalAttack)
		{
			AudioManager.mIns.PlaySound(audioNormalAttack,audioSource);
		}
	}

	public void PlayOnHittedSount()
	{
		if(audioNormalHurt)
		{
			AudioManager.mIns.PlaySound(audioNormalHurt,audioSource);
		}
		
	}

	/// <summary>
	/// 受击音效
	/// </summary>
	public void ISoundHurt()
	{
		if(onSoundHurt!=null)
		{
			onSoundHurt();
		}
	}

	public void SetShadow(Transform _parent, Vector3 _pos)
	{
		if(shadow)
		{
			shadow.transform.parent=_parent;
			shadow.transform.position=_pos;
			shadow.transform.localEulerAngles=Vector3.zero;
		}
	}


	void OnDeadComplete()
	{
		if (onDeadOver!=null)
		{
			onDeadOver();
		}
	}

	void OnDestroy()
	{
		if(shadow!=null)
		{
			Destroy(shadow.gameObject);
		}
	}

	float positionY;
	float lastTime;
	float checkTime=0.1f;

	void LateUpdate()
	{
		// Throttled so the position is recomputed at most once per 0.1 seconds.
		if(Time.time-lastTime>checkTime)
		{
			positionY=(float)System.Math.Round(transform.position.y,2);
			// z is -3600 plus y times IncreaseZ, with y rounded to two decimals, e.g. y 10.123
			// becomes 10.12.
			transform.position=new Vector3(transform.position.x,positionY,-3600+positionY*LocalValue.mIns.IncreaseZ);
			//为什么Monster的位置在-23.9的时候会是负的，解决方法是人为给y值的矫正，如果可以两位小数可以一致后期可以删除
			
			lastTime=Time.time;
		}
	}

	public void SetModelRenderQueue(int rq)
	{
		// Only the first material is changed, and myRenderer must be assigned.
		myRenderer.materials[0].renderQueue=rq;
	}
}
