using System;
using UnityEngine;

namespace PriveLio
{
	/// <summary>Reports achievement progress to the games sign-in.</summary>
	public static class SocialInfoReporter
	{
		public static void ReportProgress(float percent, string achievementId, Action<bool> onDone)
		{
			Social.ReportProgress(achievementId, percent, onDone);
		}
	}
}
