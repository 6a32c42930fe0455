using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JsonFx.Json;

namespace SPT
{
	/// <summary>
	/// The quests of the shipped Data/text/quest.txt by category, in table order, and the player's
	/// progress on them. Each category keeps one count in PlayerPrefs under "quest_count_&lt;category&gt;":
	/// a sum for days played, plays, missed cards, combo bonuses and removed special cards, the best
	/// value for the longest combo, and the game's own total for cleared levels and stars. A quest
	/// whose count is reached is recorded under "quest_&lt;category&gt;_&lt;number&gt;" as 1 (done, to be
	/// claimed), and as 2 once claimed.
	/// </summary>
	public class QuestManager : Singleton<QuestManager>
	{
		public const int STATE_PROGRESS = 0;
		public const int STATE_DONE = 1;
		public const int STATE_CLAIMED = 2;

		public Dictionary<string, List<QuestData>> Quests = new Dictionary<string, List<QuestData>>();

		public QuestManager()
		{
			List<QuestData> table = JsonReader.Deserialize<List<QuestData>>(File.ReadAllText(Application.dataPath + "/Data/text/quest.txt"));
			foreach (QuestData quest in table)
			{
				if (!Quests.ContainsKey(quest.category))
					Quests[quest.category] = new List<QuestData>();
				Quests[quest.category].Add(quest);
			}
		}

		/// <summary>Quests done and not yet claimed.</summary>
		public int CanGetQuestCount
		{
			get
			{
				int count = 0;
				foreach (var kvp in Quests)
				{
					foreach (QuestData quest in kvp.Value)
					{
						if (GetState(quest) == STATE_DONE)
							count++;
					}
				}
				return count;
			}
		}

		public int GetCount(string category)
		{
			return PlayerPrefs.GetInt("quest_count_" + category, 0);
		}

		public int GetState(QuestData quest)
		{
			return PlayerPrefs.GetInt(StateKey(quest), STATE_PROGRESS);
		}

		/// <summary>Marks a done quest claimed; the caller pays its reward.</summary>
		public void Claim(QuestData quest)
		{
			PlayerPrefs.SetInt(StateKey(quest), STATE_CLAIMED);
			PlayerPrefs.Save();
		}

		/// <summary>Counts one for each calendar day the game is started on; the day last counted is
		/// kept under "quest_lastvisitday".</summary>
		public void UpdateVisitDayQuest()
		{
			string today = System.DateTime.Now.ToString("yyyy-MM-dd");
			if (PlayerPrefs.GetString("quest_lastvisitday", "") == today)
				return;
			PlayerPrefs.SetString("quest_lastvisitday", today);
			Add("visitday", 1);
		}

		public void UpdatePlayCountQuest() { Add("playcount", 1); }
		public void UpdateMissCardQuest() { Add("misscardcount", 1); }
		public void UpdateClearLevelQuest(int levelClearCount) { Best("clearlevel", levelClearCount); }
		public void UpdateGainStarQuest(int totalStarCount) { Best("gainstar", totalStarCount); }
		public void UpdateComboQuest(int combo) { Best("combo", combo); }
		public void UpdateComboBonusQuest(int count) { Add("combobonus", count); }
		public void UpdateRemoveCurtainCardQuest(int count) { Add("removedevicecount (curtain)", count); }
		public void UpdateRemoveFishnCrabCardQuest(int count) { Add("removedevicecount (fish&crab)", count); }
		public void UpdateRemoveMoveCardQuest(int count) { Add("removedevicecount (move)", count); }
		public void UpdateRemoveMoss2CardQuest(int count) { Add("removedevicecount (moss2)", count); }
		public void UpdateRemoveMoss3CardQuest(int count) { Add("removedevicecount (moss3)", count); }
		public void UpdateRemoveRandomCardQuest(int count) { Add("removedevicecount (random)", count); }

		private void Add(string category, int amount)
		{
			SetCount(category, GetCount(category) + amount);
		}

		private void Best(string category, int value)
		{
			if (value > GetCount(category))
				SetCount(category, value);
		}

		/// <summary>Stores the count and records every quest of the category it reaches.</summary>
		private void SetCount(string category, int count)
		{
			PlayerPrefs.SetInt("quest_count_" + category, count);
			foreach (QuestData quest in Quests[category])
			{
				if (count >= quest.count && !PlayerPrefs.HasKey(StateKey(quest)))
					PlayerPrefs.SetInt(StateKey(quest), STATE_DONE);
			}
			PlayerPrefs.Save();
		}

		private static string StateKey(QuestData quest)
		{
			return string.Format("quest_{0}_{1}", quest.category, quest.number);
		}
	}
}
