/*
 * The game's strings. The instance is made on first use, so it is there before LocalData.Awake
 * names its items, and reads the text resource named after currentLanguage: one "key = value" a
 * line, split at the first " = ", with \n in a value standing for a new line and lines starting
 * with // left out. Get returns the key itself for a key the file lacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class MLocalization
{
	static MLocalization mInstance;

	public static MLocalization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new MLocalization();
			}
			return mInstance;
		}
	}

	public string currentLanguage = "English";

	private Dictionary<string, string> mDictionary;

	public string Get(string key)
	{
		if (key == null)
			return null;
		if (mDictionary == null)
			Load();
		string val;
		return mDictionary != null && mDictionary.TryGetValue(key, out val) ? val : key;
	}

	/// <summary>
	/// A missing text leaves the dictionary unset, so the next Get tries again.
	/// </summary>
	void Load()
	{
		TextAsset asset = Resources.Load(currentLanguage) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("MLocalization: no text for " + currentLanguage);
			return;
		}
		mDictionary = new Dictionary<string, string>();
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.StartsWith("//"))
				continue;
			int split = line.IndexOf(" = ");
			if (split < 0)
				continue;
			string key = line.Substring(0, split).Trim();
			if (key.Length == 0)
				continue;
			mDictionary[key] = line.Substring(split + 3).Replace("\\n", "\n");
		}
	}
}
