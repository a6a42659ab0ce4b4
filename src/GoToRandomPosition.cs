/*
 * On start a wandering passerby is sent to a random position; the task then runs while the
 * passerby's state is Running and succeeds once it changes.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Passerby")]
public class GoToRandomPosition : Action {
	private Passerby passerby;

	public override void OnStart()
	{
		if(passerby == null)
		{
			passerby = gameObject.GetComponent<Passerby>();
		}
		if(passerby.passerbyState == PasserbyState.Wander)
		{
			passerby.GoToRandomPosition();
		}
	}
	public override TaskStatus OnUpdate () {
		if(passerby.passerbyState == PasserbyState.Running)
		{
			return TaskStatus.Running;
		}
		else
		{
			return TaskStatus.Success;
		}
		
	}
}
