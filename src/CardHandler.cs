using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board: the cards of the current level, built from its card data. CardList holds every card
/// still on the board; VisibleCardList the uncovered ones that can be played (the same list
/// instance for the whole level, as DeckHandler keeps it).
/// </summary>
public partial class CardHandler : SingletonMonoBehaviour<CardHandler>
{
	public List<Card> willbeVisibleCards = new List<Card>();

	private readonly List<Card> cardList = new List<Card>();
	private readonly List<Card> visibleCardList = new List<Card>();

	public List<Card> CardList { get { return cardList; } }
	public List<Card> VisibleCardList { get { return visibleCardList; } }
	public int AnimationCount { get; private set; }

	/// <summary>
	/// Deals the level: one pooled card per card data, placed from its saved matrix (depth from its
	/// layer, as Card.UseHammerItem puts it back), tied to the cards its bottomCards name, and face
	/// up when nothing lies on it.
	/// </summary>
	public void EnterGame(Data.Level level)
	{
		LeaveGame();

		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		AnimationCount = 0;

		Card link1 = null;
		Card link2 = null;
		for (int i = 0; i < level.cards.Length; i++)
		{
			Data.CardData data = level.cards[i];
			Card card = BMPool.GetItem<Card>("Card", transform);
			Vector3 index = new Vector3(data.x, data.y, data.z);
			card.SetIndex(index, data.matrix4x4);

			Matrix4x4 m = MatrixExtensions.GetMatrix(data.matrix4x4);
			Vector3 position = m.ExtractPosition();
			card.transform.localPosition = new Vector3(position.x, position.y, (index.z - 1) * -0.5f - 2.1f);
			card.transform.localRotation = m.ExtractRotation();

			card.SetAbility(data);
			card.SetCardNumber(data.cardNumber);
			cardList.Add(card);

			// The net (LINK1) and the crab (LINK2) pair up in the order the level lists them.
			if (data.cardAbility == (int)Card.CARD_ABILITY.LINK1)
				link1 = card;
			else if (data.cardAbility == (int)Card.CARD_ABILITY.LINK2)
				link2 = card;
			if (link1 != null && link2 != null)
			{
				link1.linkCard = link2;
				link2.linkCard = link1;
				link1 = link2 = null;
			}
		}

		for (int i = 0; i < level.cards.Length; i++)
		{
			if (string.IsNullOrEmpty(level.cards[i].bottomCards))
				continue;
			foreach (string bottom in level.cards[i].bottomCards.Split('/'))
			{
				Card bottomCard = FindCard(bottom);
				if (bottomCard == null)
					continue;
				cardList[i].AddBottomCard(bottomCard);
				bottomCard.AddTopCard(cardList[i]);
			}
		}

		for (int i = 0; i < cardList.Count; i++)
		{
			bool isVisible = cardList[i].GetTopCardCount() == 0;
			cardList[i].SetVisible(isVisible);
			if (isVisible)
				visibleCardList.Add(cardList[i]);
		}
	}

	private Card FindCard(string xyz)
	{
		string[] parts = xyz.Split(',');
		if (parts.Length < 3)
			return null;
		Vector3 index = new Vector3(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
		return cardList.Find(c => c.GetIndex == index);
	}

	public void LeaveGame()
	{
		for (int i = 0; i < cardList.Count; i++)
			BMPool.Abandon(cardList[i].gameObject);
		cardList.Clear();
		visibleCardList.Clear();
		willbeVisibleCards.Clear();
		AnimationCount = 0;
	}

	public Bounds GetCardBound()
	{
		if (cardList.Count == 0)
			return new Bounds(transform.position, Vector3.zero);

		Bounds bounds = cardList[0].GetBounds();
		for (int i = 1; i < cardList.Count; i++)
			bounds.Encapsulate(cardList[i].GetBounds());
		return bounds;
	}

	public int GetCardCount()
	{
		return cardList.Count;
	}

	/// <summary>A face-up card with nothing on it that the face-up draw card takes.</summary>
	public bool CanCollectCard(Card card)
	{
		if (!visibleCardList.Contains(card) || !card.IsVisible || card.GetTopCardCount() > 0)
			return false;

		return SingletonMonoBehaviour<DeckHandler>.Instance.CanCollectCard(card);
	}

	/// <summary>
	/// A tapped card that will leave can no longer be played; its ability frees the cards below it.
	/// </summary>
	public void UpdateCard(Card card, bool isRemove)
	{
		if (isRemove)
			visibleCardList.Remove(card);

		KeepForUndo(card);
		card.UpdateCard();
	}

	/// <summary>A collected card that has reached the draw pile leaves the board.</summary>
	public void UpdateRemove(Card card, bool isRemove)
	{
		if (!isRemove)
			return;

		RemoveLinkCard(card);
		visibleCardList.Remove(card);
		if (cardList.Remove(card))
			BMPool.Abandon(card.gameObject);
	}

	public void UpdateCardPerTurn()
	{
		Card[] cards = cardList.ToArray();
		for (int i = 0; i < cards.Length; i++)
			cards[i].UpdateCardPerTurn();
	}

	/// <summary>
	/// Shakes every uncovered card that could have been played on the draw card deckCardNumber, and
	/// tells whether there was one.
	/// </summary>
	public bool AnimationShake(int deckCardNumber)
	{
		bool isShake = false;
		for (int i = 0; i < visibleCardList.Count; i++)
		{
			Card card = visibleCardList[i];
			if (!card.IsVisible || card.IsInkedCard() || !IsNextNumber(card.CardNumber, deckCardNumber))
				continue;

			card.AnimationShake();
			isShake = true;
		}
		return isShake;
	}

	/// <summary>Ranks one apart, the king and the ace being next to each other.</summary>
	public static bool IsNextNumber(int a, int b)
	{
		int diff = Mathf.Abs(a - b);
		return diff == 1 || diff == 12;
	}

	/// <summary>Drops the cards in one after another; AnimationCount counts those still falling.</summary>
	public void AnimationStartProduction()
	{
		for (int i = 0; i < cardList.Count; i++)
		{
			AnimationCount++;
			cardList[i].AnimationStart(i, () => AnimationCount--);
		}
	}

	/// <summary>
	/// The cards that lost their last top card turn face up and join the playable cards.
	/// </summary>
	public void ChangeChanceCard()
	{
		for (int i = 0; i < willbeVisibleCards.Count; i++)
		{
			Card card = willbeVisibleCards[i];
			if (!cardList.Contains(card) || visibleCardList.Contains(card) || card.GetTopCardCount() > 0)
				continue;

			card.SetVisibleWithAnimationRotation(true);
			visibleCardList.Add(card);
		}
		willbeVisibleCards.Clear();
	}

	/// <summary>
	/// A spare card off the board showing the given face (the joker when cardNumber is 0) at a
	/// place; the caller gives it back to the pool.
	/// </summary>
	public Card CopyToEmptyCard(Vector3 position, Vector3 localEulerAngles, int cardNumber = 0, char cardShape = 'a')
	{
		Card card = BMPool.GetItem<Card>("Card", transform);
		card.SetIndex(Vector3.zero, null);
		card.SetBaseAbility();
		card.transform.position = position;
		card.transform.localEulerAngles = localEulerAngles;

		if (cardNumber == 0)
		{
			card.SetVisible(true);
			card.ChangeJokerCard();
		}
		else
		{
			card.ChangeCard(cardNumber, cardShape);
			card.SetVisible(true);
		}
		return card;
	}
}
