namespace Data
{
	/// <summary>
	/// One board card of a level file. cardNumber 0 means a random rank; moveTurn is also the layer
	/// count of a multi-barrier card; bottomCards lists the covered cards as "x,y,z/x,y,z".
	/// </summary>
	public class CardData
	{
		public int x;
		public int y;
		public int z;
		public int cardNumber;
		public int cardAbility;
		public string matrix4x4;
		public int moveTurn;
		public int randomChancePercent;
		public string bottomCards;
	}
}
