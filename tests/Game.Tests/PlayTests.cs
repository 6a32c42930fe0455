/*
 * Drives the play screen through Harness command scripts. Start boots a fresh save onto pack 0
 * level 5 through the Ready popup. Tap turns a board card into the harness path of its child.
 * Collect forces the draw card to fit the first uncovered card before tapping it. The later tests
 * use Board to enter pack 0 level 0 directly with a seeded random, so visibility, shake and the
 * timer are checked without the scene flow. Each Play call returns the "show" text that the
 * assertions search.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    static CardHandler C => CardHandler.Instance;
    static DeckHandler D => DeckHandler.Instance;
    /// <summary>
    /// This is the saved record of the level Start enters, so its starCount and isClear reflect the
    /// game just played.
    /// </summary>
    static Data.LevelRecord Record => DataContainer<Data.Root>.Data.packs[0].levels[5].record;

    /// <summary>From the main screen: Play, then Play in the Ready popup, on pack 0 level 5 (no lessons).</summary>
    static string Start()
    {
        Harness.FreshSave();
        // These prefs are written before Boot so startup reads them: UPDATE_KEY keeps the update
        // popup from opening, and record_game sets the current pack and level indices.
        PlayerPrefs.SetInt("UPDATE_KEY", 19);
        PlayerPrefs.SetString("record_game", "{\"currentPackageIndex\":0,\"currentLevelIndex\":5}");
        Program.Boot();
        // The first click opens the Ready popup and the second starts the level; the wait lets the
        // deal finish before the state is shown.
        return Harness.Play("click OnClickPlay", "click OnClickPlay", "wait 3", "show");
    }

    static string Tap(Card c)
    {
        // Harness names repeated children "Card", "Card#1", "Card#2" and so on, so k counts the
        // earlier siblings named Card; for the third Card child the path is "CardHandler/Card#2".
        int k = 0;
        foreach (Transform t in C.transform)
        {
            // The loop breaks before counting the card itself, so the first Card child gets no
            // suffix.
            if (t == c.transform) break;
            if (t.name == "Card") k++;
        }
        return Harness.Play("tap CardHandler/Card" + (k > 0 ? "#" + k : ""), "show");
    }

    /// <summary>Turns the draw card to one below the first uncovered card and taps that card.</summary>
    static string Collect(string wait = "wait 1")
    {
        Card c = C.VisibleCardList[0];
        // The draw card becomes hearts numbered CardNumber % 13 + 1, wrapping 13 to 1 and turning
        // 4 into 5, so it always stays in 1..13.
        D.CurrentDeck.ChangeCardInfo('h', c.CardNumber % 13 + 1);
        // Passing "" skips the wait, which lets a caller check coins before the end-of-level flow
        // starts.
        return Tap(c) + Harness.Play(wait);
    }

    [Fact]
    public void PlayPaysTheCostAndDealsTheBoardFaceUpWhereNothingCoversIt()
    {
        string shown = Start();
        // The 1,000 coins of a fresh save minus the cost of playing.
        Assert.Equal(950, Harness.Coins());
        Assert.Equal(5, C.GetCardCount());
        // Counts the card image lines whose sprite is not card_back, which are the face-up cards.
        Assert.Equal(2, shown.Split('\n').Count(l => l.StartsWith("CardHandler/Card") && l.Contains("img_card: ") && !l.EndsWith("card_back")));
        // A card must be both listed as visible and face up exactly when no card lies on it.
        Assert.All(C.CardList, c => Assert.Equal(c.GetTopCardCount() == 0, C.VisibleCardList.Contains(c) && c.IsVisible));
    }

    [Fact]
    public void FittingCardIsCollectedWrongOneChangesNothingAndDrawingEndsTheCombo()
    {
        Start();
        Card wrong = C.VisibleCardList[0];
        // For example, a first card of 4 gives a draw card of 10. The wrong tap is only checked
        // when no uncovered card fits, since another visible card may still take this draw card.
        D.CurrentDeck.ChangeCardInfo('h', (wrong.CardNumber + 5) % 13 + 1);
        if (C.VisibleCardList.All(c => !D.CanCollectCard(c)))
        {
            Tap(wrong);
            Assert.Equal(5, C.GetCardCount());
            Assert.Equal(950, Harness.Coins());
        }

        // The first collect pays 3 coins, lights the first combo marker and fills the first bar to
        // 0.20.
        string shown = Collect();
        Assert.Equal(4, C.GetCardCount());
        Assert.Equal(953, Harness.Coins());
        Assert.Contains("PlayScene/comboHandler/combos0: (on)", shown);
        Assert.Contains("PlayScene/scoreHandler/progress1: filled 0.20", shown);

        // Drawing moves a card from the pile, leaving 8, and clears the combo markers.
        shown = Harness.Play("tap DeckHandler", "show");
        Assert.Equal(8, D.GetCardCount());
        Assert.DoesNotContain("PlayScene/comboHandler/combos0", shown);

        // a restart (as the replay's Init) while the bars still fill leaves them empty
        var score = Object.FindObjectOfType<ScoreHandler>();
        // Eight updates queue bar animations, and Init arrives while they are still running.
        for (int i = 0; i < 8; i++) score.UpdateScore(0, 0);
        score.Init(0, 0, 0);
        shown = Harness.Play("wait 2", "show");
        Assert.Contains("PlayScene/scoreHandler/progress1: filled 0.00", shown);
        Assert.DoesNotContain("PlayScene/scoreHandler/stars", shown);
    }

    [Fact]
    public void FifthComboPaysTheBonusAndTheClearPaysTheLeftoverDrawCards()
    {
        Start();
        // Each combo pays one coin more than the last: 3, 4, 5 and 6 coins, reaching 968.
        for (int i = 0; i < 4; i++) Collect();
        Assert.Equal(950 + 3 + 4 + 5 + 6, Harness.Coins());
        // The fifth collect pays 7 and skips the wait, so 975 is read before the result flow pays
        // more.
        Collect("");
        Assert.Equal(968 + 7, Harness.Coins());

        string shown = Harness.Play("wait 12", "show");
        Assert.Contains("ResultPopup/text: 130", shown);
        Assert.Contains("ResultPopup/stars2: (on)", shown);
        // the bonus (5), nine leftover draw cards (3..11 coins) and the clear (37)
        Assert.Equal(975 + 5 + 63 + 37, Harness.Coins());

        // The video pays the 130 shown on the result once more, reaching 1210.
        Harness.Play("click OnClickVideo", "wait 2");
        Assert.Equal(1080 + 130, Harness.Coins());

        // Next and a fresh boot show that the save kept the stars and moved on to the next level.
        Harness.Play("click OnClickNext");
        Harness.Restart();
        Program.Boot();
        shown = Harness.Play("show");
        Assert.Contains("MainScene/textTotalStar: 3", shown);
        Assert.Contains("MainScene/textLevelInfo: Beach - 7", shown);
    }

    [Theory]
    [InlineData(0, 1, "== ReadyPopup", "click OnClickReplay")]
    [InlineData(2, 2, "== PackageScene", "click OnClickClose")]
    [InlineData(3, 3, "== MainScene", "click OnClickSetting", "click OnClickHome")]
    public void StarsFollowTheLeftoverDrawCardsAndTheResultLeadsOn(int leftover, int stars, string scene, params string[] clicks)
    {
        Start();
        // Draws 9 - leftover times so that leftover cards stay in the pile; leftover 0 means all 9
        // draws, and the table expects 1 star.
        for (int i = leftover; i < 9; i++) Harness.Play("tap DeckHandler");
        for (int i = 0; i < 5; i++) Collect();
        Harness.Play("wait 12");

        Assert.Equal(stars, Record.starCount);
        // The case's clicks are followed by a wait and a show, and the scene header is searched in
        // the result.
        Assert.Contains(scene, Harness.Play(clicks.Append("wait 1").Append("show").ToArray()));
    }

    [Fact]
    public void EndGameWithAnEmptyDrawPileOpensTheResultAsAFail()
    {
        Start();
        // Nine draws empty the pile, so a tenth tap finds nothing to press.
        for (int i = 0; i < 9; i++) Harness.Play("tap DeckHandler");
        Assert.Contains("(nothing to tap)", Harness.Play("tap DeckHandler"));

        string shown = Harness.Play("click OnClickEndGame", "wait 3", "show");
        Assert.Contains("== ResultPopup", shown);
        // On a fail the fish clear text shows as an empty value.
        Assert.Contains("ResultPopup/fishClearText: \n", shown);
        Assert.False(Record.isClear);
    }

    [Theory]
    [InlineData("OnClickChangeLevel", "== PackageScene")]
    [InlineData("OnClickHome", "== MainScene")]
    public void SettingsInPlayLeaveThroughTheQuitQuestion(string button, string scene)
    {
        Start();
        Harness.Play("click OnClickSetting");
        Assert.Equal("SettingPopup", Harness.Popups());
        Harness.Play("click " + button);
        Assert.Equal("PlayQuitPopup", Harness.Popups());
        // No keeps the player in the play scene; on the second pass Yes leaves to the case's
        // scene.
        Assert.Contains("== PlayScene", Harness.Play("click OnClickNo", "show"));
        Assert.Contains(scene, Harness.Play("click OnClickSetting", "click " + button, "click OnClickYes", "wait 1", "show"));
    }

    static Card[] Board()
    {
        Harness.FreshSave();
        // A fixed seed makes the level 0 deal repeat on every run.
        PlaySceneHandler.r = new System.Random(1);
        // pack 0 level 0: the 2 (card 3) lies on cards 0 and 1, the 7 (card 4) on cards 1 and 2
        C.EnterGame(DataContainer<Data.Root>.Data.packs[0].levels[0]);
        return C.CardList.ToArray();
    }

    [Fact]
    public void ACardTurnsFaceUpOnlyWhenItsLastTopCardLeaves()
    {
        Card[] c = Board();
        var visible = C.VisibleCardList;
        Assert.Equal(new[] { c[3], c[4] }, visible);
        Assert.All(c.Take(3), card => Assert.False(card.IsVisible));

        // Collecting card 3 frees card 0, its only cover, but not card 1, which card 4 still
        // covers; newly uncovered cards are appended after the existing ones.
        C.UpdateCard(c[3], true);
        C.UpdateRemove(c[3], true);
        Assert.Equal(new[] { c[4], c[0] }, visible);
        Assert.False(c[1].IsVisible);
        Assert.Equal(4, C.GetCardCount());

        // With card 4 gone, cards 1 and 2 have no cover left and join the list.
        C.UpdateCard(c[4], true);
        Assert.Equal(new[] { c[0], c[1], c[2] }, visible);

        // Re-entering refills the same list instance with the two top cards, so code holding the
        // list still sees the current board.
        C.EnterGame(DataContainer<Data.Root>.Data.packs[0].levels[0]);
        Assert.Same(visible, C.VisibleCardList);
        Assert.Equal(2, visible.Count);
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(8, true)]
    [InlineData(5, false)]
    public void ShakeFindsAnUncoveredCardThatWouldHaveFitted(int drawCard, bool found)
    {
        Board();
        // Only cards 3 (a 2) and 4 (a 7) are face up, so a draw card of 3 fits the 2, 8 fits the
        // 7, and 5 fits neither.
        Assert.Equal(found, C.AnimationShake(drawCard));
    }

    [Theory]
    [InlineData(2.5f, "00:01", true)]
    [InlineData(0.5f, "00:00", false)]
    public void PlayTimeCountsDownAndGivesItsStarOnlyWithSecondsLeft(float seconds, string shown, bool star)
    {
        Harness.FreshSave();
        var timer = Object.Instantiate(Resources.Load<GameObject>("PlayTimeHandler")).GetComponent<PlayTimeHandler>();
        // With 2.5 seconds the display reads 00:01 after one second and the star stays. With 0.5
        // seconds it reaches 00:00 and the star is lost. IsGetStar(false) gives no star in either
        // case.
        timer.Init(seconds);
        Assert.Contains(shown, Harness.Play("wait 1", "show"));
        Assert.False(timer.IsGetStar(false));
        Assert.Equal(star, timer.IsGetStar(true));
        Assert.Equal(star, timer.transform.Find("star").gameObject.activeSelf);
    }
}
