/*
 * Each tick calls FindMinPath on BattleController's captain hero, whatever object runs the task,
 * and always succeeds; mIns and captainHero must be set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
public class FindMinMine : Action {
	private HeroController heroController;
	public override void OnStart()
	{
		if (heroController == null) {
			heroController = gameObject.GetComponent<HeroController>();
		}
		
	}
	
	// Update is called once per frame
	public override TaskStatus OnUpdate () {
		BattleController.mIns.captainHero.FindMinPath();
		return TaskStatus.Success;
	}
}
