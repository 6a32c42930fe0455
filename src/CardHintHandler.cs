using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The highlight booster: once used for a level, every visible card that can be played on the
/// current deck card is marked (Card.ShowHighLight, and a pooled "CardHint" marker over it), anew
/// after each move.
/// </summary>
public class CardHintHandler : MonoBehaviour
{
	private readonly List<GameObject> hints = new List<GameObject>();

	public bool IsUse { get; private set; }

	public void Init()
	{
		IsUse = false;
		RemoveHint();
	}

	public void UseHint()
	{
		IsUse = true;
		UpdateHint();
	}

	public void UpdateHint()
	{
		RemoveHint();

		if (!IsUse)
			return;

		List<Card> cards = CardHandler.Instance.VisibleCardList;
		for (int i = 0; i < cards.Count; i++)
		{
			if (!cards[i].IsVisible || !CanPlay(cards[i]))
				continue;

			cards[i].ShowHighLight();

			GameObject go = BMPool.GetItem("CardHint", transform);
			go.transform.position = new Vector3(cards[i].myTransform.position.x, cards[i].myTransform.position.y, cards[i].myTransform.position.z - 10f);
			hints.Add(go);
		}
	}

	public void RemoveHint()
	{
		for (int i = 0; i < hints.Count; i++)
			BMPool.Abandon(hints[i]);
		hints.Clear();
	}

	/// <summary>
	/// The deck's match rule (one rank up or down, King and Ace adjacent; a joker takes any card;
	/// inked cards only a joker), without marking the card as about to leave.
	/// </summary>
	private bool CanPlay(Card card)
	{
		Deck deck = DeckHandler.Instance.CurrentDeck;
		if (deck.Type == Deck.DECKTYPE.JOKER)
			return true;
		return !card.IsInkedCard() && CardHandler.IsNextNumber(deck.CardNumber, card.CardNumber);
	}
}
