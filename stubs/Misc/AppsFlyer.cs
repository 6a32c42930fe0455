// Stand-in for the AppsFlyer SDK's AppsFlyer class: takes the events it is given, sends nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
