using UnityEngine;

public class UILocalizeWithFont : MonoBehaviour {
    public string key;
    string currentKey;

    string mLanguage;
    bool mStarted = false;

    void OnLocalize(Localization loc) {
        if(mLanguage != loc.currentLanguage) Localize();
    }

    void OnEnable() {
        if(mStarted && Localization.instance != null) Localize();
    }

    void Start() {
        mStarted = true;
        if(Localization.instance != null) Localize();
    }

    /// <summary>
    /// Runs once per key value and language: it retranslates when the key or the language changes.
    /// </summary>
    public void Localize()
    {
		if (currentKey == key && mLanguage == Localization.instance.currentLanguage) {
			return;
		}
        Localization loc = Localization.instance;
        UIWidget w = GetComponent<UIWidget>();
        UILabel lbl = w as UILabel;
        UISprite sp = w as UISprite;

        // If no localization key has been specified, use the label's text as the key
        if(string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;

        // If we still don't have a key, use the widget's name
        if(string.IsNullOrEmpty(key)) key = w.name;

        // Get the translation for this language
        string val = loc.Get(key);

        if(lbl != null)
        {
            // Update the label
            lbl.text = val;
        }
        else if(sp != null)
        {
            // Update the sprite
            sp.spriteName = val;
            // A sprite is resized to its new image, since each language may use different
            // dimensions.
            sp.MakePixelPerfect();
        }

        // Remember the language we've localized for
        mLanguage = loc.currentLanguage;
		this.currentKey = this.key;
    }
}
