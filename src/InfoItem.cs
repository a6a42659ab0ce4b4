/*
 * In Awake, binds its icon and labels from the child objects "Sprite", "Name" and "Left",
 * replacing any inspector values; each child must exist.
 */
using UnityEngine;

public class InfoItem : MonoBehaviour
{
		public UISprite Icon;
		public UILabel Propert;
		public UILabel vlaue;

		void Awake ()
		{
				Icon = transform.Find("Sprite").GetComponent<UISprite>();
				Propert = transform.Find("Name").GetComponent<UILabel>();
				vlaue = transform.Find("Left").GetComponent<UILabel>();
		}
}
