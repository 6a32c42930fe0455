/*
 * Card whose number may change on a turn countdown. The counter works as in the move ability and
 * is skipped while the card is inked. Every moveTurn-th turn, a roll against changeChancePercent
 * decides the outcome. On success, the new number is one step up or down from a random visible
 * card's number. The coroutine locks the scene, shows the rainbow effect, writes the number after
 * 0.4 s and unlocks. It returns the effect to the pool 1 s later.
 */
using UnityEngine;
using System.Collections;
using SPT;
using Enums;

public class RandomCardAbility : ICardAbility
{
	private int moveTurn = 1;
	private int currentTurn;
	private int changeChancePercent;

	private Card card;

	public RandomCardAbility(Card _card, int _moveTurn, int _chancePercent)
	{
        card = _card;
        card.SetAbilityImage("card_random");
		currentTurn = 0;
		moveTurn = _moveTurn;
		changeChancePercent = _chancePercent;
		_card.TextTurn.text = moveTurn.ToString();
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

        Singleton<QuestManager>.Instance.UpdateRemoveRandomCardQuest(1);
        GooglePlayPopupHandler.ReportRemoveRandomCardQuest();
    }

	public override void UpdateCardPerTurn(Card _card)
	{
		if (_card.IsInkedCard())
			return;

		currentTurn++;
		int turn = moveTurn - currentTurn % moveTurn;

		if (currentTurn % moveTurn == 0)
		{
			turn = moveTurn;

            // Next(1, 101) gives 1 to 100. A chance of 30 passes on 30 of those values, 0 never
            // passes and 100 always does.
            int chance = PlaySceneHandler.r.Next(1, 101);

			if (chance <= changeChancePercent)
			{
                // A visible card is picked at random, so VisibleCardList is expected to hold at
                // least one card.
                chance = PlaySceneHandler.r.Next(0, SingletonMonoBehaviour<CardHandler>.Instance.VisibleCardList.Count);
				int cardNumber = SingletonMonoBehaviour<CardHandler>.Instance.VisibleCardList[chance].CardNumber;
                chance = PlaySceneHandler.r.Next(0, 2);
				if (chance == 0)
				{
                    // Numbers wrap within 1 to 13: 13 plus one becomes 1, and 1 minus one becomes
                    // 13.
                    cardNumber++;
                    if (cardNumber >= 14)
                        cardNumber = 1;
				}
                else
                {
                    cardNumber--;
                    if (cardNumber <= 0)
                        cardNumber = 13;
                }

                TaskManager.StartCoroutine(CoParticle(_card, cardNumber));
            }
			else
                TaskManager.StartCoroutine(CoParticle(_card, 0));
        }
		_card.TextTurn.text = turn.ToString();
	}

	IEnumerator CoParticle(Card _card, int _cardNumber)
	{
		Scene.Lock();

        BMSoundHelper.Play("rainbow_card", false);
		GameObject pang = BMPool.GetItem("CardRainbow");

		pang.transform.position = _card.transform.position;
		pang.transform.localScale = _card.transform.lossyScale;


        yield return new WaitForSeconds(0.4f);
        _card.SetCardNumber(_cardNumber);

        Scene.Unlock();

        yield return new WaitForSeconds(1f);

		BMPool.Abandon(pang);
	}
}
