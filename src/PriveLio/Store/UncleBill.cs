using System;

namespace PriveLio.Store
{
	/// <summary>The paid-player state, purchase restore and the game's store page.</summary>
	public static class UncleBill
	{
		/// <summary>
		/// A paid player: one who holds "adsfree", which the ad-removal item gives and every item
		/// of 10k or more gives with it (permanent ad removal; see the shop table).
		/// </summary>
		public static bool IsRich
		{
			get { return Wallet.GetItemCount("adsfree") > 0; }
		}

		/// <summary>Opens the game's page in the store; review asks for the rating part.</summary>
		public static void OpenStore(object target, bool review)
		{
			Billing.BillingClient.OpenStorePage(review);
		}

		/// <summary>Calls back with the product ids restored, or null on failure.</summary>
		public static void RestoreAllPurchases(Action<string[]> onDone)
		{
			Billing.BillingClient.Restore(onDone);
		}
	}
}
