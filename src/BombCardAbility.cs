using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bomb put on a card by the bomb booster. When the card is collected the bomb goes off: the
/// face-up cards around it (within two index places, as far as a curtain's ink reaches) leave the
/// board as a hammer's blow takes them, and then the cards below the bomb card are freed.
/// </summary>
public class BombCardAbility : BaseCardAbility
{
	private Card card;
	private Animator bomb;

	public BombCardAbility(Card _card, Animator _bomb)
	{
		card = _card;
		bomb = _bomb;
		card.SetAbilityImage("card_bomb");
	}

	public override void UpdateCard(Card _card)
	{
		bomb.SetTrigger("explosion");
		BMSoundHelper.Play("bomb", false);

		List<Card> around = SingletonMonoBehaviour<CardHandler>.Instance.VisibleCardList.FindAll(c => c != _card && c.IsVisible
			&& Mathf.Abs(c.GetIndex.x - _card.GetIndex.x) <= 2 && Mathf.Abs(c.GetIndex.y - _card.GetIndex.y) <= 2);
		for (int i = 0; i < around.Count; i++)
		{
			if (SingletonMonoBehaviour<CardHandler>.Instance.CardList.Contains(around[i]))
				SingletonMonoBehaviour<CardHandler>.Instance.UpdateUseHammerItem(around[i]);
		}

		base.UpdateCard(_card);
	}
}
