/*
 * Keeps an object at its target's position plus offset each frame, copying the target's rotation
 * when isRotate is set; non-rotating followers are reparented under the shared particle parent.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	public Transform target;

	public Vector3 offset;

	public bool isRotate=false;

	public void Initial(Transform t,Vector3 _offset,bool _isRotate)
	{
		isRotate=_isRotate;
		target=t;
		offset=_offset;

		if(!_isRotate)
		{
			transform.parent=GameController.mIns.particalParent;
		}
	}
	
	void Update()
	{
		if(target!=null)
		{
			transform.position=target.position+offset;
			if(isRotate)
			{
				transform.eulerAngles=target.eulerAngles;
			}
		}
	}
}
