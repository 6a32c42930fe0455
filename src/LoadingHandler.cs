using UnityEngine;
using Data;

/// <summary>
/// The "Loading" scene that EmptyScene hands off to: brings up the game data, the wallet, the
/// texts and the platform times, sets the star and clear totals from the saved records, counts the
/// day for the visit-day quests, and goes to the main screen.
/// </summary>
public class LoadingHandler : MonoBehaviour
{
	private void Start()
	{
		Root root = DataContainer<Root>.Data;
		PriveLio.Wallet.GetItemCount("coin");
		Singleton<LocalizationManager>.Instance.GetString("package_1_b");
		System.DateTime lastPlayed = PriveLio.Context.BMPlatform.lastPlayed;

		Director.totalStarCount = 0;
		Director.levelClearCount = 0;
		foreach (Pack pack in root.packs)
		{
			foreach (Level level in pack.levels)
			{
				Director.totalStarCount += level.record.starCount;
				if (level.record.isClear)
					Director.levelClearCount++;
			}
		}

		SPT.QuestManager.Instance.UpdateVisitDayQuest();
		GooglePlayPopupHandler.ReportVisitQuest();

		Scene.ChangeTo("MainScene", null);
	}
}
