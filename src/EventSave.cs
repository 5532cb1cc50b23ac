/// <summary>
/// Pairs an event_id with a shownCount for that event.
/// </summary>
public class EventSave
{
    public int event_id;
    public int shownCount;
}
