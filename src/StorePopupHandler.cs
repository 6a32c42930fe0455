/*
 * Runs the coin store popup. On entry it refreshes the coin label, the reward-video button, the
 * item layout and prices, and hooks scroll events to dim the arrow at whichever end the list has
 * reached. A purchase goes through StoreService.ProcessBuyItem with the scene locked; its callback
 * grants starter-pack extras, stops ads once the player counts as a payer, and flies a pooled coin
 * to the balance. isBuy blocks a second purchase until that flow ends, and a watched video grants
 * 500 coins with the same coin flight.
 */
using System.Diagnostics;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;
using Data;
using Holoville.HOTween;
using TMPro;
using UnityEngine;

using Debugger = PriveLio.Diagnostics.Debugger;

public class StorePopupHandler : MonoBehaviour, IPopupWnd
{
#pragma warning disable 0649

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private Transform coinTrans;
    [SerializeField]
    private TextMeshPro textCoin;
    [SerializeField]
    private tk2dSprite[] arrows;
    [SerializeField]
    private tk2dUIScrollableArea scrollableArea;
    [SerializeField]
    private Transform[] items;
    [SerializeField]
    private TextMeshPro[] itemsCost;
    [SerializeField]
    private LocalizationText videoText;
    [SerializeField]
    private tk2dSlicedSprite videobtnImage;

#pragma warning restore 0649

    /// <summary>
    /// Mirrors ad availability as last checked by SetVideoBtn; OnClickVideo does nothing while it
    /// is false.
    /// </summary>
    private bool canVideoReward;
    /// <summary>
    /// Set when a purchase starts and cleared on failure, for adsfree, or when the coin flight
    /// ends, so taps in between are ignored.
    /// </summary>
    private bool isBuy;

    private void Init()
    {

    }

    public void DoDataExchange()
    {

    }

    /// <summary>
    /// Value runs from 0 at the start to 1 at the end: at 0 the first arrow is dimmed to half
    /// alpha, at 1 the second is, and in between both are opaque.
    /// </summary>
    void OnScroll(tk2dUIScrollableArea scroll)
    {
        Color color = Color.white;

        if (scroll.Value <= 0)
        {
            arrows[1].color = color;
            color.a = 0.5f;
            arrows[0].color = color;
        }
        else if (scroll.Value >= 1.0f)
        {
            arrows[0].color = color;
            color.a = 0.5f;
            arrows[1].color = color;
        }
        else
        {
            arrows[0].color = color;
            arrows[1].color = color;
        }
    }

    public void OnEnterPopup(object param)
    {
        isBuy = false;

        BMSoundHelper.Play("popup");

        PlaySceneHandler.UpdateCoin(textCoin);
        SetVideoBtn();
        UpdateItem();
        SetPrice();

        // Paired with the unsubscribe in OnLeavePopup so reopening does not add a second handler;
        // the direct call sets the arrows for the current position.
        scrollableArea.OnScroll += OnScroll;
        OnScroll(scrollableArea);

        // When opened with nocoin, the store may show the first-offer popup on top and refresh the
        // coin label when it closes.
        if (param != null)
        {
            string result = param as string;
            if (result != null && result.Equals("nocoin"))
            {
                if (FirstOfferPopupHandler.CanShowFirstOfferPopupInStorePopup())
                {
                    Scene.ShowPopup("FirstOfferPopup", null, fp =>
                    {
                        PlaySceneHandler.UpdateCoin(textCoin);
                    });
                }
            }
        }
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");

        scrollableArea.OnScroll -= OnScroll;
    }

    private void SetVideoBtn()
    {
        if (PriveLio.Context.AdManager.IsPossibleToShowVideo() == true)
        {
            videoText.SetText("store_reward_b");
            canVideoReward = true;
            videobtnImage.SetSprite("btn_blue_m");
        }
        else
        {
            videoText.SetText("store_noreward_b");
            canVideoReward = false;
            videobtnImage.SetSprite("btn_grey_m");
        }
    }

    private void SetPrice()
    {
        ShopItem shop = null;
        // Looks each item up by its GameObject name; the loop stops before the last entry in
        // items, which gets no price text here. itemsCost must line up index for index with items.
        for (int i = 0; i < items.Length - 1; i++)
        {
            shop = PriveLio.Context.UncleBill.GetShopItemByID(items[i].name);
            itemsCost[i].text = string.Format("$ {0}", shop.GetPrice());
        }
    }

    private void UpdateItem()
    {
        // After the starter pack is bought, item 0 is hidden and the rest shift into the offsets
        // from posX[i - 1], with a shorter scroll length. Each array needs one entry per item it
        // places.
        if (PlayerPrefs.HasKey("BEGINNERITEM"))
        {
            float[] posX = new float[] { -11, 2.2f, -4, 2.2f, 8.4f, 8.4f, 14.6f, -4 };
            items[0].gameObject.SetActive(false);

            for (int i = 1; i < items.Length; i++)
            {
                items[i].localPosition = new Vector3(posX[i - 1], items[i].localPosition.y, items[i].localPosition.z);
            }
            // The scroll length drops from 27 to 19 with the starter pack gone.
            scrollableArea.ContentLength = 19f;
        }
        else
        {
            float[] posX = new float[] { -11, -3, 10.2f, 4, 10.2f, 16.4f, 16.4f, 22.6f, 4 };
            items[0].gameObject.SetActive(true);
            for (int i = 0; i < items.Length; i++)
            {
                items[i].localPosition = new Vector3(posX[i], items[i].localPosition.y, items[i].localPosition.z);
            }
            scrollableArea.ContentLength = 27f;
        }
    }

