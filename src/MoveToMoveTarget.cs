/*
 * Moves a MonsterAI toward its moveTarget and keeps running while it walks with a move target, no
 * attack target and no attackers; otherwise, or when dead or dizzy, it succeeds.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class MoveToMoveTarget : Action {
		private MonsterAI monsterAI;
		private BattleInfo assistant;
		public override void OnStart()
		{
			if(monsterAI == null)
			{
				monsterAI = gameObject.GetComponent<MonsterAI>();
			}
			
		}
		public override TaskStatus OnUpdate () {
			if(monsterAI.isDead || monsterAI.monsterState == MonsterState.Dizzy)
			{
				return TaskStatus.Success;
			}
			// Movement is reissued only when not already Moving, so repeated ticks don't restart
			// it.
			if(monsterAI.monsterState != MonsterState.Moving)
			{
				monsterAI.MoveToMoveTarget();
			}
            if(monsterAI.monsterState == MonsterState.Moving&&monsterAI.attackTarget == null&&monsterAI.moveTarget != null&&monsterAI.attackers.Count == 0)
			{
				//判断回归找寻路径失败（下一格目标点已被寻找）
				if(monsterAI.roleType == RolesType.Hero)
				{
					//队长寻路
					assistant = monsterAI.AssistTeam();
					// A hero re-picks its assist target while walking and reissues the move only
					// when that target changed.
					if(assistant!=null && assistant!=monsterAI.moveTarget)
					{
						monsterAI.moveTarget = assistant;
						monsterAI.MoveToMoveTarget();
					}
				}
				return TaskStatus.Running;
			}
			else
			{
				return TaskStatus.Success;
			}
			
		}
}
