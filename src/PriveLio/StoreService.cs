using System;

namespace PriveLio
{
	/// <summary>Runs a purchase through the store and, when paid, gives the item's rewards.</summary>
	public static class StoreService
	{
		/// <summary>Calls back true when the item was paid for and its rewards are in the wallet; an unknown (null) item is not bought.</summary>
		public static void ProcessBuyItem(ShopItem item, Action<bool> onDone)
		{
			if (item == null)
			{
				onDone(false);
				return;
			}

			Billing.BillingClient.Purchase(item.priceId, paid =>
			{
				if (paid)
				{
					Wallet.Gain(item, "purchase");
					Wallet.Save();
				}
				onDone(paid);
			});
		}
	}
}
