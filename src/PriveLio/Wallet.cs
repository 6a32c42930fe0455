using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JsonFx.Json;

namespace PriveLio
{
	/// <summary>
	/// The player's coins and boosters, keyed by the lower-case names the game uses (coin,
	/// highlight, bomb, hammer, wave, joker). Kept in PlayerPrefs under "wallet" as a JSON object of
	/// item and count; a new player starts with the shipped Data/text/wallet.txt.
	/// </summary>
	public static class Wallet
	{
		private const string KEY = "wallet";

		private static Dictionary<string, int> items;

		private static Dictionary<string, int> Items
		{
			get
			{
				if (items == null)
				{
					string json = PlayerPrefs.HasKey(KEY) ? PlayerPrefs.GetString(KEY) : File.ReadAllText(Application.dataPath + "/Data/text/wallet.txt");
					items = JsonReader.Deserialize<Dictionary<string, int>>(json);
				}
				return items;
			}
		}

		public static int GetItemCount(string itemId)
		{
			int count;
			return Items.TryGetValue(itemId, out count) ? count : 0;
		}

		/// <summary>The item held, or null when the player has never had it.</summary>
		public static InventoryItem Get(string itemId)
		{
			return Items.ContainsKey(itemId) ? new InventoryItem { itemId = itemId, count = Items[itemId] } : null;
		}

		/// <summary>Adds the amount; the reason only says where it came from.</summary>
		public static void Gain(string itemId, int amount, string reason)
		{
			Items[itemId] = GetItemCount(itemId) + amount;
		}

		/// <summary>Adds every reward of a shop item.</summary>
		public static void Gain(ShopItem item, string reason)
		{
			foreach (ShopItem.Package package in item.rewards)
				Gain(package.itemId, package.count, reason);
		}

		public static void Use(string itemId, int amount, string reason)
		{
			Items[itemId] = GetItemCount(itemId) - amount;
		}

		public static void Save()
		{
			PlayerPrefs.SetString(KEY, JsonWriter.Serialize(Items));
			PlayerPrefs.Save();
		}
	}
}
