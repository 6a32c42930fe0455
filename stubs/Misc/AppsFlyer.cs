// Stand-in for the AppsFlyer SDK's AppsFlyer class: records the events it is given, sends nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
    /// <summary>Every event tracked, in order, with a copy of its values.</summary>
    public static readonly List<(string eventName, Dictionary<string, string> eventValues)> TrackedEvents =
        new List<(string, Dictionary<string, string>)>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var copy = eventValues == null ? null : new Dictionary<string, string>(eventValues);
        TrackedEvents.Add((eventName, copy));
    }
}
