using System;
using UnityEngine;

/// <summary>The effect of a bubble card swapping faces with another card.</summary>
public class CardMoveEffect : BMRecycler
{
	public void SetCard(Card from, Card to)
	{
	}

	public void PlayAnimation(Action onComplete)
	{
		if (onComplete != null)
			onComplete();
		BMPool.Abandon(gameObject);
	}
}
