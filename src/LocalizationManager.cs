using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// The game's texts, read once from the shipped Data/text/strings.txt (a JSON object of key and
/// text). An unknown key gives the key itself.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
	private Dictionary<string, string> strings;

	public string GetString(string key)
	{
		if (strings == null)
			strings = JsonReader.Deserialize<Dictionary<string, string>>(File.ReadAllText(Application.dataPath + "/Data/text/strings.txt"));

		string text;
		return strings.TryGetValue(key, out text) ? text : key;
	}
}
