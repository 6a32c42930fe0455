using System.Collections.Generic;

namespace SPT
{
	/// <summary>Quest progress by category, and how many finished quests wait to be claimed.</summary>
	public class QuestManager : Singleton<QuestManager>
	{
		public Dictionary<string, List<QuestData>> Quests = new Dictionary<string, List<QuestData>>();

		public int CanGetQuestCount
		{
			get { return 0; }
		}

		public void UpdatePlayCountQuest() { }
		public void UpdateMissCardQuest() { }
		public void UpdateClearLevelQuest(int levelClearCount) { }
		public void UpdateGainStarQuest(int totalStarCount) { }
		public void UpdateComboQuest(int combo) { }
		public void UpdateComboBonusQuest(int count) { }
		public void UpdateRemoveCurtainCardQuest(int count) { }
		public void UpdateRemoveFishnCrabCardQuest(int count) { }
		public void UpdateRemoveMoveCardQuest(int count) { }
		public void UpdateRemoveMoss2CardQuest(int count) { }
		public void UpdateRemoveMoss3CardQuest(int count) { }
		public void UpdateRemoveRandomCardQuest(int count) { }
	}
}
