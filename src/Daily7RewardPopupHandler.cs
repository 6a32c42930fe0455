using System;
using UnityEngine;
using PriveLio;
using TMPro;

/// <summary>
/// The seven-day login reward popup. While the seven-day event is on (CAN_DAILY7 is 1) the main
/// screen shows it in place of the daily reward, once a calendar day, until its seven prizes are
/// claimed (7DAYS_GAIN_COUNT, the last claim day in 7DAYS_REWARDS); the daily reward comes back
/// the day after the seventh.
/// </summary>
public class Daily7RewardPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	private const string EVENT_KEY = "CAN_DAILY7";
	private const string COUNT_KEY = "7DAYS_GAIN_COUNT";
	private const string DATE_KEY = "7DAYS_REWARDS";

	private static readonly int[] rewards = new int[] { 300, 500, 700, 1000, 1200, 1500, 2500 };

	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	[SerializeField] private TextMeshPro textCoin;
	[SerializeField] private TextMeshPro textDay;
	[SerializeField] private TextMeshPro textRewardCoin;

	private int day;
	private bool isClaimed;

	/// <summary>
	/// True while the event is on, fewer than seven prizes were claimed and none was claimed today
	/// (dates are kept at midnight, as the daily reward keeps its own).
	/// </summary>
	public static bool IsPossibleDailyReward()
	{
		if (PlayerPrefs.GetInt(EVENT_KEY, 0) != 1)
			return false;

		if (PlayerPrefs.GetInt(COUNT_KEY, 0) >= rewards.Length)
			return false;

		string lastClaimDate = PlayerPrefs.GetString(DATE_KEY, string.Empty);
		if (string.IsNullOrEmpty(lastClaimDate))
			return true;

		DateTime today = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
		return (today - DateTime.Parse(lastClaimDate)).Days > 0;
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup");

		isClaimed = false;
		day = PlayerPrefs.GetInt(COUNT_KEY, 0);
		textDay.text = string.Format("{0}/{1}", day + 1, rewards.Length);
		textRewardCoin.text = string.Format("{0:#,0}", rewards[day]);
		PlaySceneHandler.UpdateCoin(textCoin);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup");
	}

	/// <summary>Pays today's prize, counts the day and keeps its date, and closes.</summary>
	private void OnClickClaim()
	{
		if (isClaimed)
			return;

		isClaimed = true;
		BMSoundHelper.Play("btn_click");
		Wallet.Gain("coin", rewards[day], "daily7reward");
		Wallet.Save();

		PlayerPrefs.SetInt(COUNT_KEY, day + 1);
		PlayerPrefs.SetString(DATE_KEY, DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
		PlayerPrefs.Save();

		PlaySceneHandler.UpdateCoin(textCoin);
		Scene.ClosePopup("Daily7RewardPopup");
	}

	/// <summary>Closes without the prize, which stays for the next visit to the main screen.</summary>
	private void OnClickClose()
	{
		BMSoundHelper.Play("btn_click");
		Scene.ClosePopup("Daily7RewardPopup");
	}

	private void OnEscape()
	{
		Scene.ClosePopup("Daily7RewardPopup");
	}
}
