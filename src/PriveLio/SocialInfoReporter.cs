using System;
using UnityEngine;

namespace PriveLio
{
	/// <summary>Reports achievement progress to the games sign-in.</summary>
	public static class SocialInfoReporter
	{
		/// <summary>Sends percent (0 to 100) for the achievement; onDone gets whether the service took it.</summary>
		public static void ReportProgress(float percent, string achievementId, Action<bool> onDone)
		{
			Social.ReportProgress(achievementId, percent, onDone);
		}
	}
}
