/*
 * Shows one bag tile with an item's icon and count, and reports a selection to PropController.
 */
using UnityEngine;

public class PropItemShow : MonoBehaviour {

	public UISprite uiSprite;
	public UILabel labelCount;
	public PropItem item;
	private UIToggle toggle;

	void Start ()
	{
		toggle = GetComponent<UIToggle>();
		EventDelegate.Add(toggle.onChange, OnToggle);
	}
	
	void Update ()
	{
	
	}

	public void Init(PropItem item, bool isFirst)
	{
		this.item = item;
		UpdateDisplay();
		if (isFirst)
		{
			// Init can run before Start, so the toggle is fetched here. OnToggle is called
			// directly because the onChange listener is not yet added.
			toggle = GetComponent<UIToggle>();
			toggle.value = true;
			OnToggle();
		}
	}

	public void UpdateDisplay()
	{
		if (item.ItemCount > 0)
		{
			uiSprite.spriteName = item.Icon;
			uiSprite.color = Color.white;
			labelCount.text = item.ItemCount.ToString();
		}
		else if (item.ItemCount == 0)
		{
			uiSprite.spriteName = item.Icon;
			// A zero count greys the icon. A negative count (item not owned) keeps the prefab's
			// sprite and shows no number.
			uiSprite.color = new Color(0.6078431f, 0.6078431f, 0.6078431f);
			labelCount.text = item.ItemCount.ToString();
		}
		else
		{
			uiSprite.color = Color.white;
			labelCount.text = string.Empty;
		}
	}

	void OnToggle()
	{
		PropController.mIns.UpdateCurPropState(this);
	}
}
