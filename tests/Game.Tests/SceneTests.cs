/*
 * Checks the scene and popup plumbing: the main screen's values and entry popups, the back key,
 * the popup queue with its result callbacks, and input locking. Scene.ShowPopup opens a popup at
 * once, QueuePopup waits until none is open, and ClosePopup hands its result to the caller's
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void MainScreenShowsCoinsStarsAndLevelAndItsEntryPopupsOpenOneAfterAnother()
    {
        Harness.FreshSave();
        Program.Boot();

        var shown = Harness.Play("show");
        Assert.Contains("MainScene/textCoin: 1,000", shown);
        Assert.Contains("MainScene/textTotalStar: 0", shown);
        Assert.Contains("MainScene/textLevelInfo: Beach - 1", shown);
        // The entry popups open one after another: the update gift first, then the daily reward.
        Assert.Equal("UpdatePopup", Harness.Popups());

        Harness.Play("click OnClickClose");
        Assert.Equal("DailyRewardPopup", Harness.Popups());
        Harness.Play("click OnClickClose");
        Assert.Equal("", Harness.Popups());
    }

    [Fact]
    public void SettingsOpenAndCloseAndTheBackKeyAsksToQuit()
    {
        Harness.AtMain();

        Harness.Play("click OnClickSetting");
        Assert.Equal("SettingPopup", Harness.Popups());
        // Escape first closes an open popup, and only with none open does it bring up the
        // QuitPopup.
        Harness.Play("key Escape");
        Assert.Equal("", Harness.Popups());

        Harness.Play("key Escape");
        Assert.Equal("QuitPopup", Harness.Popups());
        Harness.Play("click OnClickNo");
        Assert.Equal("", Harness.Popups());

        Harness.Play("key Escape", "click OnClickYes");
        // Yes on the QuitPopup asks the engine to quit.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void QueuedPopupsOpenInOrderOnceNoneIsOpenAndTheirCallersGetTheResults()
    {
        Harness.FreshSave();
        var results = new List<string>();
        Scene.ShowPopup("QuitPopup", null, r => results.Add("quit:" + r));
        // The queued popups wait because the QuitPopup is already open.
        Scene.QueuePopup("NetworkErrorPopup", null, r => results.Add("error:" + r));
        Scene.QueuePopup("PlayQuitPopup", "main", r => results.Add("playquit:" + r));
        Assert.Equal("QuitPopup", Harness.Popups());

        // ShowPopup opens at once over the QuitPopup, and closing the QuitPopup leaves it on top
        // ahead of the queue.
        Scene.ShowPopup("SettingPopup", SettingPopupHandler.STATE.OTHER, r => results.Add("setting:" + r));
        Scene.ClosePopup("QuitPopup", "a");
        Assert.Equal("SettingPopup", Harness.Popups());

        Scene.ClosePopup("SettingPopup", "b");
        Assert.Equal("NetworkErrorPopup", Harness.Popups());
        // Closing the NetworkErrorPopup without a result gives the callback an empty string; the
        // second close of the same popup adds no result.
        Scene.ClosePopup("NetworkErrorPopup");
        Scene.ClosePopup("NetworkErrorPopup", "again");
        Assert.Equal("PlayQuitPopup", Harness.Popups());
        // Yes on the PlayQuitPopup passes back the argument it was opened with, "main".
        Harness.Play("click OnClickYes");

        Assert.Equal(new[] { "quit:a", "setting:b", "error:", "playquit:main" }, results);
        Assert.Equal("", Harness.Popups());
    }

    [Fact]
    public void WhileLockedTheBackKeyAndPressesAreNotDelivered()
    {
        Harness.AtMain();

        // While locked a click reports "(locked)" and Escape opens nothing; Unlock restores both.
        Scene.Lock();
        Assert.Contains("(locked)", Harness.Play("click OnClickSetting"));
        Harness.Play("key Escape");
        Assert.Equal("", Harness.Popups());

        Scene.Unlock();
        Harness.Play("key Escape");
        Assert.Equal("QuitPopup", Harness.Popups());
    }
}
