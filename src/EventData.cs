/*
 * One event: its id, start, end and now dates, repeats, priority, type and a config object that is
 * never null when constructed.
 */
using System;

public class EventData
{
    public int event_id;
    public DateTime start_date;
    public DateTime end_date;
    public DateTime now;
    public string repeats;
    public int priority;
    public string type;
    public EventConfigData eventConfigData = new EventConfigData();
}
