// Stand-in for NGUI (Localization): "key = value" language text from TextAssets, OnLocalize broadcast.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	public string startingLanguage;
	public TextAsset[] languages;

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	// The scene's Localization; one is made when the scene has none.
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = (Localization)FindObjectOfType(typeof(Localization));
				if (mInstance == null) mInstance = new GameObject("_Localization").AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
		if (string.IsNullOrEmpty(mLanguage))
		{
			if (!string.IsNullOrEmpty(startingLanguage)) currentLanguage = startingLanguage;
			else if (languages != null && languages.Length > 0 && languages[0] != null) currentLanguage = languages[0].name;
		}
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	// Setting a language loads its file (from languages, else Resources) and tells every object.
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (string.IsNullOrEmpty(value) || value == mLanguage) return;
			TextAsset asset = null;
			if (languages != null)
				foreach (TextAsset t in languages)
					if (t != null && t.name == value) asset = t;
			if (asset == null) asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Debug.LogWarning("Localization: no language file for " + value);
				return;
			}
			Load(asset.text);
			mLanguage = value;
			foreach (Object o in FindObjectsOfType(typeof(GameObject)))
				((GameObject)o).SendMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Load(string text)
	{
		mDictionary.Clear();
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.Length == 0 || line.StartsWith("//") || eq < 0) continue;
			mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	// The value for key in the current language, or the key itself when it has none.
	public string Get(string key)
	{
		string val;
		if (key != null && mDictionary.TryGetValue(key, out val)) return val;
		return key;
	}
}
