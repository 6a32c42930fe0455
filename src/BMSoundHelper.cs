using UnityEngine;

/// <summary>
/// Sound effects and music by clip name. There is no audio device here: a sound effect plays
/// nothing, and the music is remembered as the clip playing (its start and stop are logged). The
/// on/off settings are saved.
/// </summary>
public static class BMSoundHelper
{
	private static string bgm;

	public static bool EnableSFX
	{
		get { return PlayerPrefs.GetInt("SOUND_SFX", 1) == 1; }
		set { PlayerPrefs.SetInt("SOUND_SFX", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool EnableBGM
	{
		get { return PlayerPrefs.GetInt("SOUND_BGM", 1) == 1; }
		set
		{
			PlayerPrefs.SetInt("SOUND_BGM", value ? 1 : 0);
			PlayerPrefs.Save();
			if (!value && bgm != null)
			{
				Debug.Log("music stopped: " + bgm);
				bgm = null;
			}
		}
	}

	public static void Play(string clip, bool loop = false, float volume = 1f)
	{
	}

	public static void PlayBGM(string clip, int delay, bool loop)
	{
		if (EnableBGM)
		{
			bgm = clip;
			Debug.Log("music playing: " + clip);
		}
	}

	public static bool IsPlaying(string clip)
	{
		return bgm == clip;
	}
}
