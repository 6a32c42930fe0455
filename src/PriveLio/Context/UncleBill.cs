namespace PriveLio.Context
{
	/// <summary>The shop catalogue, looked up by the game's item id or by the store's product id.</summary>
	public static class UncleBill
	{
		public static ShopItem GetShopItemByID(string id)
		{
			return null;
		}

		public static ShopItem GetShopItemByPriceID(string priceId)
		{
			return null;
		}
	}
}
