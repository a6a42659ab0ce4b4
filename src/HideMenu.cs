/*
 * While farming, loops the "digState" clip and plays the "talk" clip at random intervals through a
 * self-rescheduling Invoke of Play; NotOnfarm stops both.
 */
using UnityEngine;

public class HideMenu : MonoBehaviour
{
		public static HideMenu mIns;
		public UIRoot UIRoot;

		public Animation animation;
		public Animation talkAnimation;
		public GameObject talk;
		public int min;
		public int max = 10;
		private void Start ()
		{
				mIns = this;
		}
	
		public void OnFarm ()
		{
				animation.Play("digState");
				// The first talk waits a random 5 to max seconds; later ones wait min to max.
				Invoke("Play", NGUITools.RandomRange(5, max));
		}
	
		public void NotOnfarm ()
		{
				animation.Stop("digState");
				CancelInvoke("Play");
		}
		
		public void Play ()
		{
                
				if (!talkAnimation.IsPlaying("talk")) {
						talkAnimation.Play("talk");
				}
				Invoke("Play", NGUITools.RandomRange(min, max));
		}

		
	
	
}
