using UnityEngine;

/// <summary>A booster toggle of the ready popup, with the count held.</summary>
public class ReadyPopupItem : MonoBehaviour
{
	public PlaySceneHandler.ITEM ItemKind { get; private set; }
	public bool IsUse { get; private set; }

	public void SetItem(PlaySceneHandler.ITEM kind)
	{
		ItemKind = kind;
	}

	public void Use(bool isUse)
	{
		IsUse = isUse;
	}

	public int ItemCount()
	{
		return PriveLio.Wallet.GetItemCount(ItemKind.ToString().ToLower());
	}
}
