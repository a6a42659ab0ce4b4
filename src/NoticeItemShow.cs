/*
 * Displays one notice row. Init copies title, sender and date from a NoticeItemValue into labels,
 * then UpdateUI styles the row by read state and type. A click hands the row to
 * NoticeItemController.
 */
using UnityEngine;

public class NoticeItemShow : MonoBehaviour {

	public UISprite icon;
	public UISprite newMail;
	public UILabel title;
	public UILabel sender;
	public UILabel date;

	public NoticeItemValue item;

	// Use this for initialization
	void Start () {
	
	}

	public void Init(NoticeItemValue _item)
	{
		item = _item;

		title.text = item.Title;
		sender.text = item.Sender;
		date.text = item.Date;

		UpdateUI();
	}

	public void UpdateUI()
	{
		// Unread rows get a white outlined title and the new-mail marker; read rows get a plain
		// brown title.
		if (!item.IsRead)
		{
			title.color = Color.white;
			title.effectStyle = UILabel.Effect.Outline;
			// Type 0 or below uses the mail icons; any higher type shows the bonus icon whether
			// read or not.
			if (item.Type < 1)
			{
				icon.spriteName = "icon_newmail";
			}
			else
			{
				icon.spriteName = "icon_resbonus";
			}
			newMail.enabled = true;
		}
		else
		{
			newMail.enabled = false;
			title.color = new Color32(152, 102, 51, 255);
			title.effectStyle = UILabel.Effect.None;
			if (item.Type < 1)
			{
				icon.spriteName = "icon_mail";
			}
			else
			{
				icon.spriteName = "icon_resbonus";
			}
		}
	}

	public void OnClick()
	{
		NoticeItemController.mIns.Show(this);
	}
}
