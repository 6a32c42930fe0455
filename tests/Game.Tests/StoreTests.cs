/*
 * Drives the game through Harness scripts of clicks, waits and "show" dumps to check the store,
 * purchases, the first offer and the weekend sale. Fresh wipes the save and the static fake
 * billing and notification state, then calls Run, which writes prefs, saves them and boots a new
 * run on the main screen. Results are read from the "path: text" lines that Play returns, from
 * Harness.Popups (the open popups joined by commas), from Wallet counts and from static flags.
 * BillingClient.AnswersPaid decides whether billing requests succeed, and tests that set it put it
 * back in finally because it is static and would carry into later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using Billing;
using PriveLio;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>A new run on the main screen past the update and daily popups.</summary>
    static void Run(Action save = null)
    {
        PlayerPrefs.SetInt("UPDATE_KEY", 19);
        PlayerPrefs.SetString("TODAY_DAILY", DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
        // The callback runs after the defaults so it can override them, and before
        // PlayerPrefs.Save so its values are in what Boot reads.
        save?.Invoke();
        PlayerPrefs.Save();
        // Prefs are saved before Restart and Boot so the new run sees them.
        Harness.Restart();
        Program.Boot();
    }

    static void Fresh(Action save = null)
    {
        Harness.FreshSave();
        // With AnswersPaid false every billing request is declined unless a test turns it on. Paid
        // and Registered are cleared so that restore and the notification check see nothing left
        // by earlier tests.
        BillingClient.AnswersPaid = false;
        BillingClient.Paid.Clear();
        LocalPushNotification.Registered.Clear();
        Run(save);
    }

    [Fact]
    public void StoreShowsEachItemsPrice()
    {
        Fresh();
        var shown = Harness.Play("click OnClickStore", "show");
        Assert.Contains("StorePopup/itemsCost0: $ 19.99", shown);
        Assert.Contains("StorePopup/itemsCost7: $ 2.99", shown);
        // Exactly eight price lines must show, itemsCost0 through itemsCost7.
        Assert.Equal(8, shown.Split('\n').Count(l => l.StartsWith("StorePopup/itemsCost") && l.Contains(": $ ")));
    }

    [Fact]
    public void DeclinedBuysGrantNothingAndLeaveTheStoreUsable()
    {
        Fresh();
        // Both buys reach billing and are declined; TakeLast(2) checks their product ids in order.
        Harness.Play("click OnClickStore", "click OnClickBuy 60000coins", "click OnClickBuy adsfree");
        Assert.Equal(new[] { "shop.60000coins", "shop.adsfree" }, BillingClient.Asked.TakeLast(2));
        int asked = BillingClient.Asked.Count;
        // The video button must not add a billing request, and the coins stay at the 1000 a fresh
        // save holds.
        Harness.Play("click OnClickBuy video");
        Assert.Equal(asked, BillingClient.Asked.Count);
        Assert.Equal(1000, Wallet.GetItemCount("coin"));
        Assert.False(PriveLio.Store.UncleBill.IsRich);
        // A declined buy leaves input unlocked and the store as the only popup.
        Assert.False(Scene.IsLocked);
        Assert.Equal("StorePopup", Harness.Popups());
    }

    [Fact]
    public void VideoButtonPaysFiveHundredCoins()
    {
        Fresh();
        // The wait lets the reward land: 1000 + 500 = 1500, shown with a thousands separator.
        var shown = Harness.Play("click OnClickStore", "click OnClickVideo video", "wait 1", "show");
        Assert.Contains("StorePopup/textCoin: 1,500", shown);
    }

    [Fact]
    public void ScrollArrowsFadeAtTheEndReached()
    {
        Fresh();
        // At the top only arrows0 is dimmed to 0.5; scrolling -13.5 lands between the ends so
        // nothing is dimmed, and a further -20 reaches the other end and dims arrows1.
        Assert.Contains("arrows0:  (alpha 0.5)", Harness.Play("click OnClickStore", "hover StorePopup/scrollableArea", "show"));
        Assert.DoesNotContain("alpha", Harness.Play("scroll -13.5", "show"));
        Assert.Contains("arrows1:  (alpha 0.5)", Harness.Play("scroll -20", "show"));
    }

    [Fact]
    public void OutOfCoinsTheStoreShowsTheFirstOfferOnce()
    {
        // The wallet JSON sets coins to 0, so the second Play click cannot pay and opens the store
        // with the first offer on top.
        Fresh(() => PlayerPrefs.SetString("wallet", "{\"coin\":0}"));
        Harness.Play("click OnClickPlay", "click OnClickPlay");
        Assert.Equal("ReadyPopup,StorePopup,FirstOfferPopup", Harness.Popups());
        // After both are closed, playing again opens the store without the offer.
        Harness.Play("click OnClickClose", "click OnClickClose", "click OnClickPlay");
        Assert.Equal("ReadyPopup,StorePopup", Harness.Popups());
    }

    [Fact]
    public void FirstOfferShowsTwiceADayInItsWindowAndItsButtonLastsTheWindow()
    {
        // An end six hours ahead puts the offer inside its window, so it pops at boot.
        Fresh(() => PlayerPrefs.SetString(FirstOfferPopupHandler.FIRST_OFFER_END_DAY, DateTime.Now.AddHours(6).ToString()));
        Assert.Equal("FirstOfferPopup", Harness.Popups());
        // The buy is declined, yet the sale button shows on the package scene.
        Harness.Play("click OnClickBuy", "click OnClickClose");
        Assert.Contains("PackageScene/btnFirstOfferSale", Harness.Play("click OnClickPackage", "show"));

        Run();
        Assert.Equal("FirstOfferPopup", Harness.Popups());
        // A third run the same day shows no popup while the main scene keeps the button.
        Run();
        Assert.Equal("", Harness.Popups());
        Assert.Contains("MainScene/btnFirstOfferSale", Harness.Play("show"));

        // Two days past the end: no popup and no button; eight days past: the popup shows again.
        Run(() => PlayerPrefs.SetString(FirstOfferPopupHandler.FIRST_OFFER_END_DAY, DateTime.Now.AddDays(-2).ToString()));
        Assert.Equal("", Harness.Popups());
        Assert.DoesNotContain("btnFirstOfferSale", Harness.Play("show"));
        Run(() => PlayerPrefs.SetString(FirstOfferPopupHandler.FIRST_OFFER_END_DAY, DateTime.Now.AddDays(-8).ToString()));
        Assert.Equal("FirstOfferPopup", Harness.Popups());

        // an end time saved before the device's language changed still reads
        var culture = CultureInfo.CurrentCulture;
        // Under de-DE the end is written in invariant format and DAY_SHOW_COUNT is reset to 0 so
        // the earlier runs' daily count cannot hide it; the popup showing proves the stored text
        // still parses.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Run(() =>
            {
                PlayerPrefs.SetString(FirstOfferPopupHandler.FIRST_OFFER_END_DAY, new DateTime(DateTime.Now.Year + 1, 1, 20).ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.SetInt("DAY_SHOW_COUNT", 0);
            });
            Assert.Equal("FirstOfferPopup", Harness.Popups());
        }
        finally
        {
            // CurrentCulture is per-thread, so it is put back for later tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FirstOfferChanceComesOnceAfterAClearFromPackFourLevelThirteen()
    {
        Fresh();
        // Pack index 3 and level index 12 are zero-based. Before a clear the chance check fails;
        // after one it passes while the store and general checks stay false.
        var record = DataContainer<Data.Root>.Data.gameData.record;
        record.currentPackageIndex = 3;
        record.currentLevelIndex = 12;
        Assert.False(FirstOfferPopupHandler.CanShowPopupForChance());
        FirstOfferPopupHandler.LevelClearCount = 1;
        Assert.False(FirstOfferPopupHandler.CanShowFirstOfferPopupInStorePopup());
        Assert.True(FirstOfferPopupHandler.CanShowPopupForChance());
        Assert.False(FirstOfferPopupHandler.CanShowPopup());
    }

    [Fact]
    public void WeekendButtonLastsTheStoredSaleAndANewInstallGetsNoSale()
    {
        // The weekend end is tomorrow at midnight in yyyy/MM/dd form; boot shows no popup and
        // registers no notification.
        Fresh(() => PlayerPrefs.SetString(WeekendSalePopupHandler.WEEKENDSALE_END_DAY, DateTime.Now.AddDays(1).ToString("yyyy/MM/dd 00:00:00")));
        Assert.Equal("", Harness.Popups());
        Assert.Empty(LocalPushNotification.Registered);
        // The button shows on the main scene; the buy is declined, so no hammers are granted and
        // the sale popup stays open.
        var shown = Harness.Play("show", "click OnClickWeekendSale", "click OnClickBuy weekendpack", "show");
        Assert.Contains("MainScene/btnWeekendSale", shown);
        Assert.Contains("WeekendSalePopup/weekendpackPrice: $ 4.99", shown);
        Assert.Equal("WeekendSalePopup", Harness.Popups());
        Assert.Equal(0, Wallet.GetItemCount("hammer"));

        // An end in the past removes the button.
        Run(() => PlayerPrefs.SetString(WeekendSalePopupHandler.WEEKENDSALE_END_DAY, DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd 00:00:00")));
        Assert.DoesNotContain("btnWeekendSale", Harness.Play("show"));
    }

    [Fact]
    public void RestoreFindsNothingAndCloses()
    {
        Fresh();
        // With Paid cleared, restore finds nothing and OK returns to the store with coins
        // unchanged.
        Harness.Play("click OnClickStore", "click OnClickRestore", "click OnClickOK");
        Assert.Equal("StorePopup", Harness.Popups());
        Assert.False(Scene.IsLocked);
        Assert.Equal(1000, Wallet.GetItemCount("coin"));
    }

    [Fact]
    public void PaidPurchasesGrantTheirRewardsAndItemsOfTenKOrMoreMakeThePlayerRich()
    {
        Fresh();
        BillingClient.AnswersPaid = true;
        try
        {
            // The banner starts active so the ad-free purchase can be seen to turn it off.
            BannerAnchor.BannerActive = true;
            // Events is shared across tests, so earlier FIRST_PURCHASE entries are counted and
            // exactly one more is expected after three purchases.
            int logged = DWATTHelper.Events.Count(e => e.StartsWith("FIRST_PURCHASE"));
            Harness.Play("click OnClickStore", "click OnClickBuy 5000coins", "wait 1");
            // 1000 + 5000 = 6000.
            Assert.Equal(6000, Wallet.GetItemCount("coin"));
            Assert.False(PriveLio.Store.UncleBill.IsRich);

            Harness.Play("click OnClickBuy beginnersluck", "wait 1", "click OnClickBuy adsfree");
            // 6000 + 20000 = 26000 coins and two hammers from the next two purchases.
            Assert.Equal(26000, Wallet.GetItemCount("coin"));
            Assert.Equal(2, Wallet.GetItemCount("hammer"));
            Assert.True(PriveLio.Store.UncleBill.IsRich);
            Assert.False(BannerAnchor.BannerActive);
            Assert.Equal(logged + 1, DWATTHelper.Events.Count(e => e.StartsWith("FIRST_PURCHASE")));
            Assert.False(FirstOfferPopupHandler.CanShowFirstOfferButton());

            // A new install: restore gives back the non-consumable ad removal, not the coins.
            Harness.FreshSave();
            // FreshSave then Run, not Fresh, so BillingClient.Paid keeps the purchases; restore
            // brings IsRich back while coins return to 1000.
            Run();
            Harness.Play("click OnClickStore", "click OnClickRestore", "click OnClickOK");
            Assert.True(PriveLio.Store.UncleBill.IsRich);
            Assert.Equal(1000, Wallet.GetItemCount("coin"));
        }
        finally
        {
            BillingClient.AnswersPaid = false;
            BannerAnchor.BannerActive = false;
        }
    }
}
