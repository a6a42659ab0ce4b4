/*
 * Types its label's text out a few characters at a time. Whenever the label is given a text it
 * did not write itself, or after Reset, the typing starts over from the first character. NGUI
 * colour codes such as [ff0000] and [-] are written whole, never cut.
 */
using UnityEngine;

public class MTypewriteEffect : MonoBehaviour
{
	public int charsPerSecond = 20;

	UILabel mLabel;
	string mFullText;
	string mShown;
	int mOffset;
	float mNextChar;

	public void Reset()
	{
		mFullText = null;
	}

	void Update()
	{
		if (mLabel == null)
		{
			mLabel = GetComponent<UILabel>();
			if (mLabel == null)
				return;
		}
		string text = mLabel.text ?? "";
		if (mFullText == null || text != mShown)
		{
			mFullText = text;
			mOffset = 0;
			mNextChar = Time.time;
			mShown = "";
			mLabel.text = mShown;
		}
		while (mOffset < mFullText.Length && mNextChar <= Time.time)
		{
			mOffset = NextOffset(mFullText, mOffset);
			mNextChar += 1f / Mathf.Max(1, charsPerSecond);
			mShown = mFullText.Substring(0, mOffset);
			mLabel.text = mShown;
		}
	}

	static int NextOffset(string text, int offset)
	{
		if (text[offset] == '[')
		{
			int end = text.IndexOf(']', offset);
			if (end > offset && end - offset <= 7)
				return end + 1;
		}
		return offset + 1;
	}
}
