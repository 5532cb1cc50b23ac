/// <summary>
/// One language's banner data: language, imgsd, imghd and linkurl, all strings.
/// </summary>
public class EventBannerData
{
    public string language;
    public string imgsd;
    public string imghd;
    public string linkurl;
}
