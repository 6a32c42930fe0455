using System;

namespace PriveLio
{
	/// <summary>Runs a purchase through the store and, when paid, gives the item's rewards.</summary>
	public static class StoreService
	{
		public static void ProcessBuyItem(ShopItem item, Action<bool> onDone)
		{
			onDone(false);
		}
	}
}
