/*
 * Runs a limited-time first-purchase offer popup, together with the static checks that decide when
 * the popup or its button may appear. The checks read PlayerPrefs timestamps and flags, the
 * per-process DidShowPopup flag and LevelClearCount. Entering the popup starts or renews a 12-hour
 * sale window stored under FIRST_OFFER_END_DAY, and counts how often it was shown that day. It
 * then starts CoTime, which counts down the window on screen until OnLeavePopup stops it. A
 * successful purchase through StoreService flies two coin trails to the coin icon and then closes
 * the popup.
 */
using PriveLio;
using PriveLio.Service;
using BMCommon;
using BMCommon.UICommon;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

public class FirstOfferPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private Camera          cam;
    [SerializeField]
    private GameObject      curtain;

    [SerializeField]
    private TextMeshPro priceText;
    [SerializeField]
    private TextMeshPro leftSaleTimeText;
    [SerializeField]
    private TextMeshPro textCoin;

    [SerializeField]
    Transform coinImgTrans;
    [SerializeField]
    Transform coinStart1;
    [SerializeField]
    Transform coinStart2;
    
    /// <summary>
    /// Prevents a second purchase request until the store callback has run; the callback clears it
    /// whether or not the purchase succeeded.
    /// </summary>
    private bool isBuy = false;

    /// <summary>
    /// Kept so OnLeavePopup can stop the countdown started on entry.
    /// </summary>
    private Coroutine coroutine = null;

    /// <summary>
    /// Both chance checks require this count to be above zero, along with the level conditions.
    /// </summary>
    public static int LevelClearCount = 0;

    /// <summary>
    /// The stored value is the sale window's end time, written with the invariant culture so it
    /// parses back the same on any device locale.
    /// </summary>
    public const string FIRST_OFFER_END_DAY = "FIRST_OFFER_START_DAY";
    private const string ONEDAY_SHOW_COUNT = "DAY_SHOW_COUNT";
    /// <summary>
    /// ONEDAY_SHOW_COUNT counts showings since the timestamp in this key. CanShowFirstOfferPopup
    /// stops showing the popup after two showings until at least a full day has passed.
    /// </summary>
    private const string ONEDAY_SHOW_COUNT_DATE = "ONEDAY_SHOW_COUNT_DATE";

    /// <summary>
    /// This static flag lasts for the whole process. Once the popup has been entered, all three
    /// popup checks return false until the next launch.
    /// </summary>
    public static bool DidShowPopup;

    #region IpopupWnd
    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        isBuy = false;
        PlaySceneHandler.UpdateCoin(textCoin);
        ShopItem shopItem = Context.UncleBill.GetShopItemByID("firstoffer");
        if (shopItem != null)
        {
            // The price label is only filled when the shop item exists; otherwise it keeps
            // whatever text it already had.
            priceText.text = string.Format("$ {0}", shopItem.price);
        }
        DidShowPopup = true;

        //first offer가 보여진 시간을 기록
        var endDayKey = PlayerPrefs.GetString(FIRST_OFFER_END_DAY, string.Empty);
        // An unexpired window is left alone, so reopening within the 12 hours keeps the same end
        // time. An expired or missing window restarts 12 hours from now.
        if (!string.IsNullOrEmpty(endDayKey))
        {
            DateTime endDay = DateTime.Parse(endDayKey, CultureInfo.InvariantCulture);
            //시간이 지났으면 지금부터 설정
            if(endDay < DateTime.Now)
                PlayerPrefs.SetString(FIRST_OFFER_END_DAY, DateTime.Now.AddHours(12).ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            PlayerPrefs.SetString(FIRST_OFFER_END_DAY, DateTime.Now.AddHours(12).ToString(CultureInfo.InvariantCulture));
        }

        // The count resets only after a full 24 hours from the stored timestamp, not at midnight.
        // For example, a timestamp from 20:00 and a check at 19:00 the next day give Days equal to
        // 0, so there is no reset.
        if (!PlayerPrefs.HasKey(ONEDAY_SHOW_COUNT_DATE))
        {
            PlayerPrefs.SetString(ONEDAY_SHOW_COUNT_DATE, DateTime.Now.ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            DateTime prevDate = DateTime.Parse(PlayerPrefs.GetString(ONEDAY_SHOW_COUNT_DATE, DateTime.Now.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            DateTime now = DateTime.Now;

            //하루가 지났으면 횟수 초기화
            if ((now - prevDate).Days > 0)
            {
                PlayerPrefs.SetString(ONEDAY_SHOW_COUNT_DATE, DateTime.Now.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.SetInt(ONEDAY_SHOW_COUNT, 0);
            }
        }

        // The current showing is counted here and saved at once. The limit check in
        // CanShowFirstOfferPopup therefore sees this showing even if the app quits.
        int showCount = PlayerPrefs.GetInt(ONEDAY_SHOW_COUNT, 0);
        showCount++;
        PlayerPrefs.SetInt(ONEDAY_SHOW_COUNT, showCount);
        PlayerPrefs.Save();

        coroutine = StartCoroutine(CoTime());
    }

    public void OnLeavePopup()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }
    #endregion

    /// <summary>
    /// The || short-circuits. When CanShowPopupForChance returns true, having just written its
    /// one-time key, CanShowFirstOfferPopup is not evaluated at all.
    /// </summary>
    public static bool CanShowPopup()
    {
        if (CanShowPopupForChance() || CanShowFirstOfferPopup())
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 기회
    /// </summary>
    /// <returns></returns>
    public static bool CanShowPopupForChance()
    {
        ///리치유저는 보여주지 않음
        if (PriveLio.Store.UncleBill.IsRich)
        {
            return false;
        }
        //이번 실행 단계에서 보여준적 있으면 false

        if (DidShowPopup == true)
            return false;

        // This key is written whenever a chance check returns true, and its presence alone makes
        // both chance checks return false afterwards. The key is shared with
        // CanShowFirstOfferPopupInStorePopup, so at most one of the two checks ever succeeds.
        var timeoutKey = "FIRST_OFFER_CHANCE";

        if (PlayerPrefs.HasKey(timeoutKey))
        {
            return false;
        }

        // The player needs a package index of at least 3 and a level index of at least 12, plus at
        // least one recorded clear. For example, package 4 at level 5 fails the level condition.
        if (DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex >= 3 &&
                DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex >= 12 &&
                    LevelClearCount > 0)
        {
            PlayerPrefs.SetInt(timeoutKey, 1);
            PlayerPrefs.Save();
            return true;
        }

        return false;
    }

    /// <summary>
    /// 상점에서 만
    /// </summary>
    /// <returns></returns>
    public static bool CanShowFirstOfferPopupInStorePopup()
    {
        ///리치유저는 보여주지 않음
        if (PriveLio.Store.UncleBill.IsRich)
        {
            return false;
        }
        //이번 실행 단계에서 보여준적 있으면 false

        if (DidShowPopup == true)
            return false;

        var timeoutKey = "FIRST_OFFER_CHANCE";

        if (PlayerPrefs.HasKey(timeoutKey))
        {
            return false;
        }
        else
        {
            // This is the range the other chance check does not cover. Any package below 3
            // qualifies with no clear needed, package 3 below level 12 qualifies with at least one
            // clear, and higher packages never qualify.
            if (DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex == 3)
            {
                if (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < 12 &&
                    LevelClearCount > 0)
                {
                    PlayerPrefs.SetInt(timeoutKey, 1);
                    PlayerPrefs.Save();
                    return true;
                }
            }
            else if (DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex < 3)
            {
                PlayerPrefs.SetInt(timeoutKey, 1);
                PlayerPrefs.Save();
                return true;
            }
        }

        return false;
    }

    public static bool CanShowFirstOfferPopup()
    {
        ///리치유저는 보여주지 않음
        if (PriveLio.Store.UncleBill.IsRich)
        {
            return false;
        }

        //이번 실행 단계에서 보여준적 있으면 false
        if (DidShowPopup == true)
            return false;

        var endDayKey = PlayerPrefs.GetString(FIRST_OFFER_END_DAY, string.Empty);

        if (!string.IsNullOrEmpty(endDayKey))
        {
            DateTime offerTime = DateTime.Parse(PlayerPrefs.GetString(FIRST_OFFER_END_DAY), CultureInfo.InvariantCulture);

            DateTime now = DateTime.Now;

            //판매 기간 중
            if(offerTime > now)
            {
                string dateKey = PlayerPrefs.GetString(ONEDAY_SHOW_COUNT_DATE, DateTime.Now.ToString(CultureInfo.InvariantCulture));
                int showCount = PlayerPrefs.GetInt(ONEDAY_SHOW_COUNT, 0);

                DateTime showCountDate = DateTime.Parse(dateKey, CultureInfo.InvariantCulture);
                if ((now - showCountDate).Days <= 0 && showCount >= 2)
                {
                    return false;
                }
                return true;
            }
            else
            {
                //판매 종료 7일 뒤에 보여준다
                DateTime endDay = offerTime.AddDays(7);
                string lastKey = "FIRSTOFFER_AFTER_7DAY";

                //시간이 지났고 아직 표시하지 않았으면 true
                if (endDay <= now && !PlayerPrefs.HasKey(lastKey))
                {
                    PlayerPrefs.SetInt(lastKey, 1);
                    PlayerPrefs.Save();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the popup checks, this one ignores DidShowPopup and the daily count. It is true only
    /// while the stored sale window has not yet ended.
    /// </summary>
    public static bool CanShowFirstOfferButton()
    {
        ///리치유저는 보여주지 않음
        if (PriveLio.Store.UncleBill.IsRich)
        {
            return false;
        }

        //보상표시후 12시간
        var endDayKey = PlayerPrefs.GetString(FIRST_OFFER_END_DAY, string.Empty);

        if (!string.IsNullOrEmpty(endDayKey))
        {
            DateTime endDay = DateTime.Parse(PlayerPrefs.GetString(FIRST_OFFER_END_DAY), CultureInfo.InvariantCulture);

            DateTime now = DateTime.Now;

            //시간이 지났으면 false 반환
            if (endDay > now)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 남은 시간
    /// </summary>
    /// <returns></returns>
    private IEnumerator CoTime()
    {
        // The first label is written before the loop, so the timer is correct the moment the popup
        // opens. OnEnterPopup sets the end time before starting this coroutine, so the key is
        // present. The format shows only hours, minutes and seconds, which covers the 12-hour
        // window.
        DateTime endDay = DateTime.Parse(PlayerPrefs.GetString(FIRST_OFFER_END_DAY), CultureInfo.InvariantCulture);

        TimeSpan span = endDay - DateTime.Now;
        leftSaleTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
        while (endDay > DateTime.Now)
        {
            span = endDay - DateTime.Now;
            leftSaleTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
            yield return new WaitForSeconds(1f);
        }
    }

    private void OnEscape()
    {
        Scene.ClosePopup( "FirstOfferPopup" );
    }

    /// <summary>
    /// 닫기 버튼 클릭
    /// </summary>
    private void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup( "FirstOfferPopup" );
    }

    /// <summary>
    /// 구매 버튼 클릭
    /// </summary>
    private void OnClickBuy()
    {
        if( isBuy )
        {
            return;
        }

        BMSoundHelper.Play("btn_click");
        var item = Context.UncleBill.GetShopItemByID( "firstoffer" );
        if( item == null )
        {
            return;
        }

        isBuy = true;
        // The lock and isBuy are released together in the callback, whether or not the purchase
        // succeeded.
        Scene.Lock("Loading");
        StoreService.ProcessBuyItem( item, ( success ) =>
        {
            if( success )
            {
                Wallet.Save();

                // When the purchase leaves the player marked rich, ads are stopped and the banner
                // is hidden. The same rich flag also makes every show check in this class return
                // false from then on.
                if( PriveLio.Store.UncleBill.IsRich )
                {
                    Context.AdManager.Stop();
                    if(BannerAnchor.BannerActive)
                    {
                        BannerAnchor.BannerActive = false;
                    }
                }

                // Both trails are pooled under this transform and tween over 0.7s to a point 1
                // unit nearer in z than the coin icon. Only the second trail's completion
                // refreshes the coin text and closes the popup.
                var trail = BMPool.GetItem( "CoinTrail", transform );
                trail.transform.position = new Vector3( coinStart1.position.x
                                                      , coinStart1.position.y
                                                      , coinStart1.position.z-1f );
                Vector3 position = new Vector3( coinImgTrans.position.x
                                              , coinImgTrans.position.y
                                              , coinImgTrans.position.z - 1f );
                var tweenParms = new TweenParms().Prop( "position", position )
                                                    .OnComplete( () =>
                                                                {
                                                                    BMPool.Abandon( trail );
                                                                } );
                HOTween.To( trail.transform, 0.7f, tweenParms );

                var trail2 = BMPool.GetItem( "CoinTrail", transform );
                trail2.transform.position = new Vector3( coinStart2.position.x
                                                      , coinStart2.position.y
                                                      , coinStart2.position.z - 1f );

                tweenParms = new TweenParms().Prop( "position", position )
                                                    .OnComplete( () =>
                                                                {
                                                                    BMPool.Abandon( trail2 );
                                                                    PlaySceneHandler.UpdateCoin(textCoin);

                                                                    Scene.ClosePopup( "FirstOfferPopup" );

                                                                } );
                HOTween.To( trail2.transform, 0.7f, tweenParms );
            }
            isBuy = false;

            Scene.Unlock();
        } );
    }
}
