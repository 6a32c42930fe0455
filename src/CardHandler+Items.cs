using System;
using UnityEngine;

/// <summary>
/// The board's boosters: the hammer, the wave, the bomb and undo.
/// </summary>
public partial class CardHandler
{
	/// <summary>What undo needs of the last collected card to put it back in its place.</summary>
	private class UndoInfo
	{
		public Data.CardData data;
		public Vector3 index;
		public string matrix;
		public int cardNumber;
		public char cardShape;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Card[] bottomCards;
	}

	private UndoInfo undoInfo;

	/// <summary>Keeps the card as it lies, before it leaves, for UndoCard.</summary>
	private void KeepForUndo(Card card)
	{
		undoInfo = new UndoInfo
		{
			data = card.CardData,
			index = card.GetIndex,
			matrix = card.originalMatrix,
			cardNumber = card.CardNumber,
			cardShape = card.CardShape,
			localPosition = card.transform.localPosition,
			localRotation = card.transform.localRotation,
			bottomCards = card.GetBottomCards()
		};
	}

	/// <summary>While the hammer is aimed the playable cards wobble; off puts them back.</summary>
	public void UseHammerItem(bool isOn)
	{
		for (int i = 0; i < visibleCardList.Count; i++)
		{
			if (visibleCardList[i].IsVisible)
				visibleCardList[i].UseHammerItem(isOn);
		}
	}

	/// <summary>The struck card leaves the board (a linked pair goes together) and frees the cards below.</summary>
	public void UpdateUseHammerItem(Card card)
	{
		Card link = card.linkCard;
		RemoveFromBoard(card);
		if (link != null && cardList.Contains(link))
			RemoveFromBoard(link);
	}

	private void RemoveFromBoard(Card card)
	{
		if (card.ability != null)
			card.ability.UpdateUseHammerItem();

		for (int i = 0; i < card.GetBottomCardCount(); i++)
		{
			card.GetBottomCard(i).RemoveTopCard(card);
			if (card.GetBottomCard(i).GetTopCardCount() <= 0)
				willbeVisibleCards.Add(card.GetBottomCard(i));
		}

		visibleCardList.Remove(card);
		cardList.Remove(card);
		BMPool.Abandon(card.gameObject);

		ChangeChanceCard();
	}

	/// <summary>A linked card leaves with its partner (the crab has flown off with the net).</summary>
	private void RemoveLinkCard(Card card)
	{
		Card link = card.linkCard;
		if (link == null || !cardList.Contains(link))
			return;

		visibleCardList.Remove(link);
		cardList.Remove(link);
		BMPool.Abandon(link.gameObject);
	}

	/// <summary>The face-up playable cards turn over, column by column, to new random faces.</summary>
	public void UseWaveItem()
	{
		char[] shapes = { 'c', 'd', 'h', 's' };
		for (int i = 0; i < visibleCardList.Count; i++)
		{
			if (!visibleCardList[i].IsVisible)
				continue;
			int number = PlaySceneHandler.r.Next(1, 14);
			visibleCardList[i].UseWaveItem(number, shapes[PlaySceneHandler.r.Next(0, shapes.Length)], true);
		}
	}

	/// <summary>A bomb goes on one face-up plain card, picked at random.</summary>
	public void UseBombItem()
	{
		var cards = visibleCardList.FindAll(c => c.IsVisible && c.CardAbility == (int)Card.CARD_ABILITY.BASE);
		if (cards.Count > 0)
			cards[PlaySceneHandler.r.Next(0, cards.Count)].SetBombAbility();
	}

	/// <summary>
	/// The last collected card comes back from fromPosition to its place, face up, and covers again
	/// the cards it lay on.
	/// </summary>
	public void UndoCard(Vector3 fromPosition, Action onComplete)
	{
		if (undoInfo == null)
		{
			if (onComplete != null)
				onComplete();
			return;
		}

		UndoInfo info = undoInfo;
		undoInfo = null;

		Card card = BMPool.GetItem<Card>("Card", transform);
		card.SetIndex(info.index, info.matrix);
		card.SetAbility(info.data);
		card.ChangeCard(info.cardNumber, info.cardShape);
		card.SetVisible(true);

		for (int i = 0; i < info.bottomCards.Length; i++)
		{
			Card bottom = info.bottomCards[i];
			if (!cardList.Contains(bottom))
				continue;
			card.AddBottomCard(bottom);
			bottom.AddTopCard(card);
			if (visibleCardList.Remove(bottom))
				bottom.SetVisibleWithAnimationRotation(false);
		}

		cardList.Add(card);
		visibleCardList.Add(card);

		card.transform.position = fromPosition;
		card.Animation(info.localPosition, info.localRotation, onComplete);
	}
}
