namespace SPT
{
	/// <summary>
	/// One quest of the shipped quest table: its category, its number in that category (from 1), the
	/// count of the category it asks for, the coins it pays, the text key of its description (a
	/// format taking the count) and its achievement key (empty when it is no achievement).
	/// </summary>
	public class QuestData
	{
		public string category;
		public int number;
		public int count;
		public int reward;
		public string desc;
		public string googlegameskey;
	}
}
