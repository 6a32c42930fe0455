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

	public void EnterGame(Data.Level level)
	{
	}

	public void LeaveGame()
	{
	}

	public Bounds GetCardBound()
	{
		return new Bounds(transform.position, Vector3.one);
	}

	public int GetCardCount()
	{
		return cardList.Count;
	}

	public bool CanCollectCard(Card card)
	{
		return false;
	}

	public void UpdateCard(Card card, bool isRemove)
	{
	}

	public void UpdateRemove(Card card, bool isRemove)
	{
	}

	public void UpdateCardPerTurn()
	{
	}

	public bool AnimationShake(int deckCardNumber)
	{
		return false;
	}

	public void AnimationStartProduction()
	{
	}

	public void ChangeChanceCard()
	{
	}

	public Card CopyToEmptyCard(Vector3 position, Vector3 localEulerAngles, int cardNumber = 0, char cardShape = 'a')
	{
		return null;
	}
}
