/*
 * Ability that swaps a card with a random other card on a turn countdown. Each UpdateCardPerTurn
 * call advances the counter unless the card is inked. Every moveTurn-th call picks a card that has
 * the base ability and is not being removed, not a hint and not already reserved. The two cards'
 * number and shape are then exchanged behind a pooled CardMoveEffect. The scene stays locked from
 * the start of the effect until the swap is written.
 */
using UnityEngine;
using System.Collections;
using Enums;
using SPT;
using System.Collections.Generic;

public class MoveCardAbility : ICardAbility
{
	private int moveTurn = 1;
	private int currentTurn;

	List<int> cardsIndex;

	private Card card;

	public MoveCardAbility(Card _card, int _moveTurn)
	{
        card = _card;
        card.SetAbilityImage("card_move");
		currentTurn = 0;
		moveTurn = _moveTurn;
		_card.TextTurn.text = moveTurn.ToString();
		cardsIndex = new List<int>();
	}

	public override void UpdateCardBeforeAnimation(Card _card)
    {
		TaskManager.StartCoroutine(CoParticle(_card));
    }

    public override void UpdateCard(Card _card)
	{
		for (int i = 0; i < _card.GetBottomCardCount(); i++)
		{
			_card.GetBottomCard(i).RemoveTopCard(_card);
			if (_card.GetBottomCard(i).GetTopCardCount() <= 0)
                SingletonMonoBehaviour<CardHandler>.Instance.willbeVisibleCards.Add(_card.GetBottomCard(i));
        }
        SingletonMonoBehaviour<CardHandler>.Instance.ChangeChanceCard();

        Singleton<QuestManager>.Instance.UpdateRemoveMoveCardQuest(1);
        GooglePlayPopupHandler.ReportRemoveMoveCardQuest();
    }

	public override void UpdateCardPerTurn(Card _card)
	{
		if (_card.IsInkedCard())
			return;

		currentTurn++;
		// Countdown shown on the card. moveTurn is the divisor and must not be 0. With moveTurn 3,
		// currentTurn 1, 2, 3 display 2, 1, 3, and the swap happens on 3.
		int turn = moveTurn - currentTurn % moveTurn;
		cardsIndex.Clear();

		for (int i = 0; i < SingletonMonoBehaviour<CardHandler>.Instance.CardList.Count; i++)
			cardsIndex.Add(i);

		bool isExist = true;

		if (currentTurn % moveTurn == 0)
		{
			turn = moveTurn;
			int index = SingletonMonoBehaviour<CardHandler>.Instance.CardList.IndexOf(_card);
			// The card's own index is dropped so it cannot pick itself. List.Remove removes by
			// value here, and those values are card indices.
			cardsIndex.Remove(index);

			if (cardsIndex.Count > 0)
			{
                int i = PlaySceneHandler.r.Next(0, cardsIndex.Count);
				index = cardsIndex[i];

				// Rejection sampling: each unsuitable pick is removed and another is drawn. If the
				// candidates run out, isExist is cleared and no swap happens, but the counter
				// display still resets.
				while (SingletonMonoBehaviour<CardHandler>.Instance.CardList[index].CardAbility != (int)Card.CARD_ABILITY.BASE
					|| SingletonMonoBehaviour<CardHandler>.Instance.CardList[index].willBeRemove
                    || SingletonMonoBehaviour<CardHandler>.Instance.CardList[index].IsHintCard
                    || SingletonMonoBehaviour<CardHandler>.Instance.CardList[index].willBeMove)
				{
					cardsIndex.Remove(index);
					if (cardsIndex.Count <= 0)
					{
						isExist = false;
						break;
					}
                    i = PlaySceneHandler.r.Next(0, cardsIndex.Count);
					index = cardsIndex[i];
				}

				if (isExist)
				{
					// These flags reserve both cards, so another move card acting this turn skips
					// them. SwapCardValues clears them.
					_card.willBeMove = true;
					SingletonMonoBehaviour<CardHandler>.Instance.CardList[index].willBeMove = true;
					AnimationChange(_card,  SingletonMonoBehaviour<CardHandler>.Instance.CardList[index]);
				}
			}
		}
		_card.TextTurn.text = turn.ToString();
		
	}

	private void SwapCardValues(Card _c1, Card _c2)
	{
		int number = _c1.CardNumber;
		char shape = _c1.CardShape;
		// Both cards are reactivated before their values change, undoing the SetCardActive(false)
		// in AnimationChange.
		_c1.SetCardActive(true);
		_c2.SetCardActive(true);
		_c1.ChangeCard(_c2.CardNumber, _c2.CardShape);
		_c2.ChangeCard(number, shape);
		_c1.willBeMove = false;
		_c2.willBeMove = false;
	}

	private void AnimationChange(Card _c1, Card _c2)
	{
		Scene.Lock();
		CardMoveEffect cme = BMPool.GetItem<CardMoveEffect>("CardMoveEffect");
		cme.SetCard(_c1, _c2);
		// Both cards are hidden while the effect plays. The swap happens only in the effect's
		// completion callback.
		_c1.SetCardActive(false);
		_c2.SetCardActive(false);

		cme.PlayAnimation(delegate {
			SwapCardValues(_c1, _c2);
            Scene.Unlock();
		});
	}

	/// <summary>
	/// Runs from UpdateCardBeforeAnimation. It hides the ability icon, plays the bubble sound and
	/// keeps the "CardBubblePang" effect for 2 s before returning it to the pool.
	/// </summary>
	IEnumerator CoParticle(Card _card)
	{
		GameObject pang = BMPool.GetItem("CardBubblePang");

		pang.transform.position = _card.transform.position;
		pang.transform.localScale = _card.transform.lossyScale;
		_card.ImgAbility.SetActive(false);
		BMSoundHelper.Play("bubble_remove", false);

        yield return new WaitForSeconds(2f);

		BMPool.Abandon(pang);
	}
}
