using System;
using UnityEngine;

namespace PriveLio.Context
{
	/// <summary>
	/// The game's wrapper of the games sign-in: sign-in state as the engine's Social.localUser
	/// reports it, sign-out, and the service's own achievements and leaderboard screens.
	/// </summary>
	public static class SocialPlatformBase
	{
		public static bool Authenticated
		{
			get { return Social.localUser.authenticated; }
		}

		/// <summary>Signs in; onDone gets whether it succeeded.</summary>
		public static void Authenticate(Action<bool> onDone)
		{
			Social.localUser.Authenticate(onDone);
		}

		public static void UnAuthenticate()
		{
			GamesSignIn.PlayGames.SignOut();
		}

		public static void ShowAchievementsUI()
		{
			GamesSignIn.PlayGames.ShowAchievements();
		}

		public static void ShowLeaderboardUI()
		{
			GamesSignIn.PlayGames.ShowLeaderboard();
		}

		/// <summary>
		/// The platform's id for one of the game's achievement or leaderboard keys; the service here
		/// registers them under the game's own keys.
		/// </summary>
		public static string GetSocialKey(string key)
		{
			return key;
		}
	}
}
