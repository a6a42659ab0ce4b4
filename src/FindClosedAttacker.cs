/*
 * Each tick asks BaseAI.FindClosedAttacker for a BattleInfo; a non-null one becomes moveTarget and
 * the task succeeds, while null makes it fail. The BaseAI is fetched once and cached.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class FindClosedAttacker : Action {
	private BaseAI baseAI;
	private BattleInfo attacker;
	public override void OnStart()
	{
		if (baseAI == null) {
			baseAI = gameObject.GetComponent<BaseAI>();
		}
		
	}
	
	// Update is called once per frame
	public override TaskStatus OnUpdate () {
		attacker = baseAI.FindClosedAttacker();
		if (attacker != null) {
			baseAI.moveTarget = attacker;
			return TaskStatus.Success;
		}
		return TaskStatus.Failure;
	}
}
