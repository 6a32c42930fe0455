// Stand-in for the ads service (SDK) behind the game's AdManager: a rewarded video is always ready
// and reports that it was watched, unless the network is off (GAME_OFFLINE=1, see Application); the
// banner is off (height 0). It records the placements shown.
using System;
using System.Collections.Generic;

namespace Ads
{
    public static class RewardedVideo
    {
        public static readonly List<string> Shown = new List<string>();
        public static bool IsReady => true;

        public static void Show(string placement, Action<bool> onFinished)
        {
            Shown.Add(placement);
            onFinished?.Invoke(UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable);
        }
    }

    public static class Banner
    {
        public static float HeightInPixels => 0;
        public static void Hide() { }
    }
}
