/*
 * Keeps a widget's label text or sprite name in step with the current language. Start sets the
 * started flag and localizes. OnEnable localizes again only after Start has run. OnLocalize, which
 * receives the MLocalization object, localizes only when that object's currentLanguage differs
 * from the one recorded. Localize looks up the key, writes the result to a label, to the default
 * text of the UIInput that owns the label, or to a sprite, and then records the language.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/Localize")]
public class MUILocalize : MonoBehaviour {
	/// <summary>
	/// Localization key.
	/// </summary>

	public string key;
	/// <summary>
	/// Language applied by the last Localize call. It stays empty until the first call, so the
	/// label text can be taken as the key only on that first pass.
	/// </summary>
	string mLanguage;
	/// <summary>
	/// In Unity, OnEnable runs before Start on the first activation, so this flag keeps OnEnable
	/// from localizing before Start has run.
	/// </summary>
	bool mStarted = false;

	/// <summary>
	/// Re-localize the widget when the language has changed.
	/// </summary>

	void OnLocalize (MLocalization loc) {
		// A call that brings no language change does nothing, because mLanguage is set at the end
		// of every Localize.
		if (mLanguage != loc.currentLanguage)
            Localize ();
    }

    /// <summary>
    /// Localize the widget on enable, but only if it has been started already.
    /// </summary>

    void OnEnable () {
		// Both conditions must hold, because Localize reads MLocalization.instance without
		// checking it for null.
		if (mStarted && MLocalization.instance != null)
			Localize();
	}

	/// <summary>
	/// Localize the widget on start.
	/// </summary>

	void Start () {
		mStarted = true;
		if (MLocalization.instance != null) Localize();
	}

	/// <summary>
	/// Force-localize the widget.
	/// </summary>

	public void Localize () {
		// Direct callers of Localize must make sure the instance exists; Start and OnEnable check
		// this before they call.
		MLocalization loc = MLocalization.instance;
		UIWidget w = GetComponent<UIWidget>();

		// At most one of these casts succeeds. If the widget is neither a label nor a sprite, no
		// text or sprite is written, but mLanguage is still updated.
		var label = w as UILabel;
		var sprite = w as UISprite;

        // If no localization key has been specified, use the label's text as the key
        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && label != null)
            key = label.text;

        // If we still don't have a key, leave the value as blank
        string val = string.IsNullOrEmpty(key) ? "" : loc.Get(key);

        if (label != null) {
            // If the label is the display label of a UIInput, the string becomes the input's
            // placeholder, and any text the user typed is left as it is.
            UIInput input = NGUITools.FindInParents<UIInput>(label.gameObject);

            if (input != null && input.label == label)
                input.defaultText = val;
            else
                label.text = val;
        }
        else if (sprite != null) {
            sprite.spriteName = val;
            // Resizes the sprite to the size of the newly named sprite, which may differ between
            // languages.
            sprite.MakePixelPerfect();
        }
        // Recording the language last is what lets OnLocalize skip repeat calls for the same
        // language.
        mLanguage = loc.currentLanguage;
    }
}
