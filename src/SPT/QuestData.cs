namespace SPT
{
	/// <summary>One quest: its category, its number in that category, and its achievement key.</summary>
	public class QuestData
	{
		public string category;
		public int number;
		public string googlegameskey;
	}
}
