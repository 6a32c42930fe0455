using System;

namespace PriveLio.Context
{
	/// <summary>The game's wrapper of the ads service: rewarded videos and the bottom banner.</summary>
	public static class AdManager
	{
		public static bool IsPossibleToShowVideo()
		{
			return Ads.RewardedVideo.IsReady;
		}

		/// <summary>Calls back true when the video was watched to the end.</summary>
		public static void ShowVideo(string placement, Action<bool> onResult, int extra = 0)
		{
			Ads.RewardedVideo.Show(placement, onResult);
		}

		/// <summary>Turns the ads off, for a player who paid.</summary>
		public static void Stop()
		{
			Ads.Banner.Hide();
		}

		public static float GetBannerHeightInPixel()
		{
			return Ads.Banner.HeightInPixels;
		}
	}
}
