/*
 * Confirms and runs a purchase restore. OK locks the scene with "Loading" and requests every
 * restorable price ID. For each non-consumable shop item, the reward is granted when its first
 * reward item is absent or at zero count. After that the scene unlocks and the popup closes,
 * whatever the result. Cancel, background and back key only close.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;
using PriveLio.Store;
using SeltaVex;

public class RestorePopupHandler : MonoBehaviour, IPopupWnd
{
    #region Variables
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    #endregion

    #region Methods
    private void Init()
    {

    }
    #endregion

    #region Callbacks
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup");
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }
    /// <summary>
    /// 안드로이드 전용.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup(WindowType.RestorePopup.ToString());
    }

    /// <summary>
    /// 배경 누를경우 불림.
    /// </summary>
    void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");

        Scene.ClosePopup(WindowType.RestorePopup.ToString());
    }

    void OnClickCancel()
    {
        BMSoundHelper.Play("btn_click");

        Scene.ClosePopup(WindowType.RestorePopup.ToString());
    }
    
    void OnClickOK()
    {
        Scene.Lock("Loading");

        BMSoundHelper.Play("btn_click");

        PriveLio.Store.UncleBill.RestoreAllPurchases((string[] items) =>
        {
            if (items != null)
            {
                for(int i = 0; i < items.Length; i++)
                {
                    ShopItem shopItem = PriveLio.Context.UncleBill.GetShopItemByPriceID(items[i]);

                    // Consumable items and unknown price IDs are skipped.
                    if(shopItem != null && !shopItem.consumable)
                    {
                        // Only the first reward entry is checked to decide whether the item is
                        // already owned.
                        ShopItem.Package package = shopItem.rewards[0];

                        InventoryItem item = Wallet.Get(package.itemId);

                        // Already-owned items are not granted a second time.
                        if(item == null || item.count == 0)
                        {
                            Wallet.Gain(shopItem, "restore");
                        }
                    }
                }

                // The restored flag is stored only when the store returned a list.
                PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);
            }

            Debugger.Log("StoreService.ProcessRestoreAllPurchasesDetail <<< ");

            // Unlocks only if still locked, then always closes the popup.
            if (Scene.IsLocked)
            {
                Scene.Unlock();
            }

            Scene.ClosePopup(WindowType.RestorePopup.ToString());
        });
    }
    #endregion
}
