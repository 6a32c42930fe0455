// Stand-in for the local push notification service: records (and logs) the notifications
// registered, a notification already registered once, and removes them all on request.
using System.Collections.Generic;

namespace PriveLio
{
    public static class LocalPushNotification
    {
        public static readonly List<string> Registered = new List<string>();
        public static void RegisterDailyPush() => Register("daily");
        public static void RegisterInActiveUserPush() => Register("inactive");
        public static void RegisterWeekendSalePush(int dayOffset) => Register("weekendsale " + dayOffset);
        public static void RemoveAllPush() => Registered.Clear();

        static void Register(string push)
        {
            if (Registered.Contains(push)) return;
            Registered.Add(push);
            UnityEngine.Debug.Log("push registered: " + push);
        }
    }
}
