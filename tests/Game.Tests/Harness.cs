using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test as a fresh run of the game on a fresh save folder: the engine's objects, time
/// and PlayerPrefs, and the game's loaded data, are dropped.
/// </summary>
static class Harness
{
    public static void FreshSave()
    {
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Restart();
    }

    /// <summary>A fresh save, with what save sets, started and past the update gift and the daily reward.</summary>
    public static void AtMain(Action save = null)
    {
        FreshSave();
        save?.Invoke();
        Program.Boot();
        Play("click OnClickClose", "click OnClickClose");
    }

    /// <summary>A new run on the same save folder: what was saved is read back from disk.</summary>
    public static void Restart()
    {
        Engine.Reset();
        Clear(typeof(DataContainer<Data.Root>), "data");
        Clear(typeof(PriveLio.Wallet), "items");
        Clear(typeof(Singleton<LocalizationManager>), "instance");
        Clear(typeof(Singleton<SPT.QuestManager>), "instance");
        Clear(typeof(PriveLio.Context.BMPlatform), "_installed");
        Clear(typeof(PackageWidget), "OnClickEvent");
        Clear(typeof(LevelWidget), "OnClickEvent");
        Clear(typeof(WeekendSalePopupHandler), "didShowPopup");
        FirstOfferPopupHandler.DidShowPopup = false;
        FirstOfferPopupHandler.LevelClearCount = 0;
        GamesSignIn.PlayGames.Reset();
        // a fresh program: no card handlers left from an earlier run's play scene
        Card.OnMouseDownEvent = Card.OnMouseDownEventForItem = null;
    }

    static void Clear(Type type, string field) =>
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

    /// <summary>The open popups, bottom first.</summary>
    public static string Popups() => string.Join(",", Engine.Roots.Where(r => r.GetComponent<IPopupWnd>() != null).Select(r => r.name));

    public static int Coins() => PriveLio.Wallet.GetItemCount("coin");

    /// <summary>Typed player commands, one a line; gives back what they print.</summary>
    public static string Play(params string[] commands)
    {
        var output = new System.Text.StringBuilder();
        foreach (var command in commands) output.Append(Program.Execute(command));
        return output.ToString();
    }
}
