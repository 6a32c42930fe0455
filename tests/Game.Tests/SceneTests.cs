using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    static string Popups() => string.Join(",", Engine.Roots.Where(r => r.GetComponent<IPopupWnd>() != null).Select(r => r.name));

    [Fact]
    public void MainScreenShowsCoinsStarsAndLevelAndItsEntryPopupsOpenOneAfterAnother()
    {
        Harness.FreshSave();
        Program.Boot();

        var shown = Harness.Play("show");
        Assert.Contains("MainScene/textCoin: 1,000", shown);
        Assert.Contains("MainScene/textTotalStar: 0", shown);
        Assert.Contains("MainScene/textLevelInfo: Beach - 1", shown);
        Assert.Equal("UpdatePopup", Popups());

        Harness.Play("click OnClickClose");
        Assert.Equal("DailyRewardPopup", Popups());
        Harness.Play("click OnClickClose");
        Assert.Equal("", Popups());
    }

    [Fact]
    public void SettingsOpenAndCloseAndTheBackKeyAsksToQuit()
    {
        Harness.FreshSave();
        Program.Boot();
        Harness.Play("click OnClickClose", "click OnClickClose");

        Harness.Play("click OnClickSetting");
        Assert.Equal("SettingPopup", Popups());
        Harness.Play("key Escape");
        Assert.Equal("", Popups());

        Harness.Play("key Escape");
        Assert.Equal("QuitPopup", Popups());
        Harness.Play("click OnClickNo");
        Assert.Equal("", Popups());

        Harness.Play("key Escape", "click OnClickYes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void PackageButtonGoesToThePackageSceneAndTheBackKeyReturns()
    {
        Harness.FreshSave();
        Program.Boot();
        Harness.Play("click OnClickClose", "click OnClickClose");

        Assert.Contains("== PackageScene", Harness.Play("click OnClickPackage", "show"));
        Assert.Contains("== MainScene", Harness.Play("key Escape", "show"));
    }

    [Fact]
    public void QueuedPopupsOpenInOrderOnceNoneIsOpenAndTheirCallersGetTheResults()
    {
        Harness.FreshSave();
        var results = new List<string>();
        Scene.ShowPopup("QuitPopup", null, r => results.Add("quit:" + r));
        Scene.QueuePopup("NetworkErrorPopup", null, r => results.Add("error:" + r));
        Scene.QueuePopup("PlayQuitPopup", "main", r => results.Add("playquit:" + r));
        Assert.Equal("QuitPopup", Popups());

        Scene.ShowPopup("SettingPopup", SettingPopupHandler.STATE.OTHER, r => results.Add("setting:" + r));
        Scene.ClosePopup("QuitPopup", "a");
        Assert.Equal("SettingPopup", Popups());

        Scene.ClosePopup("SettingPopup", "b");
        Assert.Equal("NetworkErrorPopup", Popups());
        Scene.ClosePopup("NetworkErrorPopup");
        Scene.ClosePopup("NetworkErrorPopup", "again");
        Assert.Equal("PlayQuitPopup", Popups());
        Harness.Play("click OnClickYes");

        Assert.Equal(new[] { "quit:a", "setting:b", "error:", "playquit:main" }, results);
        Assert.Equal("", Popups());
    }

    [Fact]
    public void WhileLockedTheBackKeyAndPressesAreNotDelivered()
    {
        Harness.FreshSave();
        Program.Boot();
        Harness.Play("click OnClickClose", "click OnClickClose");

        Scene.Lock();
        Assert.Contains("(locked)", Harness.Play("click OnClickSetting"));
        Harness.Play("key Escape");
        Assert.Equal("", Popups());

        Scene.Unlock();
        Harness.Play("key Escape");
        Assert.Equal("QuitPopup", Popups());
    }
}