    void OnEscape()
    {
        Scene.ClosePopup("StorePopup");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");

        Scene.ClosePopup("StorePopup");
    }

    /// <summary>
    /// The tapped item's GameObject name is its shop id. isFirst is read before buying, so a
    /// success that turns IsRich on marks the first purchase.
    /// </summary>
    private void OnClickBuy(tk2dUIItem _item)
    {
        if (isBuy)
        {
            return;
        }

        isBuy = true;

        BMSoundHelper.Play("btn_click");

        string itemKeyname = _item.name;
        ShopItem item = PriveLio.Context.UncleBill.GetShopItemByID(itemKeyname);
        Debugger.Assert(item != null, "shopitem not found : " + itemKeyname);

        bool isFirst = UncleBill.IsRich == false;

        // The unlock at the end of the callback runs on every path, but isBuy can stay set until
        // the coin flight finishes.
        Scene.Lock("Loading");

        StoreService.ProcessBuyItem(item, OnFinishProcessBuyItem);

        void OnFinishProcessBuyItem(bool success)
        {
            if (success)
            {
                Wallet.Save();

                // 스타터 2만원 아이템
                if (itemKeyname.Equals("beginnersluck"))
                {
                    Wallet.Gain("highlight", 3, "beginnersluck");
                    Wallet.Gain("hammer", 2, "beginnersluck");
                    Wallet.Gain("wave", 2, "beginnersluck");
                    Wallet.Gain("joker", 2, "beginnersluck");
                    Wallet.Save();

                    PlayerPrefs.SetInt("BEGINNERITEM", 1);
                    PlayerPrefs.Save();
                    // Re-lays out the list now that BEGINNERITEM is set, which hides the starter
                    // pack.
                    UpdateItem();
                }

                if (UncleBill.IsRich)
                {
                    if (isFirst)
                    {
                        int packIndex = DataContainer<Root>.Data.gameData.record.currentPackageIndex;
                        int levelIndex = DataContainer<Root>.Data.gameData.record.currentLevelIndex;

                        // Logged one-based and zero-padded: pack index 0 with level index 4
                        // becomes 01_05.
                        string nppLevel = string.Format("{0:D2}_{1:D2}", packIndex + 1, levelIndex + 1);

                        DWATTHelper.logEvent("FIRST_PURCHASE", nppLevel);
                    }

                    // 광고제거 패키지 
                    PriveLio.Context.AdManager.Stop();
                    if (BannerAnchor.BannerActive)
                    {
                        BannerAnchor.BannerActive = false;
                    }
                }

                // adsfree grants no coins, so it skips the coin flight and clears isBuy straight
                // away.
                if (itemKeyname.Equals("adsfree") == false)
                {
                    GameObject go = BMPool.GetItem("CoinTrail", transform);
                    float delta = 2.0f;

                    // or 2만원 패키지
                    if (itemKeyname.Equals("beginnersluck") || itemKeyname.Equals("27500coins"))
                    {
                        // These two items start the coin 3 units above the button instead of 2;
                        // both ends of the flight sit one unit lower on z than the button and the
                        // coin label.
                        delta = 3.0f;
                    }

                    go.transform.position = new Vector3(_item.transform.position.x, _item.transform.position.y + delta, _item.transform.position.z - 1);
                    Vector3 target = new Vector3(coinTrans.position.x, coinTrans.position.y, coinTrans.position.z - 1);
                    TweenParms tween = new TweenParms().Prop("position", target).OnComplete(() =>
                        {
                            BMPool.Abandon(go);
                            PlaySceneHandler.UpdateCoin(textCoin);
                            isBuy = false;
                        });
                    HOTween.To(go.transform, 0.7f, tween);
                }
                else
                {
                    isBuy = false;
                }
            }
            else
            {
                isBuy = false;
            }

            Scene.Unlock();
        }
    }

    private void OnClickRestore()
    {
        BMSoundHelper.Play("btn_click");

        Scene.ShowPopup("RestorePopup");
    }

    /// <summary>
    /// Grants a fixed 500 coins for a watched ad. SetVideoBtn runs only after the coin lands, so
    /// the button shows the new ad availability once the animation ends. isBuy does not gate this
    /// path.
    /// </summary>
    private void OnClickVideo(tk2dUIItem _item)
    {
        if (canVideoReward == false)
        {
            return;
        }

        BMSoundHelper.Play("btn_click");

        Scene.Lock();

        PriveLio.Context.AdManager.ShowVideo("rewardad", result =>
        {
            if (result == true)
            {
                Wallet.Gain("coin", 500, "store_video");

                Wallet.Save();

                GameObject go = BMPool.GetItem("CoinTrail", transform);
                float delta = 2.0f;
                go.transform.position = new Vector3(_item.transform.position.x, _item.transform.position.y + delta, _item.transform.position.z - 1);
                Vector3 target = new Vector3(coinTrans.position.x, coinTrans.position.y, coinTrans.position.z - 1);
                TweenParms tween = new TweenParms().Prop("position", target).OnComplete(() =>
                {
                    SetVideoBtn();
                    BMPool.Abandon(go);
                    PlaySceneHandler.UpdateCoin(textCoin);
                });
                HOTween.To(go.transform, 0.7f, tween);
            }
            else
            {
                Scene.ShowPopup("NetworkErrorPopup");
            }
            Scene.Unlock();
        });
    }

}
