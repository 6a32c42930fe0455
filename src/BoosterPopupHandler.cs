using PriveLio;
using PriveLio.Context;
using TMPro;
using UnityEngine;

/// <summary>
/// Offers one booster (the param, a PlaySceneHandler.ITEM) when the player has none left: one for
/// coins, or one for watching a video. Closes with true when the player got it, false otherwise.
/// </summary>
public class BoosterPopupHandler : MonoBehaviour, IPopupWnd
{
	/// <summary>Coins for one booster.</summary>
	private const int PRICE = 300;

	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;
	[SerializeField]
	private tk2dSprite icon;
	[SerializeField]
	private TextMeshPro itemCount;
	[SerializeField]
	private TextMeshPro price;
	[SerializeField]
	private TextMeshPro textCoin;
	[SerializeField]
	private GameObject btnVideo;

	private string itemKey;

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup");

		// The wallet key is the lower-case ITEM name, as PlaySceneItem and the Ready popup read it.
		itemKey = ((PlaySceneHandler.ITEM)param).ToString().ToLower();

		icon.SetSprite(string.Format("icon_item_{0}", itemKey));
		itemCount.text = string.Format("{0}", Wallet.GetItemCount(itemKey));
		price.text = string.Format("{0}", PRICE);
		btnVideo.SetActive(AdManager.IsPossibleToShowVideo());
		PlaySceneHandler.UpdateCoin(textCoin);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup");
	}

	private void Close(bool gotBooster)
	{
		Scene.ClosePopup(SeltaVex.WindowType.BoosterPopup.ToString(), gotBooster);
	}

	void OnClickBuy()
	{
		BMSoundHelper.Play("btn_click");

		// Without the coins the store opens over this popup.
		if (Wallet.GetItemCount("coin") < PRICE)
		{
			Scene.ShowPopup(SeltaVex.WindowType.StorePopup.ToString(), "nocoin", (parms) =>
			{
				PlaySceneHandler.UpdateCoin(textCoin);
			});
			return;
		}

		Wallet.Use("coin", PRICE, "booster");
		Wallet.Gain(itemKey, 1, "booster");
		Wallet.Save();

		Close(true);
	}

	void OnClickVideo()
	{
		BMSoundHelper.Play("btn_click");

		Scene.Lock();

		AdManager.ShowVideo("rewardad", (bool result) =>
		{
			Scene.Unlock();

			if (result)
			{
				Wallet.Gain(itemKey, 1, "booster_video");
				Wallet.Save();

				Close(true);
			}
			else
			{
				Scene.ShowPopup(SeltaVex.WindowType.NetworkErrorPopup.ToString());
			}
		});
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("btn_click");

		Close(false);
	}

	void OnEscape()
	{
		Close(false);
	}
}
