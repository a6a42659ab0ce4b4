/*
 * Play is a coroutine that spawns a visual-effect prefab from a Hashtable of options. Other
 * scripts start it through the static instance that Awake stores.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class PlayVfxManage : MonoBehaviour
{
		public static PlayVfxManage mIns;

		public void Awake ()
		{
				// The last instance to wake overwrites this, so with several managers in a scene
				// only that one is reachable.
				mIns = this;
		}
	
		/// <summary>
		/// ht包括以下内容:
		/// 	<param name="path">路径</param>
		/// 	<param name="delay">延迟时间</param>
		/// 	<param name="life">存活时间</param>
		/// 	<param name="parentTransform">父级物体</param>
		/// 	<param name="x">X方向偏移量</param>
		/// 	<param name="y">Y方向偏移量</param>
		/// 	<param name="z">Z方向偏移量</param>
		/// </summary>
		public IEnumerator Play (Hashtable ht)
		{
				if (ht.ContainsKey("delay")) {
						yield return new WaitForSeconds(int.Parse(ht["delay"].ToString()));
				}
		
				// "path" is the one required key and names a Resources prefab, such as
				// PathString.Card_effect. Offset, rotation and scale are applied only when a
				// parent is given.
				GameObject Vfx = Instantiate(Resources.Load(ht["path"].ToString())) as GameObject;
				if (ht.ContainsKey("parentTransform")) {
						Vfx.transform.parent = ht["parentTransform"] as Transform;

						Vector3 offSet = new Vector3();

						if (ht.ContainsKey("x")) {
								offSet += float.Parse(ht["x"].ToString()) * Vector3.right;
						}

						if (ht.ContainsKey("y")) {
								offSet += float.Parse(ht["y"].ToString()) * Vector3.up;
						}

						if (ht.ContainsKey("z")) {
								offSet += float.Parse(ht["z"].ToString()) * Vector3.forward;
						}

						// The offset is added to this manager's own local position. For example,
						// x=2 with the manager at (1,0,0) gives a local position of (3,0,0).
						Vfx.transform.localPosition = transform.localPosition + offSet ;

						Vfx.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
						Vfx.transform.localScale = Vector3.one;
				}
		
				if (ht.ContainsKey("life")) {
						Destroy(Vfx, float.Parse(ht["life"].ToString()));  
				}

				yield return null;
		}
}
