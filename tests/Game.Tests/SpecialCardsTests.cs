/*
 * Plays pack 1 levels with special cards and boosters. Enter boots to the main screen with
 * boosters in the wallet and the joker tutorial marked seen, runs the Ready popup clicks, and then
 * starts the level. Ability finds a board card by its ability. Tap sends the card its mouse press
 * directly, and Joker uses the joker booster. The assertions read card state, the wallet and the
 * show text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PriveLio;
using UnityEngine;
using Xunit;

public class SpecialCardsTests
{
    static List<Card> Board => CardHandler.Instance.CardList;
    /// <summary>
    /// Returns null when no card on the board has the ability.
    /// </summary>
    static Card Ability(Card.CARD_ABILITY a) => Board.FirstOrDefault(c => c.CardAbility == (int)a);

    /// <summary>Level 2-(level+1) from the main screen's play button, with boosters picked on the Ready popup.</summary>
    static void Enter(int level, string boosters = "", params string[] ready)
    {
        Harness.AtMain(() =>
        {
            // Marking the joker tutorial as seen keeps it from interrupting the level.
            PlayerPrefs.SetInt("TUTORIAL_joker", 1);
            PlayerPrefs.SetString("record_game", "{\"currentPackageIndex\":1,\"currentLevelIndex\":" + level + "}");
            // Each booster named in the string is added to the wallet once before boot.
            foreach (var booster in boosters.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)) Wallet.Gain(booster, 1, "test");
        });
        Harness.Play("click OnClickPlay");
        Harness.Play(ready);
        Harness.Play("click OnClickPlay", "wait 3");
    }

    /// <summary>
    /// Sends OnMouseDown to the card itself instead of going through a harness path, then waits for
    /// the animations.
    /// </summary>
    static void Tap(Card card) { card.gameObject.SendMessage("OnMouseDown"); Harness.Play("wait 3"); }
    /// <summary>
    /// Uses the joker booster, which makes the draw card a joker.
    /// </summary>
    static void Joker() => Harness.Play("click OnClickJokerItem btnJoker", "wait 1");

    [Fact]
    public void MoveAndRandomCardsCountDownEachDrawAndTheBarrierCardIsCollected()
    {
        Enter(10, "joker");
        Card move = Ability(Card.CARD_ABILITY.MOVE), random = Ability(Card.CARD_ABILITY.RANDOM);
        string face = move.CardNumber + "" + move.CardShape;
        // Each draw raises the turn counter shown on both the move card and the random card.
        Harness.Play("tap DeckHandler");
        Assert.Equal("1", move.TextTurn.text);
        Assert.Equal("1", random.TextTurn.text);
        Harness.Play("tap DeckHandler", "wait 1");
        Assert.Equal("2", move.TextTurn.text);
        // After the second draw the move card's face appears on another card.
        Assert.Contains(Board, c => c != move && c.CardNumber + "" + c.CardShape == face);

        Joker();
        // The joker collects the move card, which uncovers the barrier card drawn with
        // card_barrier.
        Tap(move);
        Card barrier = Ability(Card.CARD_ABILITY.BARRIER);
        Assert.True(barrier.IsVisible);
        Assert.Contains("card_barrier", Harness.Play("show"));
    }

    [Fact]
    public void NetAndCrabLeaveTogether()
    {
        Enter(11, "joker");
        Joker();
        // The linked cards leave together, leaving 3 cards, and the joker stays as the draw card.
        Tap(Ability(Card.CARD_ABILITY.LINK1));
        Assert.Equal(3, Board.Count);
        Assert.True(DeckHandler.Instance.CurrentDeck.IsJoker);
    }

    [Fact]
    public void MossCardTakesAHitPerLayer()
    {
        Enter(12, "joker joker");
        Card moss = Ability(Card.CARD_ABILITY.MULTIBARRIER);
        Joker();
        // The first hit leaves the moss card on the board with its ability; the second turns it
        // into a base card.
        Tap(moss);
        Assert.Contains(moss, Board);
        Assert.Equal((int)Card.CARD_ABILITY.MULTIBARRIER, moss.CardAbility);
        Joker();
        Tap(moss);
        Assert.Equal((int)Card.CARD_ABILITY.BASE, moss.CardAbility);
    }

    [Fact]
    public void CurtainInksItsNeighbourWhichOnlyAJokerTakes()
    {
        Enter(13, "joker");
        Card inked = Board.Single(c => c.IsInkedCard());
        DeckHandler.Instance.CurrentDeck.ChangeCard('h', inked.CardNumber % 13 + 1); // not a joker, even if one was dealt face up
        // A normal card that fits by number does not take the inked card.
        Tap(inked);
        Assert.Contains(inked, Board);
        Joker();
        Tap(inked);
        Assert.DoesNotContain(inked, Board);
    }

    [Fact]
    public void UndoTakesBackADrawAndACollectedCardEachTimeDearer()
    {
        Enter(8, "joker");
        // ChangeCard sets a fixed 5 of hearts as the draw card.
        DeckHandler.Instance.CurrentDeck.ChangeCard('h', 5); // a joker dealt face up is not given back by undo
        int coins = Wallet.GetItemCount("coin"), open = 5;
        // Undoing the draw gives back the 5 and costs 200 coins.
        Harness.Play("tap DeckHandler", "click OnClickUndoCard");
        Assert.Equal(open, DeckHandler.Instance.CurrentDeck.CardNumber);
        Assert.Equal(coins - 200, Wallet.GetItemCount("coin"));

        Joker();
        // Undoing the collect puts the card back face up in its place on its two bottom cards, and
        // the next undo then costs 400.
        Card top = Board[4];
        Tap(top);
        Harness.Play("click OnClickUndoCard", "wait 2");
        Assert.Equal(5, Board.Count);
        Assert.Contains(Board, c => c.IsVisible && c.GetIndex == top.GetIndex && c.GetBottomCardCount() == 2);
        Assert.Contains("btnUndoCost: 400", Harness.Play("show"));
    }

    [Fact]
    public void FiveMoreCardsForCoinsThenForAVideo()
    {
        Enter(8);
        int coins = Wallet.GetItemCount("coin");
        // After ten draws, 5 more cards cost 150 coins; the second 5 come from a video, and the
        // coin price then shows 350.
        for (int i = 0; i < 10; i++) Harness.Play("tap DeckHandler");
        Harness.Play("click OnClick5MoreCards", "wait 2");
        Assert.Equal(5, DeckHandler.Instance.GetCardCount());
        Assert.Equal(coins - 150, Wallet.GetItemCount("coin"));
        for (int i = 0; i < 5; i++) Harness.Play("tap DeckHandler");
        Harness.Play("click OnClick5MoreCardsVideo", "wait 2");
        Assert.Equal(5, DeckHandler.Instance.GetCardCount());
        Assert.Contains("btn5MoreCardCost: 350", Harness.Play("show"));
    }

    [Fact]
    public void HammerWaveAndJokerAreSpentAndWithNoneLeftTheBoosterPopupOffersOne()
    {
        Enter(8, "joker hammer wave");
        Harness.Play("click OnClickHammerItem");
        // Choosing the hammer brings every uncovered card forward to z -13.
        Assert.All(CardHandler.Instance.VisibleCardList, c => Assert.Equal(-13f, c.transform.localPosition.z));
        Card struck = CardHandler.Instance.VisibleCardList[0];
        Tap(struck);
        Assert.DoesNotContain(struck, Board);
        Harness.Play("click OnClickWaveItem", "wait 3");
        Joker();
        Assert.True(DeckHandler.Instance.CurrentDeck.IsJoker);
        // The wallet is saved as JSON and keeps the spent boosters at zero.
        Assert.Contains("\"hammer\":0,\"wave\":0", PlayerPrefs.GetString("wallet"));
        int coins = Wallet.GetItemCount("coin");
        // With no hammer left, the BoosterPopup opens; closing it arms nothing, and buying costs
        // 300 and arms the hammer.
        Harness.Play("click OnClickHammerItem");
        Assert.Equal("BoosterPopup", Harness.Popups());
        Harness.Play("click OnClickClose");
        Assert.Equal(PlaySceneHandler.ITEM.NONE, PlaySceneHandler.UsingItem);
        Harness.Play("click OnClickHammerItem", "click OnClickBuy");
        Assert.Equal(PlaySceneHandler.ITEM.HAMMER, PlaySceneHandler.UsingItem);
        Assert.Equal(coins - 300, Wallet.GetItemCount("coin"));
        // Watching the video in the wave's popup adds one wave.
        Harness.Play("click OnClickHammerItem", "click OnClickWaveItem", "click OnClickVideo");
        Assert.Equal(1, Wallet.GetItemCount("wave"));
        // The joker's popup closes on Escape and leaves the joker count at 0.
        Harness.Play("click OnClickJokerItem btnJoker", "key Escape");
        Assert.Equal("", Harness.Popups());
        Assert.Equal(0, Wallet.GetItemCount("joker"));
    }

    [Fact]
    public void HighlightAndBombChosenOnTheReadyPopupPlayAtTheStart()
    {
        // The highlight is owned and the bomb is bought on the Ready popup.
        Enter(8, "joker highlight", "click OnClickItem highlight", "click OnClickItem bomb", "click OnClickBuy");
        Card bomb = Ability(Card.CARD_ABILITY.BOMB);
        Card first = CardHandler.Instance.VisibleCardList[0];
        // The draw card is set to fit the first uncovered card, and the hint is refreshed.
        DeckHandler.Instance.CurrentDeck.ChangeCardInfo('h', first.CardNumber % 13 + 1);
        Object.FindObjectOfType<CardHintHandler>().UpdateHint();
        Assert.True(first.IsHintCard);
        Assert.Matches(@"cardHintHandler/CardHint(#\d+)?: \(on\)", Harness.Play("show")); // the pool hands back any marker
        // Both boosters are used up at the start.
        Assert.Equal(0, Wallet.GetItemCount("highlight") + Wallet.GetItemCount("bomb"));

        var open = CardHandler.Instance.VisibleCardList.Where(c => c.IsVisible).ToList();
        // Picks the lowest rank that differs from every face-up card by neither 1 nor 12; 12 is
        // the wrap between 1 and 13.
        DeckHandler.Instance.CurrentDeck.ChangeCardInfo('h', Enumerable.Range(1, 13).First(r => open.All(c => Mathf.Abs(r - c.CardNumber) is not (1 or 12)))); // fits no face-up card
        Joker();
        Assert.Equal(open.Count, Regex.Matches(Harness.Play("show"), @"CardHint(#\d+)?: \(on\)").Count); // the joker takes every one
        // The bomb clears cards and leaves 3 on the board, all face up.
        Tap(bomb);
        Assert.Equal(3, Board.Count);
        Assert.All(Board, c => Assert.True(c.IsVisible));
    }
}
