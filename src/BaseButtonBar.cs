/*
 * A slide-in button bar driven by its own toggle. Turning the toggle on unchecks the selected
 * group-2 item, flips the group-4 alpha tweens, notifies listeners through CoverSceneMange and
 * slides the bar in. Turning it off slides the bar back.
 */
using UnityEngine;

public class BaseButtonBar : MonoBehaviour
{
		public UIGrid TrapGrid;
		public GameObject Prefab;
		[HideInInspector]
		public TweenPosition
				mTweenPosition;
	
		public UIEventListener CloseTraps;

		public UIToggle toggle;
	
	
		public virtual void Start ()
		{
				mTweenPosition = GetComponent<TweenPosition>();
				CloseTraps.onClick = CloseToggle;
				// Lets this toggle be off with nothing else on in its group, so the bar can close
				// itself.
				toggle.optionCanBeNone = true;
				EventDelegate.Add(toggle.onChange, Toggle);
		}
	
		public void CloseToggle (GameObject go)
		{
				UIToggle activeToggle = UIToggle.GetActiveToggle((int)TweenerToggleGroup.UIMutex);
				if (activeToggle != null) {
						activeToggle.value = false;
				}
		}
	
		public void RestCurrentTrapBarItemToggle ()
		{
				UIToggle activeToggle = UIToggle.GetActiveToggle((int)TweenerToggleGroup.TrapBarToggleItem);
				if (activeToggle != null) {
						activeToggle.ForceSet(false);        
				}
		}
	
		//查找里面有分组，全部开启
		public void TrapBarTweenerAlpha ()
		{
				foreach (var item in GetComponentsInChildren<TweenAlpha>()) {
						if (item.tweenGroup == (byte)TweenerToggleGroup.TrapBarAlpha) {
								item.Toggle();
						}
				}
		}
	
	
	
		public virtual void Toggle ()
		{
				RestCurrentTrapBarItemToggle();
				TrapBarTweenerAlpha();
		
				if (toggle.value) {
						// Listeners added through AddOppositeDelegate receive this bar's object,
						// and the menu is played back before the bar slides in.
						CoverSceneMange.mIns.ExecuteOppositeDelegate(gameObject);
			   
						MenuController.mIns.PlayReverse();
						mTweenPosition.PlayForward();
				} else {
						mTweenPosition.PlayReverse();
				}
		}     
}
