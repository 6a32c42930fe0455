/*
 * Covers the startup popups, driven by PlayerPrefs written before Boot. Day builds the stored
 * midnight timestamp for a day some number of days back. Start boots a fresh save with any extra
 * prefs a test writes. Harness.Popups gives the open popups joined by commas, oldest first, and
 * Harness.Coins gives the wallet. Daily and seven-day rewards, the welcome-back and update gifts,
 * settings, how-to-play, quit and the offline video are checked.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PopupTests
{
    /// <summary>
    /// A daysAgo of 0 gives today's midnight, and 1 gives yesterday's.
    /// </summary>
    static string Day(int daysAgo) => DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd 00:00:00");

    /// <summary>A fresh save past the update gift, with what the test sets, started.</summary>
    static void Start(Action prefs = null)
    {
        Harness.FreshSave();
        PlayerPrefs.SetInt("UPDATE_KEY", 19);
        // The prefs are saved before Boot so startup reads them.
        prefs?.Invoke();
        PlayerPrefs.Save();
        Program.Boot();
    }

    [Fact]
    public void DailyRewardPicksACardDoublesByVideoAndComesBackTheNextDay()
    {
        Start();
        Assert.Contains("MainScene/btnDailyReward: (button)", Harness.Play("show"));
        Assert.Equal("DailyRewardPopup", Harness.Popups());

        string shown = Harness.Play("click OnClickCard cards1", "wait 2", "show");
        Assert.Contains("DailyRewardPopup/btnVideo: (button)", shown);
        // Reads the revealed prize from its text line and strips the thousands separators, so
        // "1,500" becomes 1500.
        int prize = int.Parse(shown.Split('\n').First(l => l.StartsWith("DailyRewardPopup/textRewardCoin")).Split(": ")[1].Replace(",", ""));
        // The video doubles the prize and the main screen's reward button goes away.
        Assert.DoesNotContain("btnDailyReward", Harness.Play("click OnClickVideo", "wait 2", "show"));
        Assert.Equal(1000 + 2 * prize, Harness.Coins());

        // Dating the last daily claim to yesterday makes the popup open again at the next boot.
        PlayerPrefs.SetString("TODAY_DAILY", Day(1));
        PlayerPrefs.Save();
        Harness.Restart();
        Program.Boot();
        Assert.Equal("DailyRewardPopup", Harness.Popups());
    }

    [Fact]
    public void SevenDayRewardPaysItsLastDayAndTheDailyRewardReturnsTheDayAfter()
    {
        Start(() =>
        {
            // The event is on, six days are claimed and the last claim was yesterday, so day 7 is
            // due.
            PlayerPrefs.SetInt("CAN_DAILY7", 1);
            PlayerPrefs.SetInt("7DAYS_GAIN_COUNT", 6);
            PlayerPrefs.SetString("7DAYS_REWARDS", Day(1));
        });
        string shown = Harness.Play("show");
        Assert.Contains("Daily7RewardPopup/textDay: 7/7", shown);
        Assert.Contains("Daily7RewardPopup/textRewardCoin: 2,500", shown);

        Harness.Play("click OnClickClaim");
        // 1000 + 2500 coins, the count reaches 7, the popup is closed and the claim date becomes
        // today.
        Assert.Equal((3500, 7, ""), (Harness.Coins(), PlayerPrefs.GetInt("7DAYS_GAIN_COUNT"), Harness.Popups()));
        Assert.Equal(Day(0), PlayerPrefs.GetString("7DAYS_REWARDS"));
    }

    [Theory]
    [InlineData(0, 0, null, false, true)]   // event off: the daily reward
    [InlineData(1, 0, null, true, false)]   // first day of the event
    [InlineData(1, 3, 0, false, false)]     // claimed today
    [InlineData(1, 3, 1, true, false)]      // claimed yesterday
    [InlineData(1, 7, 0, false, false)]     // seventh claimed today
    [InlineData(1, 7, 1, false, true)]      // the day after the seventh
    public void SevenDayAndDailyRewardsTakeTurns(int on, int count, int? daysAgo, bool daily7, bool daily)
    {
        Harness.FreshSave();
        PlayerPrefs.SetInt("CAN_DAILY7", on);
        PlayerPrefs.SetInt("7DAYS_GAIN_COUNT", count);
        if (daysAgo != null) PlayerPrefs.SetString("7DAYS_REWARDS", Day(daysAgo.Value));
        // Both checks depend only on these prefs, and in every row at most one of them is true.
        Assert.Equal((daily7, daily), (Daily7RewardPopupHandler.IsPossibleDailyReward(), DailyRewardPopupHandler.IsPossibleDailyReward()));
    }

    [Fact]
    public void WelcomeBackGiftAfterAWeekAwayOnce()
    {
        // A last-played time eight days back, in round-trip format, triggers the gift at boot.
        Start(() => PlayerPrefs.SetString("PLATFORM_LAST_PLAYED", DateTime.Now.AddDays(-8).ToString("o")));
        Assert.Equal("WelcomebackPopup", Harness.Popups());
        Harness.Play("click OnClickClose", "wait 2");
        Assert.Equal(2500, Harness.Coins());
        Assert.False(WelcomebackPopupHandler.IsPossibleWelcomeGift());

        // Away a week again, but the last gift was within a day.
        PlayerPrefs.SetString("PLATFORM_LAST_PLAYED", DateTime.Now.AddDays(-8).ToString("o"));
        Harness.Restart();
        Assert.False(WelcomebackPopupHandler.IsPossibleWelcomeGift());
    }

    [Fact]
    public void UpdateGiftIsClaimedOnceAcrossRuns()
    {
        // Without UPDATE_KEY the update popup opens with its 1000 coin gift; claiming it brings
        // the total to 2000 and opens the daily reward next.
        Harness.FreshSave();
        Program.Boot();
        Assert.Contains("UpdatePopup/textCoinReward: 1000", Harness.Play("show"));
        Harness.Play("click OnClickClaim", "wait 2");
        Assert.Equal((2000, "DailyRewardPopup"), (Harness.Coins(), Harness.Popups()));

        Harness.Restart();
        Program.Boot();
        // After the restart only the daily reward opens, so the update gift is not offered again.
        Assert.Equal("DailyRewardPopup", Harness.Popups());
    }

    [Fact]
    public void SettingsToggleSoundMusicAndPushAndOpenTheirPages()
    {
        // A daily claim dated today keeps the daily popup closed, so the click lands on the main
        // screen.
        Start(() => PlayerPrefs.SetString("TODAY_DAILY", Day(0)));
        Harness.Play("click OnClickSetting");
        // BGM is toggled twice and ends on, while sfx and push end off, giving 0, 1, 0.
        string shown = Harness.Play("click OnClickSFX sfx0", "click OnClickBGM bgm0", "click OnClickBGM bgm0", "click OnClickPUSH push", "show");
        Assert.Contains("SettingPopup/sfx0: off", shown);
        Assert.Equal((0, 1, 0), (PlayerPrefs.GetInt("SOUND_SFX"), PlayerPrefs.GetInt("SOUND_BGM"), PlayerPrefs.GetInt("SET_PUSH")));
        Assert.True(BMSoundHelper.IsPlaying("bgm_play"));
        // A third BGM click turns music off and stops the track.
        Harness.Play("click OnClickBGM bgm0");
        Assert.False(BMSoundHelper.IsPlaying("bgm_play"));

        // Clears the record so that only the pages opened here are listed.
        BMCommon.Share.Opened.Clear();
        Harness.Play("click OnClickContact", "click OnClickGDPR");
        Assert.Equal(new[] { "feedback", "privacy" }, BMCommon.Share.Opened);
        Harness.Play("click OnClickGooglePlay");
        Assert.Equal("SettingPopup,GooglePlayPopup", Harness.Popups());
    }

    [Fact]
    public void HowToPlayPagesWithCounterArrowsAndTitles()
    {
        Start(() => PlayerPrefs.SetString("TODAY_DAILY", Day(0)));
        Harness.Play("click OnClickSetting", "click OnClickHowToPlay");
        // The arrows are taken from the newest root, which is the popup just opened; alpha 1 marks
        // the usable arrow and 0.3 the dimmed one.
        var arrows = Engine.Roots.Last().GetComponentsInChildren<tk2dSprite>().Where(s => s.name.StartsWith("arrows")).ToArray();

        Assert.Contains("HowToPlayPopup/pageInfo: 1/2", Harness.Play("show"));
        Assert.Equal((1f, 0.3f), (arrows[0].color.a, arrows[1].color.a));
        // The second right click on the last page keeps it at 2/2.
        string shown = Harness.Play("click OnClickRight", "click OnClickRight", "show");
        Assert.Contains("HowToPlayPopup/pageInfo: 2/2", shown);
        Assert.Contains("HowToPlayPopup/title: Special cards", shown);
        Assert.Equal((0.3f, 1f), (arrows[0].color.a, arrows[1].color.a));
        Assert.Contains("HowToPlayPopup/title: How to play", Harness.Play("click OnClickLeft", "show"));
    }

    [Fact]
    public void QuitPopupShowsCoinsAndOpensSettingsOverItself()
    {
        Start(() => PlayerPrefs.SetString("TODAY_DAILY", Day(0)));
        Assert.Contains("QuitPopup/textCoin: 1,000", Harness.Play("key Escape", "show"));
        Harness.Play("click OnClickSetting");
        Assert.Equal("QuitPopup,SettingPopup", Harness.Popups());
        // Escape closes only the top SettingPopup, and No then closes the QuitPopup.
        Harness.Play("key Escape", "click OnClickNo");
        Assert.Equal("", Harness.Popups());
    }

    [Fact]
    public void OfflineTheDailyVideoFailsWithTheNetworkErrorAndTheRewardCanStillBeClaimed()
    {
        Start();
        // The finally block clears the variable even if the clicks throw, so other tests run
        // online.
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try
        {
            Harness.Play("click OnClickCard cards0", "wait 2", "click OnClickVideo");
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
        }
        Assert.Equal("DailyRewardPopup,NetworkErrorPopup", Harness.Popups());
        Harness.Play("click OnClickClose");
        Assert.Equal("DailyRewardPopup", Harness.Popups());
        Harness.Play("click OnClickClaim", "wait 2");
        Assert.Equal("", Harness.Popups());
        // The claim still pays a prize after the failed video.
        Assert.True(Harness.Coins() > 1000);
    }
}
