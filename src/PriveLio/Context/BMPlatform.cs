using System;
using System.Globalization;
using UnityEngine;

namespace PriveLio.Context
{
	/// <summary>
	/// When the game was installed (its first run) and when it was last played (the previous run),
	/// read from the save on first use; the run then records itself as the last played.
	/// </summary>
	public static class BMPlatform
	{
		private static DateTime? _installed;
		private static DateTime _lastPlayed;

		public static DateTime installed
		{
			get { Load(); return _installed.Value; }
		}

		public static DateTime lastPlayed
		{
			get { Load(); return _lastPlayed; }
		}

		private static void Load()
		{
			if (_installed != null)
				return;

			string now = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
			_installed = DateTime.Parse(PlayerPrefs.GetString("PLATFORM_INSTALLED", now), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			_lastPlayed = DateTime.Parse(PlayerPrefs.GetString("PLATFORM_LAST_PLAYED", now), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

			PlayerPrefs.SetString("PLATFORM_INSTALLED", _installed.Value.ToString("o", CultureInfo.InvariantCulture));
			PlayerPrefs.SetString("PLATFORM_LAST_PLAYED", now);
			PlayerPrefs.Save();
		}
	}
}
