/*
 * Each tick asks HeroController.AssistTeam for a BattleInfo; a non-null result is stored as
 * moveTarget and the task succeeds, while null makes it fail.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class AssistTeam : Action {
	private HeroController heroController;
	private BattleInfo attacker;
	public override void OnStart()
	{
		// The component is looked up once and reused when the task starts again.
		if (heroController == null) {
			heroController = gameObject.GetComponent<HeroController>();
		}
		
	}
	
	// Update is called once per frame
	public override TaskStatus OnUpdate () {
		attacker = heroController.AssistTeam();
		if (attacker != null) {
			heroController.moveTarget = attacker;
			return TaskStatus.Success;
		}
		return TaskStatus.Failure;
	}
}
