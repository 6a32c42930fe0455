/*
 * Checks that level, pack and game records and wallet contents survive a restart, that the shipped
 * pack data has the expected shape, and that booting totals the saved stars. Each test starts from
 * Harness.FreshSave and uses Harness.Restart as a new run. So only what was saved before the
 * restart counts, and anything changed after the last save must be gone.
 */
using System;
using System.Globalization;
using System.Linq;
using Data;
using PriveLio;
using PriveLio.Context;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void WhatSaveContextAndWalletSaveWroteIsReadBackInAFreshLoad()
    {
        Harness.FreshSave();
        var root = DataContainer<Root>.Data;
        Assert.Equal(1000, Wallet.GetItemCount("coin"));
        Assert.Null(Wallet.Get("hammer"));

        // Only level 3 of pack 2 and pack 2 itself are marked, so level 2 and pack 1 staying
        // uncleared checks that records are kept per level and per pack.
        var level = root.packs[2].levels[3];
        level.record.isClear = true;
        level.record.starCount = 2;
        level.SaveContext();
        root.packs[2].record.isClearPack = true;
        root.packs[2].SaveContext();
        root.gameData.record.currentPackageIndex = 2;
        root.gameData.record.currentLevelIndex = 4;
        root.gameData.SaveContext();
        Wallet.Gain("hammer", 3, "test");
        Wallet.Use("coin", 100, "test");
        Wallet.Save();
        Wallet.Gain("joker", 1, "not saved");

        Harness.Restart();
        root = DataContainer<Root>.Data;
        Assert.True(root.packs[2].levels[3].record.isClear);
        Assert.Equal(2, root.packs[2].levels[3].record.starCount);
        Assert.False(root.packs[2].levels[2].record.isClear);
        Assert.True(root.packs[2].record.isClearPack);
        Assert.False(root.packs[1].record.isClearPack);
        Assert.Equal((2, 4), (root.gameData.record.currentPackageIndex, root.gameData.record.currentLevelIndex));
        Assert.Equal(3, Wallet.Get("hammer").count);
        Assert.Equal(900, Wallet.GetItemCount("coin"));
        Assert.Equal(0, Wallet.GetItemCount("joker"));
    }

    [Fact]
    public void ShippedDataHasEveryLessonLevelAndEverySpecialCard()
    {
        Harness.FreshSave();
        var packs = DataContainer<Root>.Data.packs;

        Assert.Equal(16, packs.Length);
        // Minimum level counts for some packs: pack 0 needs at least 10 levels, pack 15 at least
        // 5, and so on.
        foreach (var (pack, levels) in new[] { (0, 10), (1, 15), (2, 5), (4, 10), (15, 5) })
            Assert.True(packs[pack].levels.Length >= levels);
        Assert.All(packs, p => Assert.NotEmpty(p.levels));
        // Every level's packIndex and levelIndex must equal its pack's index and its position in
        // that pack's array.
        Assert.All(packs.SelectMany(p => p.levels.Select((l, i) => (p, l, i))), x => Assert.Equal((x.p.index, x.i), (x.l.packIndex, x.l.levelIndex)));
        var kinds = packs.SelectMany(p => p.levels).SelectMany(l => l.cards).Select(c => c.cardAbility).ToHashSet();
        // The second set must be a subset of the first, so each ability value from 1 to 7 has to
        // appear on at least one shipped card; other values may appear too.
        Assert.Subset(kinds, Enumerable.Range(1, 7).ToHashSet());
    }

    [Fact]
    public void LastPlayedIsThePreviousRunsTimeAndInstalledTheFirstRuns()
    {
        Harness.FreshSave();
        var installed = BMPlatform.installed;
        var tenDaysAgo = DateTime.Now.AddDays(-10);
        // The round-trip format "o" keeps the full DateTime, which the exact Equal after the
        // restart needs.
        PlayerPrefs.SetString("PLATFORM_LAST_PLAYED", tenDaysAgo.ToString("o", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();

        Harness.Restart();
        Assert.Equal(tenDaysAgo, BMPlatform.lastPlayed);

        // On the second restart, lastPlayed is the first restart's own run time, so it lies more
        // than 9 days after tenDaysAgo, while installed keeps the first run's value.
        Harness.Restart();
        Assert.True(BMPlatform.lastPlayed > tenDaysAgo.AddDays(9));
        Assert.Equal(installed, BMPlatform.installed);
    }

    [Fact]
    public void LoadingTotalsTheSavedStarsAndClearsAndOpensTheMainScreen()
    {
        Harness.FreshSave();
        // Two cleared levels of pack 0 with 3 and 1 stars, so booting must total 3 + 1 = 4 stars
        // and 2 clears.
        foreach (var (level, stars) in new[] { (DataContainer<Root>.Data.packs[0].levels[0], 3), (DataContainer<Root>.Data.packs[0].levels[1], 1) })
        {
            level.record.isClear = true;
            level.record.starCount = stars;
            level.SaveContext();
        }

        Harness.Restart();
        Program.Boot();

        Assert.Equal((4, 2), (Director.totalStarCount, Director.levelClearCount));
        Assert.Contains("MainScene/textTotalStar: 4", Harness.Play("show"));
    }
}
