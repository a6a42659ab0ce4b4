/*
 * Holds the icon and required-amount label for one consumable requirement; it has no logic.
 */
using UnityEngine;

public class ConsumableRequired : MonoBehaviour
{
		public UISprite icon;
		public UILabel numRequired;
}
