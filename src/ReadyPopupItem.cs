using UnityEngine;
using TMPro;

/// <summary>
/// A booster toggle of the ready popup: the booster's icon, the count held in the wallet ("+" when
/// none, where a tap offers to buy one) and whether it is chosen for the level.
/// </summary>
public class ReadyPopupItem : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite icon;
	[SerializeField]
	private tk2dSprite bg;
	[SerializeField]
	private TextMeshPro textCount;

	public PlaySceneHandler.ITEM ItemKind { get; private set; }
	public bool IsUse { get; private set; }

	/// <summary>Shows the booster, not chosen.</summary>
	public void SetItem(PlaySceneHandler.ITEM kind)
	{
		ItemKind = kind;
		icon.SetSprite("icon_item_" + kind.ToString().ToLower());
		Use(false);
	}

	/// <summary>Chooses the booster or not, and shows the count held, which may have just changed.</summary>
	public void Use(bool isUse)
	{
		IsUse = isUse;
		bg.SetSprite(isUse ? "ready_item_on" : "ready_item_off");
		int count = ItemCount();
		textCount.text = count > 0 ? string.Format("{0}", count) : "+";
	}

	public int ItemCount()
	{
		return PriveLio.Wallet.GetItemCount(ItemKind.ToString().ToLower());
	}
}
