/*
 * An NGUI click on this object reports its condition type and param to MissionManager.
 */
using UnityEngine;

public class ConditionTrigger : MonoBehaviour {
	public ConditionType conditionType = ConditionType.HitButton;
	public string param;
	
	
	public void OnClick()
	{
		MissionManager.mIns.Trigger( conditionType,param );
	}
}
