// Stand-in for the local push notification service: records the notifications registered and
// removes them all on request.
using System.Collections.Generic;

namespace PriveLio
{
    public static class LocalPushNotification
    {
        public static readonly List<string> Registered = new List<string>();
        public static void RegisterDailyPush() => Registered.Add("daily");
        public static void RegisterInActiveUserPush() => Registered.Add("inactive");
        public static void RegisterWeekendSalePush(int dayOffset) => Registered.Add("weekendsale " + dayOffset);
        public static void RemoveAllPush() => Registered.Clear();
    }
}
