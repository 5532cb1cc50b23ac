/*
 * Picks the game's language when the object wakes and points each shared font at a
 * language-specific replacement. In debug mode, Awake applies debugLanguage directly. Otherwise,
 * updateLanguage takes the language from getDeviceLanguage and falls back to English when the
 * Localization component does not list it. Every path sets Localization.currentLanguage first and
 * then calls switchFontAtlas.
 */
using UnityEngine;

public class DevicesLanguageChecking : MonoBehaviour 
{
    public UIFont[] fontReferences;
    /// <summary>
    /// Each replacement array is indexed in parallel with fontReferences, so each one needs at
    /// least as many entries as fontReferences.
    /// </summary>
    public UIFont[] koreanFontReplacements;
    public UIFont[] thaiFontReplacements;
    public UIFont[] dynamicFontReplacements;
    public Localization localization;

    public bool _isDebug;
    public string debugLanguage;

    public static string _Native_getDeviceLanguage()
    {
		// Calls a static Java method through Unity's Android bridge. The using block disposes the
		// class handle after the call.
		using(AndroidJavaClass javaClass = new AndroidJavaClass("com.test.test.DeviceLanguage"))
		{
			return javaClass.CallStatic<string>("getDefaultLanguage");
		}
    }

    void Awake()
    {
        if(_isDebug)
        {
            localization.currentLanguage = debugLanguage;
            switchFontAtlas(debugLanguage);
        }
        else
        {
            updateLanguage();
        }
    }

    string getDeviceLanguage()
    {
        return "English";
    }

    /// <summary>
    /// The name must match a Localization.languages entry exactly. For example, "korean" does not
    /// match "Korean".
    /// </summary>
    public bool canLocalization(string language)
    {
        for (int i = 0; i < localization.languages.Length; i++)
        {
            if (language == localization.languages[i].name)
            {
                return true;
            }
        }

        return false;
    }

    public void updateLanguage()
    {
            string s = "English";
            if (canLocalization(getDeviceLanguage()))
            {
                s = getDeviceLanguage();
            }
            else
            {
                s = "English";
            }
            localization.currentLanguage = s;
            switchFontAtlas(s);
    }

    /// <summary>
    /// Only "Korean" and "Thai" get their own fonts. Any other language, including English, gets
    /// dynamicFontReplacements.
    /// </summary>
    void switchFontAtlas(string language)
    {
        if (language == "Korean")
        {
            for (int i = 0; i < fontReferences.Length; i++)
            {
                fontReferences[i].replacement = koreanFontReplacements[i];
            }
        }
        else if (language == "Thai")
        {
            for (int i = 0; i < fontReferences.Length; i++)
            {
                fontReferences[i].replacement = thaiFontReplacements[i];
            }
        }
        else
        {
            for (int i = 0; i < fontReferences.Length; i++)
            {
                fontReferences[i].replacement = dynamicFontReplacements[i];
            }
        }
    }

    /// <summary>
    /// Unlike the overload with no parameters, this one applies the language without checking
    /// canLocalization.
    /// </summary>
    public void updateLanguage(string language)
    {
        localization.currentLanguage = language;
        switchFontAtlas(language);
    }
}
