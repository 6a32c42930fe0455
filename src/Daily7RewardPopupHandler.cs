using UnityEngine;

/// <summary>The seven-day login reward popup.</summary>
public class Daily7RewardPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public static bool IsPossibleDailyReward()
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
