// Stand-in for the HUDText add-on for NGUI (Tasharen), in the locally changed form the game calls:
// Add(text, colour, stay time, position[, sprite name]). Entries are recorded and dropped after
// their stay time plus a fade; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public class Entry
	{
		public string text;
		public Color color;
		public float stay;
		public Vector3 position;
		public string spriteName;
		public float time;
	}

	/// <summary>Seconds an entry takes to fade out once its stay time is over.</summary>
	public float fadeTime = 1f;

	/// <summary>The entries on show, oldest first.</summary>
	public List<Entry> entries = new List<Entry>();

	public void Add(object obj, Color c, float stayDuration)
	{
		Add(obj, c, stayDuration, Vector3.zero, null);
	}

	public void Add(object obj, Color c, float stayDuration, Vector3 pos)
	{
		Add(obj, c, stayDuration, pos, null);
	}

	/// <summary>Shows the text (numbers with their sign) at the position, with an optional icon.</summary>
	public void Add(object obj, Color c, float stayDuration, Vector3 pos, string spriteName)
	{
		if (!enabled || obj == null) return;
		string text;
		if (obj is int || obj is float || obj is double || obj is long)
		{
			double val = System.Convert.ToDouble(obj);
			if (val == 0) return;
			text = (val > 0 ? "+" : "") + obj.ToString();
		}
		else text = obj.ToString();
		Entry e = new Entry();
		e.text = text;
		e.color = c;
		e.stay = stayDuration;
		e.position = pos;
		e.spriteName = spriteName;
		e.time = Time.time;
		entries.Add(e);
	}

	void Update()
	{
		float now = Time.time;
		entries.RemoveAll(delegate (Entry e) { return now > e.time + e.stay + fadeTime; });
	}
}
