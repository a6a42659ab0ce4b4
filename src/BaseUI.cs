/*
 * Shared show and hide behavior for dialogs. GetChildsAlpha must run first: it gives every child
 * widget a 0-to-1 TweenAlpha and sets the scale tween's range. After that, Show plays position,
 * scale and alpha forward, and Hide plays them back and deactivates the object after
 * alphaduration. A UIToggle on the object ties panels together, since switching it off calls Hide.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseUI : MonoBehaviour
{
		public float alphaFrom ;
		public TweenPosition tweenPosition;
		public TweenScale tweenScale;
		public BoxCollider BaseUpgradeCollider;
		public TweenerToggleGroup
				TweenerAlphaGroup = TweenerToggleGroup.DialogAlpha;
		public  float alphaTo = 1f;
		public  float alphaduration = 0.2f;
	
		protected List<TweenAlpha> AlphaList = new List<TweenAlpha>();
		public Vector3 scaleFrom = Vector3.zero;
		public Vector3 scaleTo = Vector3.one;
	
		public UIToggle toggle;
	
		public void GetChildsAlpha ()
		{
				UIWidget[] children = GetComponentsInChildren<UIWidget>();
				foreach (var item in children) {
						TweenAlpha tweenAlpha = item.GetComponent <TweenAlpha>();
						if (tweenAlpha == null) {
								tweenAlpha = item.gameObject.AddComponent<TweenAlpha>();
						}
									
						// Tags each tween with the group number, so code that scans TweenAlpha
						// components by group can pick these out.
						tweenAlpha.tweenGroup = (byte)TweenerAlphaGroup;
						tweenAlpha.from = 0;
						tweenAlpha.to = 1;
						tweenAlpha.
								value = 0;
						tweenAlpha.
								duration = 0.2f;
						tweenAlpha.
								enabled = true;
	
						AlphaList.Add(tweenAlpha);
				}
	
				if (tweenPosition != null) {
				
						// Disabled so the tween does not run on its own before PositionPlayForword
						// resets and plays it.
						tweenPosition.enabled = false;
				}
	
				if (tweenScale != null) {
						tweenScale.from = scaleFrom;
						tweenScale.to = scaleTo;
				}
		}
	
		public void PositionPlayForword ()
		{
				if (tweenPosition != null) {
						tweenPosition.ResetToBeginning();
						tweenPosition.PlayForward();
				}
		
				// Mutex is hooked only when the toggle is found here, not when it was set in the
				// inspector. Setting the value to true marks this panel as the open one.
				if (toggle == null) {
						toggle = GetComponent<UIToggle>();
						if (toggle != null)
								EventDelegate.Add(toggle.onChange, Mutex);
				}
		
				if (toggle != null) {
						toggle.value = true;
				}     
		}
	
		public  void ScalePlayForword ()
		{
				if (tweenScale != null) {
						tweenScale.ResetToBeginning();
						tweenScale.PlayForward();
				}             
		}
	
		public void PositionPlayReverse ()
		{
				if (tweenPosition != null) {
						tweenPosition.PlayReverse();
				}
		}

		public void ScalePlayReverse ()
		{
				if (tweenScale != null) {
						tweenScale.PlayReverse();
						tweenScale.ResetToBeginning();
				}
		}
	
		public  void AlphaPlayForward ()
		{
				foreach (var item in AlphaList) {
						item.PlayForward();
				}
		}
	
		public  void AlphaPlayReverse ()
		{
				foreach (var item in AlphaList) {
						item.PlayReverse();
				}
		}
	
		public virtual void Show ()
		{
				// Cancels a deactivate still pending from a recent Hide, which would otherwise
				// switch the panel off while it shows.
				CancelInvoke("setDisacitive");
				PositionPlayForword();
				ScalePlayForword();
				AlphaPlayForward();
		}
	
		public virtual void Hide ()
		{
				// An inactive panel is skipped, so no deactivate is scheduled for it.
				if (gameObject.activeSelf) {
						PositionPlayReverse();
						ScalePlayReverse();
						AlphaPlayReverse();
						Invoke("setDisacitive", alphaduration);
				}
		}
	
		public void setDisacitive ()
		{
				gameObject.SetActive(false);
		}
	
		public void SetBoxCollider (bool enabled)
		{
				BaseUpgradeCollider.enabled = enabled;
		}
	
		public void Mutex ()
		{
				if (!toggle.value) {
						Hide();
				}
		}
}
