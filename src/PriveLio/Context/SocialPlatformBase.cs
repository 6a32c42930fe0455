using System;
using UnityEngine;

namespace PriveLio.Context
{
	/// <summary>The game's wrapper of the games sign-in: achievements and the leaderboard.</summary>
	public static class SocialPlatformBase
	{
		public static bool Authenticated
		{
			get { return Social.localUser.authenticated; }
		}

		public static void Authenticate(Action<bool> onDone)
		{
			Social.localUser.Authenticate(onDone);
		}

		public static void UnAuthenticate()
		{
		}

		public static void ShowAchievementsUI()
		{
		}

		public static void ShowLeaderboardUI()
		{
		}

		/// <summary>The platform's id for one of the game's achievement or leaderboard keys.</summary>
		public static string GetSocialKey(string key)
		{
			return key;
		}
	}
}
