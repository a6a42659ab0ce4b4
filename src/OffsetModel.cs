/*
 * Keeps the model at this object's x and y, its depth scaled by height.
 */
using UnityEngine;

public class OffsetModel : MonoBehaviour {

	public Transform model;
	
	void  LateUpdate ()
	{
        model.position = new Vector3(transform.position.x, transform.position.y, -3600 + transform.position.y * LocalValue.mIns.IncreaseZ);

	}
}
