/*
 * Starts a MonsterAI attack when it has a target and isn't already fighting, and keeps running
 * while its state is Fighting; dead or dizzy units succeed at once.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class Attack : Action {
		private MonsterAI monsterAI;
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
			if(monsterAI.attackTarget!=null && monsterAI.monsterState!=MonsterState.Fighting)
			{
				monsterAI.StartAttack();
			}
			// State is read again after StartAttack, so a change it makes counts in this same
			// tick.
			if(monsterAI.monsterState ==MonsterState.Fighting)
			{
				return TaskStatus.Running;
			}
			else
			{
				return TaskStatus.Success;
			}
			
		}
}
