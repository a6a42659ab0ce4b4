/*
 * Counts down a farmer's absence: FarmerDisappear takes one farmer from
 * LocalValue.mIns.currentFarmer and ticks once a second, and FarmerBack adds it back and destroys
 * this object.
 */
using UnityEngine;

public class FarmerDisappearShow : MonoBehaviour
{
		public UILabel labelTime;

		private float timeLeft;

		private float recordTime;

		public float TimeLeft ()
		{
				return timeLeft - (Time.realtimeSinceStartup - recordTime);
		}

		public void FarmerDisappear (float _time)
		{
				timeLeft = _time;
				recordTime = Time.realtimeSinceStartup;
				DialogController.mIns.DialogControllerShow (10107, null, null, null, 0, ItemType.Gem);
				LocalValue.mIns.currentFarmer--;
				labelTime.text = System.TimeSpan.FromSeconds (_time).ToString ();
				// Ticks start one second after the call; an input of 90 shows as 00:01:30, then
				// 00:01:29 after the first tick.
				InvokeRepeating ("FarmerTimePass", 1f, 1f);
		}

		void FarmerTimePass ()
		{
				timeLeft--;
				labelTime.text = System.TimeSpan.FromSeconds (timeLeft).ToString ();
				if (timeLeft <= 0) {
						CancelInvoke ("FarmerTimePass");
						FarmerBack ();
				}
		}

		public void FarmerBack ()
		{
				Destroy (this.gameObject);
				LocalValue.mIns.currentFarmer++;
				TopInfoController.mIns.RePositionFarmerDisappear ();
		}
}
