/*
 * Plays a parade of team heroes across a panel. Show hides any running parade, then one frame
 * later opens the body tween. After 0.3 seconds it spawns one model per RoleValue at leftTransform
 * and walks each to rightTransform. Each model is destroyed when it arrives. The last model's
 * arrival reverses the tween and then hides the panel, which also destroys any model still listed
 * in herosGo.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class HeroGoController : MonoBehaviour
{
		public static HeroGoController mIns;

		public GameObject body;

		public UITweener tweener;

		public List<RoleValue> roleValue;

		public Transform leftTransform;

		public Transform rightTransform;

		public List<GameObject> herosGo = new List<GameObject> ();

		public bool isShow = false;

		void Awake ()
		{
				mIns = this;
		}

		public void Show (List<RoleValue> list)
		{
				if (isShow)
						Hide ();
				StartCoroutine (YiledShow (list));
		}

		IEnumerator YiledShow (List<RoleValue> list)
		{
				yield return 1;
				isShow = true;
				body.SetActive (true);
				roleValue = list;
				// A tween already set to Forward is reset so that PlayForward replays from the
				// start instead of staying at its end.
				if (tweener.direction == AnimationOrTween.Direction.Forward) {
						tweener.ResetToBeginning ();
				}
				tweener.PlayForward ();
				yield return new WaitForSeconds (0.3f);
				TweenFinish ();
		}

		void TweenFinish ()
		{
				for (int i = 0; i < roleValue.Count; i++) {
						Role role = LocalData.mIns.role.Find (p => p.RoleID == roleValue [i].TypeID);
						GameObject go = Instantiate (Resources.Load ("Monster/" + role.RoleRes)) as GameObject;
						go.transform.parent = body.transform;
						go.transform.localEulerAngles = new Vector3 (0, 0, 0);
						Monster monster = go.GetComponent<Monster> ();
						monster.enabled = false;
						go.transform.localPosition = leftTransform.localPosition;
						go.transform.localScale = new Vector3 (1f, 1f, 1f);
						go.transform.localEulerAngles = new Vector3 (0, 120, 0);
						monster.animation.Play ("move");
						monster.SetModelRenderQueue (3300);
						monster.animation ["move"].speed = 1.5f;
						// Starts are staggered 0.28 s apart at the same speed over the same
						// distance, so the last hero (for example index 3, with a 0.84 s delay)
						// always arrives last, and only its arrival calls AllWalkComplete.
						if (i == roleValue.Count - 1)
								iTween.MoveTo (go, iTween.Hash ("x", rightTransform.localPosition.x, "delay", i * 0.28f, "speed", 351, "easetype", iTween.EaseType.linear, "oncomplete", "AllWalkComplete", "islocal", true, "oncompletetarget", this.gameObject, "oncompleteparams", go));
						else
								iTween.MoveTo (go, iTween.Hash ("x", rightTransform.localPosition.x, "delay", i * 0.28f, "speed", 351, "easetype", iTween.EaseType.linear, "islocal", true, "oncomplete", "WalkComplete", "oncompletetarget", this.gameObject, "oncompleteparams", go));
						monster.shadow.gameObject.SetActive (false);
						herosGo.Add (go);
				}
		}

		void WalkComplete (GameObject go)
		{
				Destroy (go);
		}

		void AllWalkComplete (GameObject go)
		{
				Destroy (go);
				tweener.PlayReverse ();
				// The true argument makes Hide run once and then be removed from onFinished, so a
				// later reversal does not hide the panel again.
				EventDelegate.Add (tweener.onFinished, Hide, true);
		}

		public void Hide ()
		{
				for (int i = 0; i < herosGo.Count; i++) {
						if (herosGo [i] != null)
								Destroy (herosGo [i]);
				}
				herosGo.Clear ();
				body.SetActive (false);
				isShow = false;
		}
}
