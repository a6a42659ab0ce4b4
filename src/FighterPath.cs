/*
 * Handles hero movement on top of MonsterPath. A finished walk either ends a return trip or sets
 * the unit to wait; the return trip reports the attack end and destroys the object. Patrol starts
 * with FindTarget, which picks a nearby cell. BeginPatrol then waits 1 to 10 seconds and tweens to
 * patrolPos or back to initialPos. PatrolComplete flips the direction and starts the next leg, and
 * StopPatrol halts both the tween and the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FighterPath : MonsterPath
{
	public Vector3 patrolPos;

	public Vector3 initialPos;

	public bool isOrigin=true;

	public List<int> list=new List<int>();

	void Start()
	{
		initialPos=transform.position;
	}
	
	public override void WalkComplete()
	{
		if(monsterState==MonsterState.GoBack)
		{
			BattleManager.mIns.GuideAttackEnd(LocalValue.mIns.monsterTeam.TeamID.ToString());
			Destroy(gameObject);
		}
		else
		{
			monsterState=MonsterState.Wait;
		}
	}

	private static int RandomSort(int pba1, int pba2)
	{
		// Returns -1, 0 or 1 at random, because the integer Range excludes its maximum, so Sort
		// uses it to shuffle the four direction values.
		return UnityEngine.Random.Range(-1, 2);
	}

	public void FindTarget(int posX,int posY,int range)
	{
		list.Clear();
		list.Add(1);
		list.Add(2);
		list.Add(3);
		list.Add(4);
		list.Sort(RandomSort);

		Vector2P target=AStarController.mIns.GetPatrol(posX,posY,list,range);
		// GetPatrol returning the starting cell means no patrol cell was found.
		if(target.x!=posX || target.y!=posY)
		{
			patrolPos=MapController.mIns.maps[target.x,target.y].transform.position;
			StartCoroutine("BeginPatrol");
		}
		else
		{
			print("无路可巡逻");
		}
	}

	public void PatrolComplete()
	{
		// True means the next leg goes to patrolPos, false means it returns to initialPos.
		isOrigin=!isOrigin;
		StartCoroutine("BeginPatrol");

		monsterAnimation.CrossFade("wait",0.2f);
	}

	public IEnumerator BeginPatrol()
	{
		//随机等待时间
		yield return new WaitForSeconds(UnityEngine.Random.Range(1,10f));
		
		// Checked after the wait, so a state change during the delay cancels the leg.
		if(monsterState==MonsterState.Patrol)
		{
			monsterAnimation.CrossFade("move",0.2f);
			
			if(isOrigin)
			{
				iTween.MoveTo(gameObject,iTween.Hash("position",patrolPos,"speed",100,"easetype",iTween.EaseType.linear,"oncomplete","PatrolComplete"));
			}
			else
			{
				iTween.MoveTo(gameObject,iTween.Hash("position",initialPos,"speed",100,"easetype",iTween.EaseType.linear,"oncomplete","PatrolComplete"));
			}
		}
	}

	public void StopPatrol()
	{
		iTween.Stop(gameObject);
		// Stops by name, matching the string form used by StartCoroutine.
		StopCoroutine("BeginPatrol");

		//monster idle
		monsterState=MonsterState.Wait;
		monsterAnimation.CrossFade("wait",0.2f);
	}
}
