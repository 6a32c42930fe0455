using UnityEngine;

/// <summary>The hint markers on cards that can be played on the current deck card, and the highlight booster.</summary>
public class CardHintHandler : MonoBehaviour
{
	public bool IsUse { get; private set; }

	public void Init()
	{
		IsUse = false;
	}

	public void UseHint()
	{
		IsUse = true;
	}

	public void UpdateHint()
	{
	}

	public void RemoveHint()
	{
	}
}
