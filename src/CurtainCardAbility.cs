/*
 * Gives a card a curtain effect: while the card is visible, other visible cards within two grid
 * steps get a curtain image and are tracked. When the card is resolved, it detaches from the cards
 * beneath it and queues uncovered ones to become visible; tracked neighbours lose their curtain
 * image after the animation or a hammer item.
 */
using System.Collections.Generic;
using SPT;
using UnityEngine;

public class CurtainCardAbility : ICardAbility
{
	private Card card;

	private GameObject curtain;

	private List<Card> aroundCards = new List<Card>();

	public CurtainCardAbility(Card _card, GameObject curtain)
	{
		card = _card;
		this.curtain = curtain;
		aroundCards.Clear();
	}

	public override void UpdateCard(Card _card)
	{
		curtain.SetActive(value: false);
		for (int i = 0; i < _card.GetBottomCardCount(); i++)
		{
			_card.GetBottomCard(i).RemoveTopCard(_card);
			// A bottom card with no remaining top cards is uncovered, so it is queued to become
			// visible.
			if (_card.GetBottomCard(i).GetTopCardCount() <= 0)
			{
				SingletonMonoBehaviour<CardHandler>.Instance.willbeVisibleCards.Add(_card.GetBottomCard(i));
			}
		}
		SingletonMonoBehaviour<CardHandler>.Instance.ChangeChanceCard();
		Singleton<QuestManager>.Instance.UpdateRemoveCurtainCardQuest(1);
		GooglePlayPopupHandler.ReportRemoveCurtainCardQuest();
	}

	public override void UpdateCardAfterAnimation(Card _card)
	{
		for (int i = 0; i < aroundCards.Count; i++)
		{
			aroundCards[i].SetCurtainImage(false);
		}
	}

	public override void UpdateUseHammerItem()
	{
		for (int i = 0; i < aroundCards.Count; i++)
		{
			aroundCards[i].SetCurtainImage(false);
		}
	}

	public override void UpdateVisibleCard(bool isVisible)
	{
		if (isVisible)
		{
			// The area is a 5x5 box with inclusive bounds: a card at (3,4) covers x 1 to 5 and y 2
			// to 6.
			int minX = (int)card.GetIndex.x - 2;
			int maxX = (int)card.GetIndex.x + 2;
			int maxY = (int)card.GetIndex.y + 2;
			int minY = (int)card.GetIndex.y - 2;
			Card otherCard = null;
			for (int i = 0; i < SingletonMonoBehaviour<CardHandler>.Instance.VisibleCardList.Count; i++)
			{
				otherCard = SingletonMonoBehaviour<CardHandler>.Instance.VisibleCardList[i];
				if (card == otherCard || aroundCards.Contains(otherCard) || (int)otherCard.GetIndex.x < minX || (int)otherCard.GetIndex.x > maxX || (int)otherCard.GetIndex.y < minY || (int)otherCard.GetIndex.y > maxY)
				{
					continue;
				}
				otherCard.SetCurtainImage(true);
				aroundCards.Add(otherCard);
			}
		}
		// Runs even when hidden, and walks backward so that RemoveAt does not skip entries.
		for (int i = aroundCards.Count - 1; i >= 0; i--)
		{
			if (!SingletonMonoBehaviour<CardHandler>.Instance.CardList.Contains(aroundCards[i]))
			{
				aroundCards.RemoveAt(i);
			}
		}
	}
}
