// Stand-in for the share service behind BMCommon.Share (mail feedback and the privacy notice):
// records what it is asked to open.
using System.Collections.Generic;

namespace BMCommon
{
    public static class Share
    {
        public static readonly List<string> Opened = new List<string>();
        public static void SendFeedback() => Opened.Add("feedback");
        public static void ShowPrivacyPolicyNotice() => Opened.Add("privacy");
    }
}
