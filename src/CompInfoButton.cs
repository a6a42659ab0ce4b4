/*
 * Holds inspector-set references and sort data for one component-detail button; it has no logic.
 */
using UnityEngine;

public class CompInfoButton:MonoBehaviour{
	public CompPopupItem CompPopupItemType;
	public float sortPriority;
	public UIWidget uiWidget;
	public UILabel buttonName;
	public UISprite buttonSprite;
	public UILabel cost;
	public UISprite costType;
	public UIButton button;
}
