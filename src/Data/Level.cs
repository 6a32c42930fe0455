namespace Data
{
	/// <summary>
	/// One level: the fields EditorSceneHandler writes to a level file, its place in its pack, and
	/// its record (cleared, best stars), read from the save on first use.
	/// </summary>
	public class Level
	{
		public int width;
		public int height;
		public int levelCost;
		public int levelTime;
		public int carddeckcount;
		public int carddeckChancePercent;
		public int boardChancePercent;
		public int jokercardChancePercent;
		public int star1Score;
		public int star2Score;
		public int star3Score;
		public CardData[] cards;
		public int packIndex;
		public int levelIndex;

		private LevelRecord _record;

		public LevelRecord record
		{
			get
			{
				if (_record == null)
					_record = GameData.LoadRecord<LevelRecord>(Key);
				return _record;
			}
		}

		private string Key { get { return string.Format("record_level_{0}_{1}", packIndex, levelIndex); } }

		public void SaveContext()
		{
			GameData.SaveRecord(Key, record);
		}
	}
}
