using UnityEngine;
using JsonFx.Json;

namespace Data
{
	/// <summary>
	/// The player's progress: the pack and level reached, zero-based. Records are kept in
	/// PlayerPrefs as JSON, one key each.
	/// </summary>
	public class GameData
	{
		private const string KEY = "record_game";

		private GameRecord _record;

		public GameRecord record
		{
			get
			{
				if (_record == null)
					_record = LoadRecord<GameRecord>(KEY);
				return _record;
			}
		}

		public void SaveContext()
		{
			SaveRecord(KEY, record);
		}

		internal static T LoadRecord<T>(string key) where T : new()
		{
			return PlayerPrefs.HasKey(key) ? JsonReader.Deserialize<T>(PlayerPrefs.GetString(key)) : new T();
		}

		internal static void SaveRecord(string key, object record)
		{
			PlayerPrefs.SetString(key, JsonWriter.Serialize(record));
			PlayerPrefs.Save();
		}
	}
}
