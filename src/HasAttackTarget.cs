/*
 * Condition that succeeds only while the BaseAI's attackTarget exists and has hp above zero; the
 * target is re-read every tick, so a change or a death is seen at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class HasAttackTarget : Conditional {
	private BattleInfo target;
	private BaseAI baseAI;
	public override void OnStart()
	{
		if(target == null)
		{
			baseAI = gameObject.GetComponent<BaseAI>();
			if(baseAI)
				target = baseAI.attackTarget;
		}
		
	}
	
	// Update is called once per frame
	public override TaskStatus OnUpdate () {
		target = baseAI.attackTarget;
		if (target != null && target.hp > 0)
        {
            return TaskStatus.Success;

        }
		return TaskStatus.Failure;
	}
}
