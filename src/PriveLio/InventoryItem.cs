namespace PriveLio
{
	/// <summary>An item the player holds and how many.</summary>
	public class InventoryItem
	{
		public string itemId;
		public int count;
	}
}
