/*
 * Condition that succeeds only while the BaseAI's moveTarget exists with hp above zero, re-reading
 * it every tick; otherwise it fails.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class HasMoveTarget : Conditional {
	private BattleInfo target;
	private BaseAI baseAI;
	public override void OnStart()
	{
		if(target == null)
		{
			baseAI = gameObject.GetComponent<BaseAI>();
		}
		
	}
	
	// Update is called once per frame
	public override TaskStatus OnUpdate () {
		target = baseAI.moveTarget;
		if (target != null && target.hp > 0)
        {
            return TaskStatus.Success;

        }
		return TaskStatus.Failure;
	}
}
