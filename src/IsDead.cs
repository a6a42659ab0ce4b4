/*
 * Condition that, once the BaseAI reports isDead, disables the object's Behavior component so the
 * tree stops ticking, then succeeds; a living unit makes it fail.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
public class IsDead : Conditional {
	private BaseAI baseAI;
	public override void OnStart()
	{
		if(baseAI == null)
		{
			baseAI = gameObject.GetComponent<BaseAI>();
		}
		
	}
	
	// Update is called once per frame
	public override TaskStatus OnUpdate () {
		if(baseAI.isDead)
		{
			Behavior behavior = gameObject.GetComponent<Behavior>();
            if (behavior != null)
            {
                behavior.DisableBehavior();
            }
			return TaskStatus.Success;
		}
		return TaskStatus.Failure;
	}
}
