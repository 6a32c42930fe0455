using System;
using UnityEngine;

/// <summary>
/// The board's boosters: the hammer, the wave, the bomb and undo.
/// </summary>
public partial class CardHandler
{
	public void UseHammerItem(bool isOn)
	{
	}

	public void UpdateUseHammerItem(Card card)
	{
	}

	public void UseWaveItem()
	{
	}

	public void UseBombItem()
	{
	}

	public void UndoCard(Vector3 fromPosition, Action onComplete)
	{
	}
}
