/*
 * Lets the object be dragged across the screen in a camera-facing plane, then either snaps back or
 * plays a slide-out-and-return animation. OnPress records the touch and builds the drag plane.
 * OnDrag moves the object for that same touch by how far the touch moved on the plane since the
 * last event. OnDragEnd decides what happens by the object's distance from its local origin.
 * ChangeShow is an empty virtual hook for subclasses, and it runs just before the slide starts.
 */
using UnityEngine;
using System.Collections;

public class DragChangeInfo : BaseAnimation
{
	
	Transform target;
	int mTouchID;
	bool mStarted;
	bool mPressed;
	Vector3 mLastPos;
	Plane mPlane;
	/// <summary>
	/// Per-axis factor applied to the drag delta in the object's local space. With the default
	/// all-zero value, any delta that has x or y movement is scaled to nothing.
	/// </summary>
	public Vector3 scale = new Vector3( 0,0,0);

	public virtual void Start() 
	{
		target = gameObject.transform;
	}


	void OnDisable() 
	{ 
		mStarted = false; 
	}


	void OnDrag (Vector2 delta)
	{
		if (mPressed && mTouchID == UICamera.currentTouchID && enabled && NGUITools.GetActive(gameObject) && target != null)
		{
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
			
			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
			float dist = 0f;
			
			if (mPlane.Raycast(ray, out dist))
			{
				Vector3 currentPos = ray.GetPoint(dist);
				Vector3 offset = currentPos - mLastPos;
				mLastPos = currentPos;
				
				// The first drag event after a press only seeds mLastPos and drops its delta,
				// because mLastPos still holds the point from an earlier press.
				if (!mStarted)
				{
					mStarted = true;
					offset = Vector3.zero;
				}
				
				if (offset.x != 0f || offset.y != 0f)
				{
					offset = target.InverseTransformDirection(offset);
					offset.Scale(scale);
					offset = target.TransformDirection(offset);
				}
				
				Move(offset);
			}
		}
	}




	public  void OnDragEnd()
	{


		// More than 120 units from the local origin starts the slide; anything closer snaps
		// straight back to the origin.
		if( Vector3.Distance(this.transform.localPosition,Vector3.zero)>120)
		{  
			
			ChangeShow();
			StartCoroutine( PathMove());
						
		}
		else
		{
			this.transform.localPosition = Vector3.zero;
		}
		
		
		
	}
	/// <summary>
	/// Slides 100 units per frame toward the side the object is already on, jumps to the opposite
	/// edge at 900 units, then slides back to 0. Example: starting at x = -150, it takes 8 frames
	/// to reach -950, jumps to 900, then takes 9 frames to reach 0.
	/// </summary>
	public IEnumerator PathMove()
	{    
		if(transform.localPosition.x<0)
		{
			while(transform.localPosition.x > -900)
			{
				transform.transform.localPosition += new Vector3(-100,0,0);
				yield return null;
			}
			transform.localPosition = new Vector3(900,0,0);
			while(transform.localPosition.x > 0)
			{
				transform.transform.localPosition += new Vector3(-100,0,0);
				yield return null;
			}
			transform.localPosition = new Vector3(0,0,0);
			yield return null;						
		}
		else
		{
			while(transform.localPosition.x < 900)
			{
				transform.transform.localPosition += new Vector3(100,0,0);
				yield return null;
			}
			transform.localPosition = new Vector3(-900,0,0);
			
			while(transform.localPosition.x < 0)
			{
				transform.transform.localPosition += new Vector3(100,0,0);
				yield return null;
			}
			transform.localPosition = new Vector3(0,0,0);
			yield return null;		
		}


	}




	void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && target != null)
		{
			mTouchID = UICamera.currentTouchID;
			mPressed = true;
			mStarted = false;
			Transform t = UICamera.currentCamera.transform;
			// The plane faces the camera and passes through the point the press hit, so the drag
			// rays are measured at that depth.
			mPlane = new Plane(t.rotation * Vector3.back, UICamera.lastHit.point);
		}
	}
	

	void Move(Vector3 worldDelta)
	{  

		target.position += worldDelta;
	}
	

	public  virtual void ChangeShow()
	{}

}
