using System;

namespace PriveLio.Store
{
	/// <summary>The paid-player state, purchase restore and the game's store page.</summary>
	public static class UncleBill
	{
		public static bool IsRich
		{
			get { return false; }
		}

		public static void OpenStore(object target, bool review)
		{
		}

		/// <summary>Calls back with the product ids restored, or null on failure.</summary>
		public static void RestoreAllPurchases(Action<string[]> onDone)
		{
			onDone(new string[0]);
		}
	}
}
