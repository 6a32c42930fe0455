namespace Data
{
	/// <summary>
	/// One pack of levels, in the shape EditorSceneHandler.MakePackage writes to Pack.txt. Its record
	/// is the saved clear state, read from the save on first use.
	/// </summary>
	public class Pack
	{
		public string name;
		public int index;
		public string desc;
		public int reward;
		public Level[] levels;

		private PackRecord _record;

		public PackRecord record
		{
			get
			{
				if (_record == null)
					_record = GameData.LoadRecord<PackRecord>(Key);
				return _record;
			}
		}

		private string Key { get { return string.Format("record_pack_{0}", index); } }

		public void SaveContext()
		{
			GameData.SaveRecord(Key, record);
		}
	}
}
