/*
 * A projectile that flies toward its target's x and y while keeping its own z, at 300 units per
 * second. Once within 5 units, it applies the skill and destroys itself. If the target disappears
 * mid flight, it finishes at the last position it saw. Arrival runs OnComplete, which collects
 * targets through GetTargets and gives the attacker its self buff. It then applies buffs, damage
 * and hit effects to each target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour 
{
	private float speed=300;
	private BattleInfo target;

	/// <summary>
	/// Only colliders on layer 12 are considered by the area search.
	/// </summary>
	public LayerMask monsterLayerMask = 1<<12;
	
	private bool isEnd=false;

	//用于播放攻击或飞行特效开始的标志位
	private bool isStart=false;

	private int damage;

	private BattleInfo attacker;

	private string attackerTag;

	private Skill skill;

	private Vector3 lastVector3=Vector3.zero;

	public void Initial(BattleInfo _target,Transform shoot,Skill s,int _damage,BattleInfo _attacker)
	{
		target=_target;
		// This z stays fixed for the whole flight because Update copies only the target's x and y.
		transform.position=shoot.position+new Vector3(0,0,-50);
		damage=_damage;
		attacker=_attacker;
		attackerTag=_attacker.monsterTrigger.transform.tag;
		skill=s;
		
		GameObject bullet=null;
		Object effectPrefab=Resources.Load("Skill Particals/"+s.ThrowingEffect) as GameObject;
		if(effectPrefab!=null)
		{
			bullet=Instantiate(effectPrefab) as GameObject;
		}
		
		if(bullet)
		{
			bullet.transform.parent=transform;
			bullet.transform.localPosition=Vector3.zero;	
		}
		else
		{
			Debug.LogError("特效不存在"+s.ThrowingEffect);
		}
		// Enables the no-target branch in Update, which would otherwise move toward the zero
		// vector before any position was recorded.
		isStart=true;
	}

	void OnComplete()
	{
		// Targets are gathered before any damage, so units killed by this hit are still in the
		// list.
		List<BattleInfo> monsters=GetTargets(skill);
		if(skill.SkillSelfBuffID!="-1" && attacker!=null && !attacker.isDead)
		{
			attacker.AddBuff(skill.SkillSelfBuffID);
		}
		foreach(var monster in monsters)
		{
			if(monster==null)
			{
				continue;
			}
			// Dead units skip new buffs, but AddHP below is still called for them.
			if(!monster.isDead)
			{
				monster.AddBuff(skill.SkillBuffID1);
			}
			monster.AddHP(damage,attacker);

			if(skill.HitEffect1!="-1")
			{
				monster.baseAI.AddEffect(skill.HitEffect1,ParticalType.Bound,true);
			}
			if(skill.HitEffect2!="-1")
			{
				monster.baseAI.AddEffect(skill.HitEffect2,ParticalType.NoBound,true);
			}
			if(skill.HitEffect4!="-1")
			{
				monster.baseAI.AddEffect(skill.HitEffect4,ParticalType.World,true);
			}
			if(skill.HitEffect5!="-1")
			{
				monster.baseAI.AddEffect(skill.HitEffect5,ParticalType.WorldAndFollow,true);
			}
		}

		// This effect spawns once at the main target, not for every unit hit.
		if(skill.HitEffect3!="-1" && target!=null)
		{
			target.baseAI.AddEffect(skill.HitEffect3,ParticalType.World,true);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Range type 0 returns just the target. Type 1 searches a sphere of radius SkillRangeSize
	/// times rang around the target and keeps enemies of the attacker's tag. Any other type returns
	/// an empty list. When there is no target, every hero's BattleInfo is returned.
	/// </summary>
	public virtual List<BattleInfo> GetTargets(Skill s)
	{
		List<BattleInfo> battleInfos=new List<BattleInfo>();
		
		BattleInfo target=this.target;
		if(target!=null)
		{
			if(s.SkillRangeType==0)//单体
			{
				battleInfos.Add(target);
			}
			else if(s.SkillRangeType==1)//范围
			{
				Collider[] colliders=Physics.OverlapSphere(target.transform.position,skill.SkillRangeSize*BattleManager.mIns.rang,monsterLayerMask);

				foreach(Collider cl in colliders)
				{						
					if(cl.transform.parent!=null && BaseAI.CheckIsEnemy(attackerTag,cl.transform.tag))
					{
						if(s.SkillRangeAngle==360)
						{
							BattleInfo battleInfo=cl.transform.parent.GetComponent<BattleInfo>();
							if(battleInfo!=null)
							{
								battleInfos.Add(battleInfo);
							}
						}
						else
						{
							// Keeps a collider when the rotation toward it differs from the
							// bullet's rotation by less than SkillRangeAngle, e.g. under 45
							// degrees for an angle of 45.
							Quaternion lookRotation=Quaternion.LookRotation(cl.transform.position-transform.position);
							if(Quaternion.Angle(lookRotation,transform.rotation)<s.SkillRangeAngle)
							{	
								BattleInfo battleInfo=cl.transform.parent.GetComponent<BattleInfo>();
								if(battleInfo!=null)
								{
									battleInfos.Add(battleInfo);
								}
							}
						}
					}					
				}
			}
		}
		else
		{
			foreach(var item in BattleController.mIns.heros)
			{
				battleInfos.Add(item.battleInfo);
			}
		}

		return battleInfos;
	}

	void Update () 
	{
		if(!isEnd)
		{
			if(target)
			{
				Vector3 targetVector3=new Vector3(target.transform.position.x,target.transform.position.y,transform.position.z);
				// Recorded every frame so the bullet can still land where the target was last
				// seen.
				lastVector3=targetVector3;
				Vector3 moveVec=targetVector3-transform.position;
				// At speed 300 and 60 frames per second each step is 5 units, so this threshold is
				// reached within one step.
				if(moveVec.magnitude<=5)
				{
					isEnd=true;
					//投射物运动结束
					OnComplete();
				}
				else
				{
					moveVec=moveVec.normalized;
					transform.Translate(moveVec*Time.deltaTime*speed);
				}
			}
			else if(target==null && isStart)
			{
				Vector3 moveVec=lastVector3-transform.position;
				if(moveVec.magnitude<=5)
				{
					isEnd=true;
					//投射物运动结束
					OnComplete();
				}
				else
				{
					moveVec=moveVec.normalized;
					transform.Translate(moveVec*Time.deltaTime*speed);
				}
			}
		}
	}
}
