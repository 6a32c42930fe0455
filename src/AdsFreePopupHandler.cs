using UnityEngine;
using TMPro;
using PriveLio;
using PriveLio.Diagnostics;

/// <summary>
/// The "remove ads" offer. The package scene queues it after a clear once the player has started
/// PLAY_COUNT levels since the app started or the offer last showed, unless the player has paid.
/// Buying goes through the store purchase; a paid purchase stops the ads.
/// </summary>
public class AdsFreePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private TextMeshPro priceText;

	/// <summary>Level starts, counted by the play scene; showing the offer starts the count again.</summary>
	public static int PlayCount;

	private const int PLAY_COUNT = 5;

	private bool isBuy = false;

	public static bool CanShowAdsFreePopup()
	{
		if (PriveLio.Store.UncleBill.IsRich)
			return false;
		return PlayCount >= PLAY_COUNT;
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup");
		isBuy = false;
		PlayCount = 0;
		ShopItem item = Context.UncleBill.GetShopItemByID("adsfree");
		if (item != null)
			priceText.text = string.Format("$ {0}", item.price);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("AdsFreePopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("btn_click");
		Scene.ClosePopup("AdsFreePopup");
	}

	/// <summary>A declined purchase leaves the offer open.</summary>
	void OnClickBuy()
	{
		if (isBuy)
			return;
		isBuy = true;
		BMSoundHelper.Play("btn_click");

		ShopItem item = Context.UncleBill.GetShopItemByID("adsfree");
		Debugger.Assert(item != null, "shopitem not found : adsfree");

		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(item, (success) =>
		{
			isBuy = false;
			Scene.Unlock();
			if (success)
			{
				Wallet.Save();
				if (PriveLio.Store.UncleBill.IsRich)
				{
					Context.AdManager.Stop();
					BannerAnchor.BannerActive = false;
				}
				Scene.ClosePopup("AdsFreePopup");
			}
		});
	}
}
