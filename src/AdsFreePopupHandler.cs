using UnityEngine;

/// <summary>The "remove ads" offer popup.</summary>
public class AdsFreePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public static int PlayCount;

	public static bool CanShowAdsFreePopup()
	{
		return false;
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
	}
}
