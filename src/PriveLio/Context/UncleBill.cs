using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

namespace PriveLio.Context
{
	/// <summary>The shop catalogue (the shipped Data/text/shop.txt), looked up by the game's item id or by the store's product id.</summary>
	public static class UncleBill
	{
		private static List<ShopItem> items;

		private static List<ShopItem> Items
		{
			get
			{
				if (items == null)
					items = JsonReader.Deserialize<List<ShopItem>>(File.ReadAllText(Application.dataPath + "/Data/text/shop.txt"));
				return items;
			}
		}

		/// <summary>The item, or null when no item has that id.</summary>
		public static ShopItem GetShopItemByID(string id)
		{
			return Items.Find(item => item.id == id);
		}

		public static ShopItem GetShopItemByPriceID(string priceId)
		{
			return Items.Find(item => item.priceId == priceId);
		}
	}
}
