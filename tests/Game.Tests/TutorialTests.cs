/*
 * Each test writes a save at a pack and level, with chosen tutorial keys marked seen, then boots,
 * enters the level and drives taps and clicks to check the lesson overlay, which input it lets
 * through, and the prefs and wallet it leaves behind. Save writes prefs only; Deal boots and
 * clicks Play twice to reach the board; Replay also waits four seconds and returns the "show"
 * text; Start is Save followed by Replay. Deck reads the current deck card from a "show" dump,
 * giving an empty string when that line is absent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>A save that opens at pack/level with the given keys seen; plays it and shows the board.</summary>
    static string Start(int pack, int level, params string[] seen)
    {
        Save(pack, level, seen);
        return Replay();
    }

    static void Save(int pack, int level, params string[] seen)
    {
        Harness.FreshSave();
        PlayerPrefs.SetInt("UPDATE_KEY", 19);
        // Each key set to 1 marks that lesson as seen, so it cannot interfere with the one under
        // test.
        foreach (var key in seen) PlayerPrefs.SetInt(key, 1);
        // Pack and level are zero-based indexes in the saved record.
        PlayerPrefs.SetString("record_game", "{\"currentPackageIndex\":" + pack + ",\"currentLevelIndex\":" + level + "}");
    }

    static string Replay()
    {
        Deal();
        return Harness.Play("wait 4", "show");
    }

    /// <summary>Starts the run and plays the saved level: the board is dealt, its lesson not yet begun.</summary>
    static void Deal()
    {
        Program.Boot();
        Harness.Play("click OnClickPlay", "click OnClickPlay");
    }

    static string Deck() =>
        System.Text.RegularExpressions.Regex.Match(Harness.Play("show"), "DeckHandler/Deck/img_card: (.*)").Groups[1].Value;

    [Fact]
    public void FirstLessonHintsTheTwoOnAForcedAceTakesOnlyThatTapAndOffersSkipOnceSeen()
    {
        var shown = Start(0, 0);
        Assert.Matches("DeckHandler/Deck/img_card: 1[a-z]", shown);
        Assert.Contains("TutorialHandler/root/contents/desc: Tap a card one higher or lower", shown);
        Assert.Contains("TutorialHandler/parentCardHint/CardHint", shown);
        Assert.Contains("TutorialHandler/root/deckMask", shown);
        Assert.DoesNotContain("btnSkip", shown);

        string deck = Deck();
        // During the lesson the deck tap and the settings click are ignored: the deck is unchanged
        // and no settings popup opens.
        Harness.Play("tap DeckHandler/Deck#1", "click OnClickSetting");
        Assert.Equal(deck, Deck());
        Assert.DoesNotContain("SettingPopup", Harness.Play("show"));

        // Tapping the hinted card moves the text on, and after a second the deck shows a 2.
        Assert.Contains("desc: Clear every card", Harness.Play("tap CardHandler/Card#3", "show"));
        Assert.Matches("DeckHandler/Deck/img_card: 2[a-z]", Harness.Play("wait 1", "show"));

        // Ending the game marks TUTORIAL_0_0 and leaves tutorial mode.
        Harness.Play("click OnClickEndGame", "wait 3");
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_0_0"));
        Assert.False(TutorialHandler.Instance.IsTutorial);

        Harness.Restart();
        // Once the lesson is seen, a replay offers Skip, and skipping removes the overlay.
        Assert.Contains("root/contents/btnSkip", Replay());
        Assert.DoesNotContain("TutorialHandler/root", Harness.Play("click OnClickSkip", "show"));
    }

    [Fact]
    public void SpecialCardLessonHintsItsCardAndClosesOnOkShownAfterTwoSeconds()
    {
        // The joker key is pre-set so only the special-card lesson runs; its OK button appears
        // after two seconds.
        string shown = Start(2, 4, "TUTORIAL_joker");
        Assert.Contains("desc: A rainbow card", shown);
        Assert.Contains("CardHint", shown);
        Assert.Contains("root/contents/btnOK", Harness.Play("wait 2", "show"));

        Assert.DoesNotContain("TutorialHandler/root", Harness.Play("click OnClickOK", "show"));
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_2_4"));
    }

    [Fact]
    public void HammerLessonGrantsHammersTakesOnlyTheHammerThenACardAndDoesNotComeBack()
    {
        string shown = Start(1, 7, "TUTORIAL_joker");
        Assert.Contains("desc: The hammer", shown);
        Assert.Contains("root/tapTextbox", shown);
        // The lesson grants two hammers.
        Assert.Equal(2, PriveLio.Wallet.GetItemCount("hammer"));

        string deck = Deck();
        Harness.Play("tap DeckHandler/Deck#1");
        Assert.Equal(deck, Deck());

        // The hammer click keeps the tutorial running; the card tap then spends one hammer and
        // ends the overlay.
        Harness.Play("click OnClickHammerItem");
        Assert.True(TutorialHandler.Instance.IsTutorial);
        Assert.DoesNotContain("TutorialHandler/root", Harness.Play("tap CardHandler/Card#3", "wait 2", "show"));
        Assert.Equal(1, PriveLio.Wallet.GetItemCount("hammer"));

        Harness.Restart();
        // After a restart the lesson neither returns nor grants hammers again.
        Replay();
        Assert.False(TutorialHandler.Instance.IsTutorial);
        Assert.Equal(1, PriveLio.Wallet.GetItemCount("hammer"));
    }

    [Fact]
    public void JokerLessonWaitsTillNoCardFitsThenLeadsThroughTheJoker()
    {
        // Deal without Replay's wait so the deck can be changed before the lesson check.
        Save(1, 4);
        Deal();
        // a card fits from the deal on, so the lesson waits; a hammer used meanwhile does not end the wait
        PriveLio.Wallet.Gain("hammer", 1, "test");
        // The deck becomes one above the first visible card (13 wraps to 1), so a card fits.
        DeckHandler.Instance.CurrentDeck.ChangeCard('h', CardHandler.Instance.VisibleCardList[0].CardNumber % 13 + 1);
        Harness.Play("wait 4", "click OnClickHammerItem");
        // A hammer used on a card meanwhile must not bring the lesson on.
        CardHandler.Instance.VisibleCardList[1].gameObject.SendMessage("OnMouseDown");
        Assert.DoesNotContain("desc: Tap the joker", Harness.Play("wait 0.5", "show"));
        Harness.Play("wait 1");

        var visible = CardHandler.Instance.VisibleCardList.Select(c => c.CardNumber).ToList();
        // Picks the first number from 1 to 13 that no visible card is adjacent to, with a
        // difference of 12 counting as adjacent; for visible {2, 13}, 1 fails against 2 and 2 is
        // chosen.
        int stuck = Enumerable.Range(1, 13).First(n => visible.All(v => System.Math.Abs(v - n) != 1 && System.Math.Abs(v - n) != 12));
        DeckHandler.Instance.CurrentDeck.ChangeCard(DeckHandler.Instance.CurrentDeck.CardShape, stuck);

        Assert.Contains("desc: Tap the joker", Harness.Play("wait 1", "show"));
        // The joker click puts the joker on the deck, and tapping a card then ends the lesson and
        // marks TUTORIAL_joker.
        Assert.Contains("desc: A joker takes any card", Harness.Play("click OnClickJokerItem btnJoker", "wait 1", "show"));
        Assert.Equal("card_joker", Deck());

        Harness.Play("tap CardHandler/Card#3", "wait 1");
        Assert.False(TutorialHandler.Instance.IsTutorial);
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_joker"));
    }

    [Fact]
    public void SecondUndoLessonRefusesUndoAndEndsOnlyByItsOk()
    {
        Start(0, 3);
        // Drawing from the deck brings up the second undo lesson.
        string shown = Harness.Play("tap DeckHandler/Deck#1", "wait 1", "show");
        Assert.Contains("root/undoText: Undo takes back", shown);
        Assert.Contains("root/btnUndoOK", shown);

        string deck = Deck();
        // Undo and further deck taps are ignored while the lesson waits for its OK.
        Harness.Play("click OnClickUndoCard", "tap DeckHandler/Deck#1");
        Assert.Equal(deck, Deck());
        Assert.True(TutorialHandler.Instance.IsTutorial);

        Assert.DoesNotContain("TutorialHandler/root", Harness.Play("click NextTutorialForUndo btnUndoOK", "show"));
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_0_3"));
        int left = DeckHandler.Instance.GetCardCount();
        // After OK a deck tap draws exactly one card.
        Harness.Play("tap DeckHandler/Deck#1");
        Assert.Equal(left - 1, DeckHandler.Instance.GetCardCount());
    }

    [Fact]
    public void FirstUndoLessonFollowsAMissedDrawAndEndsWithThePaidUndo()
    {
        Start(0, 2);
        var card = CardHandler.Instance.VisibleCardList.First(c => c.CardNumber > 0);
        // The deck is set one above a visible card so a card fits, and drawing anyway counts as
        // the missed draw.
        DeckHandler.Instance.CurrentDeck.ChangeCard(DeckHandler.Instance.CurrentDeck.CardShape, card.CardNumber % 13 + 1);
        string deck = Deck();

        string shown = Harness.Play("tap DeckHandler/Deck#1", "wait 1", "show");
        Assert.Contains("root/undoText: Made a mistake?", shown);
        Harness.Play("tap CardHandler/Card#3", "click OnClickUndoCard");
        Assert.Equal(deck, Deck());
        Assert.False(TutorialHandler.Instance.IsTutorial);
        // 750 coins are left from the fresh save's 1000, so the undo was paid for.
        Assert.Equal(750, PriveLio.Wallet.GetItemCount("coin"));
    }

    [Fact]
    public void ReadyPopupBoosterLessonPicksTheHighlightAndGrantsItOnce()
    {
        Start(0, 4);
        // The ready-popup lesson sets its flag and grants two highlights; after a restart the
        // count stays at 2.
        Assert.Equal(1, PlayerPrefs.GetInt("readypopup_highlight_tutorial"));
        Assert.Equal(2, PriveLio.Wallet.GetItemCount("highlight"));

        Harness.Restart();
        Replay();
        Assert.Equal(2, PriveLio.Wallet.GetItemCount("highlight"));
    }
}
