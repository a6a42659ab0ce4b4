/*
 * Condition that succeeds only when the BaseAI's roleType is Tower and fails for every other role;
 * the BaseAI is fetched once and cached.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
public class IsTower : Conditional {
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
		if(baseAI.roleType == RolesType.Tower)
		{
			return TaskStatus.Success;
		}
		return TaskStatus.Failure;
	}
}
