/*
 * Forwards analytics events to MunerisController.Report and sends them only when both the enabled
 * flag here and the Muneris controller are enabled.
 */
using Muneris;

public class FlurryController
{
    /// <summary>
    /// A global switch, checked together with MunerisController's own enabled flag.
    /// </summary>
    public static bool enabled = true;

    public static void LogEvent (string eventName)
    {
        if(MunerisController.GetInstance().enabled && enabled) MunerisController.GetInstance().Report(eventName);
    }

    public static void LogEvent (string eventName, string key, string param)
    {
        // Wraps the single key/value pair in a Hashtable that is sent as the event's parameters.
        var hash = new System.Collections.Hashtable();
        hash.Add(key, param);

        if(MunerisController.GetInstance().enabled && enabled) MunerisController.GetInstance().Report(eventName, hash);
    }
}
