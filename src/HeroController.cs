/*
 * Hero AI on top of MonsterAI. Initial builds the body model, places the hero at the born cell or
 * the entrance, attaches FighterPath, records the captain for position 0, and runs the base setup
 * with the "Hero" tag. FindMinPath picks the nearest living mine building and broadcasts it
 * through SetPath to onPathChange. A null target stops the attack, and the captain then ends the
 * battle as a win or, in one tutorial step, walks back to the entrance. On death the hero disables
 * its behavior, reports to BattleController and unsubscribes.
 */
using UnityEngine;

public class HeroController : MonsterAI
{
	public Transform parent;

	void Awake()
	{
		// Subscribed here and removed in both OnDeath and OnDestroy, so the event never reaches a
		// dead or destroyed hero.
		BattleController.mIns.onPathChange+=OnPathChange;
	}

	public void SetPosition(int pos)
	{
		position=pos;
		if(position==0)
		{
			// Only position 0 registers as captain; a later hero at position 0 replaces it.
			BattleController.mIns.captainHero=this;
		}
	}

	void OnPathChange(BattleInfo _target)
	{
		moveTarget=_target;
		if(_target==null)
		{
			StopAttack();
			//待机动画
			mAnimation.Play("wait");

			if(IsCaptain())
			{
				//教学中不显示胜利界面
				if(LocalValue.mIns.guideState==GuideState.Guide
				   && LocalValue.mIns.missionValue.Count>0 
				   && LocalValue.mIns.missionValue[0].mission.TutorialPurpose1==18)
				{
					behavior.DisableBehavior();
					monsterPath.WalkTo(MapController.mIns.entranceRow,MapController.mIns.entranceColumn,MonsterState.GoBackAttack,400);
				}
				else
				{
					BattleController.mIns.GameOver(true);
				}
			}
		}

	}

	public override void IDead()
	{
		//教学不能将英雄死亡消息发到出生点
		if(LocalValue.mIns.guideState!=GuideState.Guide)
		{
			BattleController.mIns.InstantiateTombstone(transform);
		}
	}

	public override void Initial(RoleValue rv,Role ro,int pos,string tag="Monster")
	{
		// The body, FighterPath and animation are all set up before base.Initial runs.
		body=Instantiate(Resources.Load("Monster/"+ro.RoleRes)) as GameObject;
		body.transform.parent=parent;
		body.transform.localEulerAngles=new Vector3(0,0,0);

		//修正英雄位置
		body.transform.localPosition=new Vector3(-0.008058342f,-8.5f,27.4f);
		
		body.layer=9;
		transform.parent=CoverSceneMange.mIns.transform;

		//传送到入口处
		if(LocalValue.mIns.gameState==GameState.BeAttackedByMonster)
		{
			transform.position=MapController.mIns.maps[LocalValue.mIns.bornMapX,LocalValue.mIns.bornMapY].transform.position;
		}
		else if(LocalValue.mIns.guideState==GuideState.Guide)
		{
			transform.position=MapController.mIns.GetEntrancePosition();
		}
		else
		{
			transform.position=MapController.mIns.GetEntrancePosition();
		}
		transform.localScale=new Vector3(1,1,1);
		
		monsterPath=gameObject.AddComponent<FighterPath>();
		monsterPath.body=body.transform;
		monsterPath.monsterAnimation=body.GetComponent<Animation>();
		mAnimation=monsterPath.monsterAnimation;

		SetPosition(pos);
		
		// The tag argument is not passed on; the base always receives "Hero".
		base.Initial(rv,ro,pos,"Hero");
		
		behavior=GetComponent<BehaviorDesigner.Runtime.Behavior>();
	}

	public override void OnDeath(BattleInfo bt)
	{
		behavior.DisableBehavior();

		StopAttack();
		mAnimation.Play("die");
		monsterState=MonsterState.Die;
		iTween.Pause(gameObject);

		BattleController.mIns.HeroDeath(this);
		moveTarget=null;

		BattleController.mIns.onPathChange-=OnPathChange;

		base.OnDeath(bt);
		
	}

	void OnDestroy()
	{		
		BattleController.mIns.onPathChange-=OnPathChange;//防止销毁时调用
	}

	/// <summary>
	/// Among buildings with hp above 0 that have a path, keeps the one with the fewest waypoints;
	/// ties keep the earlier one, e.g. lengths 7, 4, 4 pick the second. Every caller receives the
	/// result through SetPath, and the return value reports whether a target was found.
	/// </summary>
	public bool FindMinPath()
	{
		Vector3[] path=null;
		BattleInfo pathTarget=null;
		for(int i=0;i<BattleController.mIns.mineBattleInfo.Count;i++)
		{
			if(BattleController.mIns.mineBattleInfo[i].hp>0)
			{
				Vector3[] cPath=AStarController.mIns.FightPathFind(transform.localPosition,
				                                                   BattleController.mIns.mineBattleInfo[i].mapX,
				                                                   BattleController.mIns.mineBattleInfo[i].mapY,
				                                                   BattleController.mIns.mineBattleInfo[i].buildComponent.Expection());
				
				if(cPath!=null)
				{
					if(path==null || cPath.Length<path.Length)
					{
						path=cPath;
						pathTarget=BattleController.mIns.mineBattleInfo[i];
					}
				}
				
			}
		}
		moveTarget=pathTarget;
		BattleController.mIns.SetPath(moveTarget);
		return (moveTarget==null)?false:true;
	}
	
	public bool IsCaptain()
	{
		return (position==0)?true:false;
	}
}
