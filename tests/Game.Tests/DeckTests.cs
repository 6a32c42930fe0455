/*
 * Checks the deck's open-card rule: a tapped card is collectable when its rank is one above or
 * below the open card's, with 13 and 1 counting as neighbours. A joker accepts any card. Table
 * starts a fresh game on the first level with a seeded random source, so deals repeat, and takes a
 * spare card from the pool.
 */
using System.Collections.Generic;
using Data;
using Xunit;

public class DeckTests
{
    static (DeckHandler deck, Card card) Table()
    {
        Harness.FreshSave();
        PlaySceneHandler.r = new System.Random(1);
        DeckHandler.Instance.EnterGame(DataContainer<Root>.Data.packs[0].levels[0], new List<Card>());
        return (DeckHandler.Instance, BMPool.GetItem<Card>("Card"));
    }

    /// <summary>
    /// Equal ranks and gaps of two are refused; 13 and 1 are neighbours in both directions, but 13
    /// and 2 are not.
    /// </summary>
    [Theory]
    [InlineData(5, 4, true)]
    [InlineData(5, 6, true)]
    [InlineData(5, 7, false)]
    [InlineData(5, 5, false)]
    [InlineData(13, 1, true)]
    [InlineData(1, 13, true)]
    [InlineData(13, 2, false)]
    public void CardOneAboveOrBelowTheOpenCardCanBeCollected(int open, int tapped, bool collectable)
    {
        var (deck, card) = Table();
        deck.CurrentDeck.ChangeCardInfo('h', open);
        card.ChangeCard(tapped, 's');

        Assert.Equal(collectable, deck.CanCollectCard(card));
        // CanCollectCard also flags the card for removal, so willBeRemove must carry the same
        // answer.
        Assert.Equal(collectable, card.willBeRemove);
    }

    [Fact]
    public void JokerTakesAnyCard()
    {
        var (deck, card) = Table();
        deck.CurrentDeck.Init(true);
        deck.CurrentDeck.SetCard(0, null);
        card.ChangeCard(9, 'c');

        Assert.True(deck.CanCollectCard(card));

        // undo puts back the saved joker, its flag and its shine, though the face changed since
        deck.CurrentDeck.SetUndoCard();
        deck.CurrentDeck.ChangeCard('h', 5);
        deck.CurrentDeck.SetCardToUndo();
        Assert.True(deck.CurrentDeck.IsJoker);
        Assert.True(deck.CurrentDeck.transform.Find("cardShine").gameObject.activeSelf);
    }
}
