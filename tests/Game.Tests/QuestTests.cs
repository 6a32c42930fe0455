/*
 * Checks quest progress, claiming and reporting through QuestManager and the quest popups. Quest
 * picks a quest by category and its 1-based number. Counts are raised either by direct Update
 * calls or by playing through Harness, and they are read back as counts and states. Claims and
 * states persist across restarts, and completed quests with a games key are reported once while
 * signed in.
 */
using System.Linq;
using GamesSignIn;
using SPT;
using UnityEngine;
using Xunit;

public class QuestTests
{
    static QuestManager Quests => QuestManager.Instance;
    static QuestData Quest(string category, int number) => Quests.Quests[category][number - 1];

    [Fact]
    public void TheQuestBadgeOnTheMainAndPackageScreensShowsWhenAQuestCanBeClaimed()
    {
        Harness.AtMain();
        Assert.DoesNotContain("questBadge", Harness.Play("show"));

        // Two play counts complete the first play quest, which makes the badge show.
        Quests.UpdatePlayCountQuest();
        Quests.UpdatePlayCountQuest();
        Assert.Contains("PackageScene/questBadge", Harness.Play("click OnClickPackage", "show"));
        Assert.Contains("MainScene/questBadge", Harness.Play("key Escape", "show"));
    }

    [Fact]
    public void ClaimingAQuestPaysItsCoinsFliesTheCoinAndMovesTheRowDown()
    {
        Harness.AtMain();
        Quests.UpdatePlayCountQuest();
        Quests.UpdatePlayCountQuest();
        var shown = Harness.Play("click OnClickQuest", "show");
        Assert.Contains("Quest#1/textDesc: Play 2 levels", shown);
        Assert.Contains("Quest#1/textProgress: 2/2", shown);
        Assert.Contains("Quest#1/btnReward: (button)", shown);
        Assert.Contains("Quest#2/textProgress: 0/2", shown);

        // Tapping the reward starts the coin trail, and the wait below lets it finish.
        Assert.Contains("== CoinTrail", Harness.Play("tap QuestPopup/scrollArea/contentContainer/Quest#1/btnReward", "show"));
        shown = Harness.Play("wait 2", "show");
        // 1000 + 50 coins; the claimed quest moves to the last row as complete, and its next tier
        // takes the first row.
        Assert.Contains("QuestPopup/textCoin: 1,050", shown);
        Assert.Contains("Quest#1/textDesc: Play 10 levels", shown);
        Assert.Contains("Quest#13/textDesc: Play 2 levels", shown);
        Assert.Contains("Quest#13/complete", shown);
        Assert.Equal(1050, PriveLio.Wallet.GetItemCount("coin"));

        Assert.DoesNotContain("questBadge", Harness.Play("click OnClickClose", "show"));
    }

