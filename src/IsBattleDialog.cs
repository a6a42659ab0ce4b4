/*
 * A confirm dialog that accepts itself after ten seconds. ShowDialog rebinds the button handlers
 * and starts a one-second TimePass poll. When the rounded countdown reaches zero, the confirm
 * callback runs with a null hashtable and the dialog hides. Clicking either button stops the poll.
 */
using System.Collections;
using UnityEngine;

public class IsBattleDialog : MDialog
{
	public float timeLeft;

	public float recordTime;

	public override void ShowDialog(string title, string des, DialogController.DialogCallBack confirm = null, DialogController.DialogCallBack cancel = null, Hashtable hashtable = null, int price = 0, ItemType itemTpye = ItemType.Gem)
	{
		if (confirmButton != null)
		{
			// Removes the previous call's callbacks first, so reusing the dialog never runs older
			// callbacks.
			confirmButton.onClick -= tempconfirm;
			confirmButton.onClick -= ConfirmClick;
		}
		if (cancelButton != null)
		{
			cancelButton.onClick -= tempCancel;
			cancelButton.onClick -= CancelClick;
		}
		base.gameObject.SetActive(value: true);
		AlphaPlayForward();
		titleLabel.text = MLocalization.instance.Get(title);
		if (desLabel != null)
		{
			desLabel.text = string.Format(MLocalization.instance.Get(des), price);
		}
		if (confirmButton != null)
		{
			confirmButton.onClick += confirm;
			confirmButton.onClick += ConfirmClick;
		}
		if (cancelButton != null)
		{
			cancelButton.onClick += cancel;
			cancelButton.onClick += CancelClick;
		}
		tempconfirm = confirm;
		tempCancel = cancel;
		timeLeft = 10f;
		// Real time is used so the countdown also runs while Time.timeScale is zero.
		recordTime = Time.realtimeSinceStartup;
		CancelInvoke("TimePass");
		InvokeRepeating("TimePass", 0f, 1f);
	}

	private void TimePass()
	{
		if (!(LeftTime() > 0f))
		{
			if (tempconfirm != null)
			{
				// On timeout the confirm callback receives null instead of a hashtable.
				tempconfirm(null);
			}
			CancelInvoke("TimePass");
			Hide(null);
		}
	}

	public float LeftTime()
	{
		// Returns whole seconds left. For example, 0.4 s remaining rounds to 0 and counts as
		// expired.
		return Mathf.Round(timeLeft - (Time.realtimeSinceStartup - recordTime));
	}

	private void ConfirmClick(Hashtable hashtable)
	{
		CancelInvoke("TimePass");
	}

	private void CancelClick(Hashtable hashtable)
	{
		CancelInvoke("TimePass");
	}
}
