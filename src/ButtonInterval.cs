/*
 * When a press is released, shrinks the box collider to zero size, then restores it after interval
 * seconds.
 */
using UnityEngine;

public class ButtonInterval : MonoBehaviour
{
	public float interval = 0.5f;

	public BoxCollider bc;

	private Vector3 size;

	public void Awake()
	{
		this.bc = base.GetComponent<BoxCollider>();
		// Saved once here so EnableBoxCollider can restore the size.
		this.size = this.bc.size;
	}

	public void OnPress(bool isPress)
	{
		if (!isPress)
		{
			this.bc.size = Vector3.zero;
			base.Invoke("EnableBoxCollider", this.interval);
		}
	}

	private void EnableBoxCollider()
	{
		this.bc.size = this.size;
	}
}
