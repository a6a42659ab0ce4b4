/*
 * Condition on the shared BattleController: once isGameOver is set it disables this object's
 * Behavior tree and succeeds; without a controller instance, or while play continues, it fails.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
public class IsGameOver : Conditional {

	// Update is called once per frame
	public override TaskStatus OnUpdate () {
		if(BattleController.mIns!=null)
		{
			if(BattleController.mIns.isGameOver)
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
        return TaskStatus.Failure;
	}
}
