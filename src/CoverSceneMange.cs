/*
 * A scene-wide event hub reached through the static instance set in Start. Other scripts subscribe
 * to four GameObject events with the Add and Remove methods and fire them with the Execute
 * methods. A FingerGestures tap fires the cancel event with the tapped object, unless NGUI's
 * selected object is on layer 8.
 */
using UnityEngine;

public class CoverSceneMange : MonoBehaviour
{
		public static CoverSceneMange mIns;
	
		void Start ()
		{
				// It is set in Start, not Awake, so a script reading mIns in its own Awake sees
				// null.
				mIns = this;
		}
		#region Gesture

		public delegate void VectorDelegate (Vector2 delta);
	
		public delegate void BoolDelegate (bool state);
	
		public delegate void  VoidDelegate (GameObject go);
	
		public event VoidDelegate BuildCompOppositeCall;

		public event VoidDelegate BuildComponentMoveCall;
	
		public event VoidDelegate BuildComponentNotMoveCall;

		public event VoidDelegate BuildCompCancelCall;
	
	
		void OnTap (TapGesture gesture)
		{
                // A selected object on layer 8 swallows the tap, so no cancel fires.
                if (UICamera.selectedObject != null && UICamera.selectedObject.layer == 8)
                    return;
                
				// Subscribers receive gesture.Selection as given.
				ExecuteCompCancelDelegate(gesture.Selection);
		}
	
		#endregion
	
		#region delegate
	
		public void AddOppositeDelegate (VoidDelegate mDelegate)
		{
				BuildCompOppositeCall += mDelegate;
		}
	
		public void RemoveOppositeDelegate (VoidDelegate mDelegate)
		{
				BuildCompOppositeCall -= mDelegate;
		}
	
		public void ExecuteOppositeDelegate (GameObject go)
		{
				if (BuildCompOppositeCall != null)
						BuildCompOppositeCall(go);
		}
	
		#endregion
	
		#region delegate
	
		public void AddMoveDelegate (VoidDelegate mDelegate)
		{
				BuildComponentMoveCall += mDelegate;
		}
	
		public void RemoveMoveDelegate (VoidDelegate mDelegate)
		{
				BuildComponentMoveCall -= mDelegate;
		}
	
		public void ExecuteMoveDelegate (GameObject go)
		{
				if (BuildComponentMoveCall != null)
						BuildComponentMoveCall(go);
		}
	
		#endregion
	
	
		#region delegate
	
		public void AddNotMoveDelegate (VoidDelegate mDelegate)
		{
				BuildComponentNotMoveCall += mDelegate;
		}
	
		public void RemoveNotMoveDelegate (VoidDelegate mDelegate)
		{
				BuildComponentNotMoveCall -= mDelegate;
		}
	
		public void ExecuteNotMoveDelegate (GameObject go)
		{
				if (BuildComponentNotMoveCall != null)
						BuildComponentNotMoveCall(go);
		}
	
		#endregion
	
		#region delegate
	
		public void AddBuildCompCancelDelegate (VoidDelegate mDelegate)
		{
				BuildCompCancelCall += mDelegate;
		}
	
		public void RemoveBuildCompCancelDelegate (VoidDelegate mDelegate)
		{
				BuildCompCancelCall -= mDelegate;
		}
	
		public void ExecuteCompCancelDelegate (GameObject go)
		{
				if (BuildCompCancelCall != null)
						BuildCompCancelCall(go);
		}

		#endregion
}
