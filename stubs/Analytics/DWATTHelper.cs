// Stand-in for the game's analytics helper (the analytics service is not here): records the events
// and stage starts and ends it is asked to send.
using System.Collections.Generic;

public static class DWATTHelper
{
    public static readonly List<string> Events = new List<string>();

    public static void logEvent(string eventName, string reference) => Events.Add(eventName + " " + reference);
    public static void startStageEvent(string stageReference) => Events.Add("stage start " + stageReference);
    public static void endStageEvent(bool success, int starCount) => Events.Add("stage end " + success + " " + starCount);
}
