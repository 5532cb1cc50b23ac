/*
 * Settings for one event: default_lang, the delete and disable integers, and a banner dictionary
 * that starts empty.
 */
using System.Collections.Generic;

public class EventConfigData
{
    public string default_lang;
    public int delete;
    public int disable;
    // Banners by SystemLanguage name.
    public Dictionary<string, EventBannerData> eventBannerDatas = new Dictionary<string, EventBannerData>();
}
