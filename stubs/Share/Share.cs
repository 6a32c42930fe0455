// Stand-in for the share service behind BMCommon.Share (mail feedback and the privacy notice):
// records what it is asked to open and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace BMCommon
{
    public static class Share
    {
        public static readonly List<string> Opened = new List<string>();
        public static void SendFeedback() => Open("feedback");
        public static void ShowPrivacyPolicyNotice() => Open("privacy");

        static void Open(string what)
        {
            Opened.Add(what);
            Debug.Log("share: " + what);
        }
    }
}
