using System.IO;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Holds the game data, loaded once from the shipped Pack.txt (the list of packs that
/// EditorSceneHandler.MakePackage writes) into T's "packs". Saved records join each level, pack
/// and the game progress when they are first read.
/// </summary>
public static class DataContainer<T> where T : class
{
	private static T data;

	public static T Data
	{
		get
		{
			if (data == null)
			{
				string folder = string.IsNullOrEmpty(GetPostfix()) ? "/Data/text/" : "/Data/text/" + GetPostfix() + "/";
				data = JsonReader.Deserialize<T>("{\"packs\":" + File.ReadAllText(Application.dataPath + folder + "Pack.txt") + "}");
			}
			return data;
		}
	}

	/// <summary>The sub-folder of Data/text that holds the data set; empty for the one set shipped.</summary>
	public static string GetPostfix()
	{
		return string.Empty;
	}
}