    [Fact]
    public void EachDayTheGameIsStartedOnCountsOnceForTheVisitDayQuests()
    {
        Harness.AtMain();
        // A second boot on the same day leaves the count at 1.
        Harness.Restart();
        Program.Boot();
        Assert.Equal(1, Quests.GetCount("visitday"));

        // Dating the last visit to yesterday makes the next boot count another day, which
        // completes the first visitday quest.
        PlayerPrefs.SetString("quest_lastvisitday", System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        PlayerPrefs.Save();
        Harness.Restart();
        Program.Boot();
        Assert.Equal(QuestManager.STATE_DONE, Quests.GetState(Quest("visitday", 1)));
    }

    [Fact]
    public void PlayingLevelsMovesTheMatchingQuests()
    {
        Harness.AtMain();
        Harness.Play("click OnClickPlay", "click OnClickPlay");
        Assert.Equal(1, Quests.GetCount("playcount"));

        var combo = Object.FindObjectOfType<ComboHandler>();
        // Each combo increase adds one to the combo quest count.
        combo.IncreaseCombo();
        combo.IncreaseCombo();
        Assert.Equal(2, Quests.GetCount("combo"));

        var level = DataContainer<Data.Root>.Data.packs[0].levels[0];
        // After the ResultPopup opens with these arguments, clearlevel counts 1 and gainstar
        // counts 3.
        Scene.ShowPopup("ResultPopup", new object[] { level, true, 3, 100 });
        Harness.Play("wait 3");
        Assert.Equal(1, Quests.GetCount("clearlevel"));
        Assert.Equal(3, Quests.GetCount("gainstar"));
        Assert.Equal(QuestManager.STATE_DONE, Quests.GetState(Quest("gainstar", 1)));
    }

    [Fact]
    public void TheGamesPopupSignsInAndOutOpensAchievementsAndLeaderboardAndCompletedQuestsAreReported()
    {
        Harness.AtMain();
        Harness.Play("click OnClickSetting", "click OnClickGooglePlay");
        Assert.Contains("signText: Sign out", Harness.Play("click OnClickSign", "show"));
        Harness.Play("click OnClickAchievement", "click OnClickLeaderBoard");
        Assert.Equal(new[] { "achievements", "leaderboard" }, PlayGames.Shown);

        Quests.UpdatePlayCountQuest();
        Quests.UpdatePlayCountQuest();
        // The first play quest, now complete, is reported at 100.
        GooglePlayPopupHandler.ReportPlayCountQuest();
        Director.levelClearCount = 7;
        // The leaderboard receives levelClearCount as its only score.
        GooglePlayPopupHandler.ReportLeaderboard();
        Assert.Equal(100, PlayGames.Achievements["achievement_playcount_1"]);
        Assert.Equal(7, PlayGames.Scores.Values.Single());

        Assert.Contains("signText: Sign in", Harness.Play("click OnClickSign", "show"));
        Assert.False(PlayGames.SignedIn);
    }

    [Fact]
    public void SumsAddUpBestsKeepTheHighestAndEveryQuestReachedIsRecordedOnce()
    {
        Harness.FreshSave();
        // Move-card removals add up, 2 + 19 = 21, while combos keep the best value, so 6 stays
        // after the later 2.
        Quests.UpdateRemoveMoveCardQuest(2);
        Quests.UpdateRemoveMoveCardQuest(19);
        Quests.UpdateComboQuest(6);
        Quests.UpdateComboQuest(2);
        Assert.Equal(21, Quests.GetCount("removedevicecount (move)"));
        Assert.Equal(6, Quests.GetCount("combo"));
        Assert.Equal(new[] { QuestManager.STATE_DONE, QuestManager.STATE_DONE, QuestManager.STATE_PROGRESS }, Quests.Quests["removedevicecount (move)"].Select(Quests.GetState));
        Assert.Equal(new[] { QuestManager.STATE_DONE, QuestManager.STATE_DONE, QuestManager.STATE_PROGRESS }, Quests.Quests["combo"].Select(Quests.GetState));
        // Two done tiers in each of the two categories give 4 quests to claim.
        Assert.Equal(4, Quests.CanGetQuestCount);

        Quests.Claim(Quest("combo", 1));
        // A higher combo after the claim leaves the claimed state alone.
        Quests.UpdateComboQuest(7);
        Harness.Restart();
        Assert.Equal(QuestManager.STATE_CLAIMED, Quests.GetState(Quest("combo", 1)));
        // The done state of combo 2 is stored in PlayerPrefs under quest_combo_2.
        Assert.Equal(QuestManager.STATE_DONE, PlayerPrefs.GetInt("quest_combo_2"));
        Assert.Equal(3, Quests.CanGetQuestCount);
    }

    [Fact]
    public void OnlySignedInCompletedQuestsWithAGamesKeyAreReportedAndEachOnlyOnce()
    {
        Harness.FreshSave();
        Quests.UpdateGainStarQuest(30);
        Quests.UpdateComboQuest(5);
        // Nothing is reported while not signed in.
        GooglePlayPopupHandler.ReportGainStarQuest();
        Assert.Empty(PlayGames.Achievements);

        // Signing in lets the reports send the completed quests that have a games key.
        PriveLio.Context.SocialPlatformBase.Authenticate(null);
        GooglePlayPopupHandler.ReportGainStarQuest();
        GooglePlayPopupHandler.ReportComboQuest();
        Assert.Equal(new[] { "achievement_gainstar_1", "achievement_gainstar_2", "achievement_combo_2" }, PlayGames.Achievements.Keys);

        // The earlier reports are remembered, so reporting again sends nothing.
        PlayGames.Achievements.Clear();
        GooglePlayPopupHandler.ReportGainStarQuest();
        Assert.Empty(PlayGames.Achievements);
    }
}
