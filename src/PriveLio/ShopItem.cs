using System.Collections.Generic;

namespace PriveLio
{
	/// <summary>A shop entry: its id, the store's product id, its price, and what it gives.</summary>
	public class ShopItem
	{
		/// <summary>One reward of a shop item: an item and how many.</summary>
		public class Package
		{
			public string itemId;
			public int count;
		}

		public string id;
		public string priceId;
		public string price;
		public bool consumable;
		public List<Package> rewards = new List<Package>();

		public string GetPrice()
		{
			return price;
		}
	}
}
