using UnityEngine;

/// <summary>A bomb put on a card by the bomb booster.</summary>
public class BombCardAbility : ICardAbility
{
	private Card card;
	private Animator bomb;

	public BombCardAbility(Card _card, Animator _bomb)
	{
		card = _card;
		bomb = _bomb;
	}
}
