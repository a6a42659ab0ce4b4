/*
 * A sphere trigger parented to the caster's BattleInfo that applies a skill's buffs to units
 * entering its radius and removes them on exit. Initial must run before Start, because Start
 * subscribes to battleInfo.onDeath, and that death handler shrinks the radius to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffRangeTrigger : MonoBehaviour
{
	SphereCollider sphereColloder;
	public Skill skill;
	public BattleInfo battleInfo;
	public List<BuffInfo> buffs=new List<BuffInfo>();

	void Awake()
	{
		sphereColloder=gameObject.GetComponent<SphereCollider>();
	}

	void Start()
	{
		battleInfo.onDeath+=OnDeath;
	}
	//自己放的技能
	public void Initial(Skill _skill,BattleInfo _battleInfo)
	{
		transform.parent=_battleInfo.transform;
		transform.localPosition=Vector3.zero;
		transform.localScale=new Vector3(1,1,1);

		if(sphereColloder)
		{
			// The radius is the skill range scaled by the shared factor, e.g. SkillRangeSize 2
			// with rang 50 gives 100.
			sphereColloder.radius=_skill.SkillRangeSize*BattleManager.mIns.rang;
		}
		skill=_skill;
		battleInfo=_battleInfo;

		// IDs are comma separated; int.Parse throws on any non-numeric entry, and numeric IDs not
		// found in LocalData are logged and skipped.
		string[] strBuffs=skill.SkillBuffID1.Split(',');
		foreach(string strId in strBuffs)
		{
			BuffInfo info=LocalData.mIns.buff.Find(p=>p.BuffID==int.Parse(strId));
			if(info!=null)
			{
				buffs.Add(info);
			}
			else
			{
				Debug.LogError("无此buff,ID="+strId);
			}
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if(other.transform.parent!=null)
		{
			BattleInfo monster=other.transform.parent.GetComponent<BattleInfo>();
			if(monster)//bomb爆炸范围里有障碍物也会走这里，障碍物上没有BattleInfo脚本
			{
				if(battleInfo.monsterTrigger==null)//如果放箭的是障碍，攻击的目标是障碍，或者该障碍已经被摧毁，无需做任何操作
				{
					return;
				}

				// Friendly buffs go only to allies and enemy buffs only to enemies; each enemy
				// buff applied also calls TrapUsed on the caster's AI.
				bool isEnemy=BaseAI.CheckIsEnemy(battleInfo.monsterTrigger.tag,monster.monsterTrigger.tag);
				foreach(BuffInfo info in buffs)
				{
					if(info.BuffType==(byte)BuffType.Friendly && !isEnemy)
					{
						monster.AddBuff(info);
					}
					else if(info.BuffType==(byte)BuffType.Enemy && isEnemy)
					{
						monster.AddBuff(info);
						battleInfo.baseAI.TrapUsed();
					}
				}
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if(other.transform.parent!=null)
		{
			BattleInfo monster=other.transform.parent.GetComponent<BattleInfo>();
			if(monster)
			{
				if(battleInfo.monsterTrigger==null)
				{
					return;
				}

				// Uses the same ally/enemy split as entry, so exit removes exactly the kinds of
				// buffs that entry could add.
				bool isEnemy=BaseAI.CheckIsEnemy(battleInfo.monsterTrigger.tag,monster.monsterTrigger.tag);
				foreach(BuffInfo info in buffs)
				{
					if(info.BuffType==(byte)BuffType.Friendly && !isEnemy)
					{
						monster.RemoveBuff(info);
					}
					else if(info.BuffType==(byte)BuffType.Enemy && isEnemy)
					{
						monster.RemoveBuff(info);
					}
				}
			}
			
		}
	}

	public void Hide()
	{
		// Disabling the collider stops further enter and exit callbacks, whereas OnDeath keeps it
		// enabled with a zero radius.
		sphereColloder.enabled=false;
	}


	void OnDeath(BattleInfo ba)
	{
		sphereColloder.radius=0;
	}

}
