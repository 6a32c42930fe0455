using System;
using UnityEngine;

/// <summary>The floating coin label over a leftover deck card at level clear.</summary>
public class BonusInfo : BMRecycler
{
	public void SetDeckCoin(int index, int coin)
	{
	}

	public void PlayAnimationDeckCoin(Vector3 position, Action onComplete)
	{
		if (onComplete != null)
			onComplete();
		BMPool.Abandon(gameObject);
	}
}
