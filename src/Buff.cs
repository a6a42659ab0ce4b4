/*
 * Holds one buff on a BattleInfo. Initial stores the buff data and starts two timers: a repeating
 * Burst every Tick seconds and a one-shot TimeOver after BuffTime, each skipped when the value is
 * -1. It also spawns a following particle unless the owner's role type is Comp. ReBuff swaps in
 * new data and restarts only the expiry timer. TimeOver asks the BattleInfo to drop the buff, then
 * destroys the particle and this component.
 */
using UnityEngine;

public class Buff:MonoBehaviour
{
	public BuffInfo buffInfo;

	private BattleInfo battleInfo;

	public GameObject partical;
	
	private int _buffStack=1;
	public int buffStack
	{
		get
		{
			return _buffStack;
		}
		// Values above BuffMaxStack are ignored, so the stack keeps its previous value; buffInfo
		// must already be set because the check reads it.
		set
		{
			if(value<=buffInfo.BuffMaxStack)
			{
				_buffStack=value;				
			}
		}
	}

	public void Initial(BuffInfo info,BattleInfo bi)
	{
		buffInfo=info;
		battleInfo=bi;

		// Assigned after buffInfo is stored, since the setter compares against
		// buffInfo.BuffMaxStack.
		buffStack=1;

		if(info.Tick!=-1)
		{
			InvokeRepeating("Burst",info.Tick,info.Tick);
		}
		if(info.BuffTime!=-1)
		{
			Invoke("TimeOver",info.BuffTime+0.001f);//这里是为了防止同一时间有connext调用
		}

		if(info.BuffEffect!="-1" && bi.baseAI.roleType!=RolesType.Comp)
		{
			partical=Instantiate(Resources.Load("Skill Particals/"+info.BuffEffect)) as GameObject;
			partical.transform.parent=bi.transform;
			FollowTarget follow=partical.AddComponent<FollowTarget>();
			// BuffSite 1 follows the hit point and BuffSite 2 follows the head with a -30 y offset
			// and copies its rotation. Any other site, or a missing transform, falls back to the
			// body.
			if(info.BuffSite==1 && bi.hitTransform!=null)
			{
				follow.Initial(bi.hitTransform,Vector3.zero,false);
			}
			else if(info.BuffSite==2 && bi.headTransform!=null)
			{
				follow.Initial(bi.headTransform,new Vector3(0,-30,0),true);
			}
			else
			{
				follow.Initial(bi.baseAI.body.transform,Vector3.zero,false);
			}

			partical.transform.localEulerAngles=Vector3.zero;
		}
	}

	public void TimeOver()
	{
		battleInfo.RemoveBuff(this);
		if(partical!=null)
		{
			Destroy(partical);
		}
		Destroy(this);
	}

	public void Burst()
	{
		if(battleInfo)
		{
			battleInfo.BuffBurst(this);
		}
	}

	/// <summary>
	/// 刷新重置Buff状态
	/// </summary>
	/// <param name="info">用于刷新的Buff</param>
	public void ReBuff(BuffInfo info)
	{
		buffInfo=info;//用新的buff来刷新，不但id变了，属性也变了

		// Only the expiry timer restarts; the Burst repeat keeps its original Tick schedule.
		CancelInvoke("TimeOver");//重新计算效果时间
		if(info.BuffTime!=-1)
		{
			Invoke("TimeOver",info.BuffTime+0.001f);//这里是为了防止同一时间有connext调用
		}
	}

	public void OnDestroy()
	{
		if(partical!=null)
		{
			Destroy(partical);
		}
		
	}
}
