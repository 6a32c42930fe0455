/*
 * Drives one item button in the play scene. SetItem stores the item kind, picks the icon sprite or
 * hides the button for NONE, then refreshes the display. UpdateItem reads the wallet count under a
 * key built from the enum name. It shows the number when the count is positive and a plus marker
 * otherwise. UseItem moves the button forward or back on the z axis.
 */
using UnityEngine;

public class PlaySceneItem : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite					icon;

	[SerializeField]
	private GameObject					plus;

	[SerializeField]
	private TMPro.TextMeshPro			itemCount;

	private tk2dUIItem 					uiItem;
	private Transform 					myTransform;

	public int 	ItemKind { get; private set; }

	void Awake()
	{
		myTransform = transform;
		uiItem = gameObject.GetComponent<tk2dUIItem> ();
	}

	public void UpdateItem()
	{
		// For example, ITEM.HAMMER gives the key "hammer". The NONE key returns early, so a hidden
		// slot never queries the wallet.
		string itemKey 					= ((PlaySceneHandler.ITEM)ItemKind).ToString().ToLower();

		if (itemKey.Equals("none"))
			return;
		if (PriveLio.Wallet.GetItemCount(itemKey) > 0)
		{
			itemCount.gameObject.SetActive(true);
			plus.SetActive(false);
			itemCount.text 			= string.Format("{0}", PriveLio.Wallet.GetItemCount(itemKey));
		}
		else
		{
			plus.SetActive(true);
			itemCount.gameObject.SetActive(false);
		}
	}

	public void SetItem(PlaySceneHandler.ITEM _item)
	{
		gameObject.SetActive(true);
		ItemKind 						= (int)_item;

		if (_item == PlaySceneHandler.ITEM.HAMMER)
			icon.SetSprite("icon_item_hammer");
		else if (_item == PlaySceneHandler.ITEM.WAVE)
			icon.SetSprite("icon_item_wave");
		else if (_item == PlaySceneHandler.ITEM.NONE)
			gameObject.SetActive(false);
		UpdateItem();
	}

	public void UseItem(bool isUse)
	{
		if (isUse)
		{
			myTransform.localPosition 		= new Vector3(myTransform.localPosition.x, myTransform.localPosition.y, -10);
		}
		else
		{
			myTransform.localPosition 		= new Vector3(myTransform.localPosition.x, myTransform.localPosition.y, -0.1f);
		}
	}
}
