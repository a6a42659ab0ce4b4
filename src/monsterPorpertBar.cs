/*
 * Drives one stat row made of labels and sliders. The setters format numbers into labels, and NaN
 * slider values become 1. UpdateLevelUp shows a "+r" bonus label with a replayed scale tween when
 * r parses to a positive integer, and hides it otherwise.
 */
using UnityEngine;

public class monsterPorpertBar : MonoBehaviour
{
	public UILabel value;
	public UILabel addValue;
	public UISlider silder;
	public UISlider backSilder;
	public UILabel left;
	public UILabel right;

	public void InitLabelValue(int v)
	{
		value.text = v.ToString ();
	}

	public void IniLifeLabelValue(string v)
	{
		value.text = v;
	}

	public void InitExpLabelValue(int v, int max)
	{
		value.text = "Lv." + v + "/" + max;
	}
	
	public void InitLabelAddValue(int v)
	{
		addValue.text = "+" + v;
	}

	public void InitLabelValue(string v)
	{
		value.text = v;
	}

	public void InitSildeValue(float v)
	{
		// NaN, for example from 0 divided by 0, fills the slider.
		silder.value = float.IsNaN(v) ? 1 : v;
	}

	public void InitBackSildeValue(float v)
	{
		backSilder.value = float.IsNaN(v) ? 1 : v;
	}

	public void UpdateLevelUp(string l, string r)
	{
		// left is optional and null-checked; right is assumed present.
		if (left != null) {
			left.text = l;
		}


		// r must parse as an integer or int.Parse throws.
		if(int.Parse(r) > 0)
		{
			if(!right.gameObject.activeSelf)
		    	right.gameObject.SetActive(true);

			right.text = "+" + r;

			TweenScale ts = right.GetComponent<TweenScale>();
			if(ts != null)
			{
				// The tween restarts from the beginning so the bonus pulses on every update.
				ts.ResetToBeginning();
				ts.PlayForward();
			}

		}
		else
		{
			right.gameObject.SetActive(false);
		}
	}

	public void UpdateLevelUp(string l)
	{
		if (left != null) {
			left.text = l;
		}
			// This overload always hides the bonus label.
			right.gameObject.SetActive(false);
	}
}
