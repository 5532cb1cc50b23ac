/*
 * Fills a static language-to-font dictionary from the inspector list on Awake. A later entry for
 * the same language overwrites an earlier one.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UILocalizedFont {
    public string language;
    public UIFont font;
}

public class LocalizedFontSettings : MonoBehaviour {
    public List<UILocalizedFont> fonts;

    public static Dictionary<string, UIFont> Fonts = new Dictionary<string, UIFont>();

    void Awake() {
        foreach(var entry in fonts)
            Fonts[entry.language] = entry.font;
    }
}
