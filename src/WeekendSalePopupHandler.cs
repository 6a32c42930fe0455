/*
 * Runs a weekend sale popup that fills in prices for two shop items, keeps a per-day show count in
 * PlayerPrefs, counts down to the sale end and buys items through the store service.
 * CanWeekendSale opens the sale only on Saturday and Sunday of even-numbered weeks for installs at
 * least three days old. It also writes the end time to WEEKENDSALE_END_DAY, which
 * CanShowWeekendButton and the CoTime countdown later read. CanShowWeekendPopup adds a
 * once-per-session flag and a limit of two shows per day. The countdown started on entry is
 * stopped on leave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PriveLio;
using TMPro;
using tk2dRuntime.TileMap;
using Holoville.HOTween;
using UnityEngine;

public class WeekendSalePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
  [SerializeField]
  private Camera cam;

  [SerializeField]
  private GameObject curtain;

  [SerializeField]
  private TextMeshPro textCoin;

  [SerializeField]
  private TextMeshPro weekendpackPrice;

  [SerializeField]
  private TextMeshPro captainspocketPrice;

  [SerializeField]
  private TextMeshPro leftTimeText;

  [SerializeField]
  private Transform coinImgTrans;

  /// <summary>
  /// Handle of the countdown started in OnEnterPopup, kept so OnLeavePopup can stop it.
  /// </summary>
  Coroutine coroutine = null;
  /// <summary>
  /// Blocks a second purchase while one is pending; it is cleared in the store callback whether or
  /// not the purchase succeeded.
  /// </summary>
  bool isBuy = false;

  public const string WEEKENDSALE_END_DAY = "WEEKENDSALE_END_DAY";

  private const string SHOWDAY = "WEEKEND_SHOW_DAY";
  private const string SHOWCOUNT = "WEEKEND_SHOW_COUNT";
  /// <summary>
  /// Static and only ever set to true in this class, so after the first show in a process
  /// CanShowWeekendPopup returns false.
  /// </summary>
  static bool didShowPopup = false;

  public WeekendSalePopupHandler()
  {
  }

  public void DoDataExchange()
  {
  }

  public void OnEnterPopup(object param)
  {
    didShowPopup = true;
    isBuy = false;
    PlaySceneHandler.UpdateCoin(textCoin);

    ShopItem item;

    // A missing shop item leaves the price label unchanged.
    item = Context.UncleBill.GetShopItemByID("weekendpack");
    if (item != null)
    {
      weekendpackPrice.text = string.Format("$ {0}", item.price);
    }

    item = Context.UncleBill.GetShopItemByID("captainspocket");
    if (item != null)
    {
      captainspocketPrice.text = string.Format("$ {0}", item.price);
    }

    // TimeSpan.Days counts whole 24-hour spans, not calendar dates. A show at 23:00 followed by
    // one at 08:00 the next day is 9 hours apart, gives Days 0 and does not reset the count.
    if (!PlayerPrefs.HasKey(SHOWDAY))
    {
      PlayerPrefs.SetString(SHOWDAY, DateTime.Now.ToString(CultureInfo.InvariantCulture));
    }
    else
    {
      // Saved and parsed in the invariant culture, so a change of device language still reads it.
      DateTime showDay = DateTime.Parse(PlayerPrefs.GetString(SHOWDAY), CultureInfo.InvariantCulture);
      if ((DateTime.Now - showDay).Days > 0)
      {
        PlayerPrefs.SetString(SHOWDAY, DateTime.Now.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetInt(SHOWCOUNT, 0);
      }
    }

    // The count includes this show, so after two entries within a day CanShowWeekendPopup blocks
    // further shows.
    int count = PlayerPrefs.GetInt(SHOWCOUNT, 0);
    count++;
    PlayerPrefs.SetInt(SHOWCOUNT, count);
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

  public static bool CanShowWeekendPopup()
  {
    // 게임중에 이 팝업을 보여준적이 있다면 더이상 보여주지 않는다.
    if (didShowPopup)
      return false;

    // Uses the same day rule as OnEnterPopup: under 24 hours since the stored time with two or
    // more shows blocks the popup, and otherwise the sale calendar decides.
    if (PlayerPrefs.HasKey(SHOWDAY))
    {
      DateTime showDay = DateTime.Parse(PlayerPrefs.GetString(SHOWDAY), CultureInfo.InvariantCulture);
      TimeSpan span = DateTime.Now - showDay;
      int count = PlayerPrefs.GetInt(SHOWCOUNT, 0);

      // 오늘 위켄드 세일을 두번 보여줬다면 더 이상 보여줄 필요 없으므로...
      if (span.Days <= 0 && count >= 2)
        return false;
    }

    return CanWeekendSale();
  }

  public static bool CanShowWeekendButton()
  {
    // The button stays visible until the stored end time passes, so it relies on CanWeekendSale
    // having written that time earlier.
    string endDayData = PlayerPrefs.GetString(WEEKENDSALE_END_DAY, string.Empty);
    if (!string.IsNullOrEmpty(endDayData))
    {
      // The end time is parsed without an explicit culture, unlike SHOWDAY.
      DateTime endDay = DateTime.Parse(PlayerPrefs.GetString(WEEKENDSALE_END_DAY));
      if (endDay > DateTime.Now)
        return true;
    }
    return false;
  }

  public static bool CanWeekendSale()
  {
    bool ret = false;

    // 인스톨한지 3일 이내일시 패스
    if ((DateTime.Now - Context.BMPlatform.installed).Days < 3)
      return ret;

    // 현재 주말인지...
    if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday || DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
    {
      //이번주차가 홀수인지 짝수인지 확인한다.
      DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
      Calendar cal = dfi.Calendar;
      // Where the culture's week starts on Sunday, Sunday's week number is lowered by one so
      // Saturday and Sunday fall in the same pair; elsewhere they already share a week.
      int week = cal.GetWeekOfYear(DateTime.Now, dfi.CalendarWeekRule, dfi.FirstDayOfWeek) - 1;
      if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday && dfi.FirstDayOfWeek == DayOfWeek.Sunday)
        week -= 1;

      // 짝수 주차일때만...
      if (week % 2 == 0)
      {
        string nextSaleDay = null;
        if (DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
        {
          // 토요일
          nextSaleDay = DateTime.Now.AddDays(2).ToString("yyyy/MM/dd 00:00:00");

          // 만약, 위켄드 세일 배너 버튼 노티피케이션을 안보내고 있다면 보낸다.
          LocalPushNotification.RegisterWeekendSalePush(1);

          ret = true;
        }
        else if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
        {
          // 일요일
          nextSaleDay = DateTime.Now.AddDays(1).ToString("yyyy/MM/dd 00:00:00");

          // 만약, 위켄드 세일 배너 버튼 노티피케이션을 안보내고 있다면 보낸다.
          LocalPushNotification.RegisterWeekendSalePush(0);

          ret = true;
        }
        else
          ret = false;

        // 토요일, 일요일 중에서만 호출된다
        PlayerPrefs.SetString(WEEKENDSALE_END_DAY, nextSaleDay);
        PlayerPrefs.Save();
      }

    }

    return ret;
  }

  #region COROUTINE
  IEnumerator CoTime()
  {
    // With no stored end time, the coroutine exits before touching the label.
    string endDayData = PlayerPrefs.GetString(WEEKENDSALE_END_DAY, string.Empty);
    if (string.IsNullOrEmpty(endDayData))
      yield break;

    DateTime endDay = DateTime.Parse(endDayData);
    TimeSpan span = endDay - DateTime.Now;
    // Days are folded into hours, so 1 day 3 hours 5 minutes shows as 27:03:05. This first write
    // sets the label even when the end time has already passed.
    leftTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours + span.Days * 24, span.Minutes, span.Seconds);

    while (endDay > DateTime.Now)
    {
      span = endDay - DateTime.Now;
      leftTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours + span.Days * 24, span.Minutes, span.Seconds);
      yield return new WaitForSeconds(1.0f);
    }
  }
  #endregion

  #region OnClick
  private void OnEscape()
  {
    Scene.ClosePopup("WeekendSalePopup");
  }

  private void OnClickClose()
  {
    BMSoundHelper.Play("btn_click");
    Scene.ClosePopup("WeekendSalePopup");
  }

  private void OnClickBuy(tk2dUIItem item)
  {
    if (isBuy)
      return;

    BMSoundHelper.Play("btn_click");

    // The button object's name is used as the shop item ID, so a button named weekendpack buys
    // that item.
    ShopItem shopItem = Context.UncleBill.GetShopItemByID(item.name);
    if (shopItem == null)
      return;

    isBuy = true;
    // The screen stays locked until the store callback calls Unlock, which happens on success and
    // on failure.
    Scene.Lock("Loading");

    StoreService.ProcessBuyItem(shopItem, (success) =>
    {
      if (success)
      {
        // In this callback only weekendpack adds wallet items: three hammer and one wave.
        if (item.name.Equals("weekendpack"))
        {
          Wallet.Gain("hammer", 3, "weekendsale");
          Wallet.Gain("wave", 1, "weekendsale");
        }

        Wallet.Save();

        // 10k 이상 이면.. 영구 광고 제거..
        if (PriveLio.Store.UncleBill.IsRich)
        {
          Context.AdManager.Stop();
          if (BannerAnchor.BannerActive)
          {
            BannerAnchor.BannerActive = false;
          }
        }

        // The coin is parented to this popup, starts 2 units above the pressed button and flies
        // straight to the coin icon in 0.7 seconds.
        GameObject go = BMPool.GetItem("CoinTrail", transform);
        float offset = 2f;
        go.transform.position = new Vector3(item.transform.position.x, item.transform.position.y + offset, item.transform.position.z - 1f);

        Vector3 goalWorld = new Vector3(coinImgTrans.position.x, coinImgTrans.position.y, coinImgTrans.position.z - 1f);

        TweenParms parms = new TweenParms().Prop("position", goalWorld).OnComplete(() =>
        {
          BMPool.Abandon(go);
          // The coin label is refreshed when the coin lands, and only then does the popup close.
          PlaySceneHandler.UpdateCoin(textCoin);
          Scene.ClosePopup("WeekendSalePopup");
        });
        HOTween.To(go.transform, 0.7f, parms);

      }

      // This runs right after the tween starts, so the lock lifts while the coin is still flying.
      isBuy = false;
      Scene.Unlock();
    });
  }
  #endregion
}
