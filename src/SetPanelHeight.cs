/*
 * After waiting two frames, sets this panel's clip region to 768 wide by the UIRoot's manual
 * height, centered at the origin.
 */
using System.Collections;
using UnityEngine;

public class SetPanelHeight : MonoBehaviour
{
		public UIRoot uiRoot;
	
		private IEnumerator Start ()
		{
				yield return 1;
				yield return 2;
				GetComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 768f, uiRoot.manualHeight);
		}
}
