/*
 * Builds the package list and the level list for pack selection from the game data, using pooled
 * widgets. It reacts to widget clicks through static events that are subscribed on entry and
 * removed on leave. The entry state decides what follows: NONE shows the saved package's levels,
 * LEVELCLEAR also plays a star animation on the level just cleared and offers the next one, and
 * PACKCLEAR plays an unlock animation on the saved package before showing its levels. While either
 * animation coroutine runs, isAnimation makes the guarded click handlers return early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BMCommon;

public class PackageSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
	public enum STATE
    {
		NONE,
		LEVELCLEAR,
		PACKCLEAR,
    }

	#region SerializeFields
	[SerializeField]
	Camera cam;
	[SerializeField]
	GameObject curtain;
	[SerializeField]
	TMPro.TextMeshPro textCoin;
	[SerializeField]
	TMPro.TextMeshPro textTotalStar;
	[SerializeField]
	tk2dUIScrollableArea packageScrollableArea;
	[SerializeField]
	PackageSceneNavigation navigation;
	[SerializeField]
	GameObject questBadge;
	[SerializeField]
	GameObject btnFirstOfferSale;
	[SerializeField]
	GameObject btnWeekendSale;
	[SerializeField]
	tk2dUIScrollableArea levelScrollableArea;
	#endregion

	/// <summary>
	/// Index into packageList of the highlighted package. It starts from the saved record and
	/// changes when a package is clicked.
	/// </summary>
	int selectedPackageIndex;
	/// <summary>
	/// Set while CoUnlockAnimation or CoLevelClearAnimation runs.
	/// </summary>
	bool isAnimation;
	/// <summary>
	/// Entry state given to OnEnterScene. A package click resets it to NONE.
	/// </summary>
	STATE state;
	List<PackageWidget> packageList = new List<PackageWidget>();
	List<LevelWidget> levelList = new List<LevelWidget>();


	#region FixedMethod
	public void DoDataExchange()
    {

    }

	/// <summary>
	/// A null param means NONE. Any other value must be a boxed STATE, or the cast throws.
	/// </summary>
	public void OnEnterScene(object param)
    {
		isAnimation = false;
		if (param != null)
			state = (STATE)param;
		else
			state = STATE.NONE;
		// The widget events are static, so these handlers stay attached until OnLeaveScene removes
		// them. Entering again without leaving would attach them twice.
		PackageWidget.OnClickEvent += OnPackageClickEvent;
		LevelWidget.OnClickEvent += OnLevelClickEvent;
		PlaySceneHandler.UpdateCoin(textCoin);
		textTotalStar.text = string.Format("{0}", Director.totalStarCount);
		// Init runs before CreatePackage so widgets left from an earlier visit go back to the pool
		// rather than being appended to.
		Init();
		// The level area stays hidden until CreateLevel activates it; in PACKCLEAR that waits for
		// the unlock animation.
		levelScrollableArea.gameObject.SetActive(false);
		CreatePackage();
		packageScrollableArea.OnScroll += OnCallbackPackageScrollChange;
		CustomStretcher.Instance.ChangeBG("package");
		UpdateQuestBadge();
		if(FirstOfferPopupHandler.CanShowPopup())
        {
			Scene.QueuePopup("FirstOfferPopup", null, (p) =>
			{
				PlaySceneHandler.UpdateCoin(textCoin);
				btnFirstOfferSale.SetActive(FirstOfferPopupHandler.CanShowFirstOfferButton());
			});
		}
		
		btnFirstOfferSale.SetActive(FirstOfferPopupHandler.CanShowFirstOfferButton());
		btnWeekendSale.SetActive(WeekendSalePopupHandler.CanShowWeekendButton());
	}

	public void OnLeaveScene()
	{
		// Detaching stops clicks on pooled widgets from reaching this scene after it has been
		// left.
		PackageWidget.OnClickEvent -= OnPackageClickEvent;
		LevelWidget.OnClickEvent -= OnLevelClickEvent;
		packageScrollableArea.OnScroll -= OnCallbackPackageScrollChange;
		btnFirstOfferSale.SetActive(false);
		btnWeekendSale.SetActive(false);
	}
	#endregion


	#region ClickEvents
	void OnClickQuest()
    {
		if (isAnimation)
			return;
		BMSoundHelper.Play("btn_click");
		Scene.ShowPopup("QuestPopup", null, (p) =>
		{
			PlaySceneHandler.UpdateCoin(textCoin);
			UpdateQuestBadge();
		});
	}

	void OnEscape()
	{
		if (isAnimation)
			return;
		Scene.ChangeTo("MainScene");
	}

	void OnClickStore()
    {
		if (isAnimation)
			return;
		BMSoundHelper.Play("btn_click");
		Scene.ShowPopup("StorePopup", null, (parms) =>
		{
			PlaySceneHandler.UpdateCoin(textCoin);
			btnFirstOfferSale.SetActive(FirstOfferPopupHandler.CanShowFirstOfferButton());
		});
	}

	void OnClickClose()
    {
		if (isAnimation)
			return;
		BMSoundHelper.Play("btn_click");
		Scene.ChangeTo("MainScene");
	}

	void OnClickSetting()
    {
		if (isAnimation)
			return;
		BMSoundHelper.Play("btn_click");
		Scene.ShowPopup("SettingPopup", SettingPopupHandler.STATE.OTHER);
	}

	void OnClickFirstOfferSale()
	{
		BMSoundHelper.Play("btn_click");
		Scene.ShowPopup("FirstOfferPopup", null, (param) =>
		{
			PlaySceneHandler.UpdateCoin(textCoin);
			btnFirstOfferSale.SetActive(FirstOfferPopupHandler.CanShowFirstOfferButton());
		});
	}

	void OnClickWeekendSale()
	{
		BMSoundHelper.Play("btn_click");
		Scene.ShowPopup("WeekendSalePopup", null, (param) =>
		{
			PlaySceneHandler.UpdateCoin(textCoin);
		});
	}
	#endregion


	void Init()
    {
		for (int i = 0; i < packageList.Count; i++)
		{
			BMPool.Abandon(packageList[i].gameObject);
		}
		packageList.Clear();

		for (int i = 0; i < levelList.Count; i++)
		{
			BMPool.Abandon(levelList[i].gameObject);
		}
		levelList.Clear();
	}

	/// <summary>
	/// Creates one widget per pack plus a trailing coming-soon widget, each 2.4 units below the
	/// last, then sets the content length at 2.5 units per widget.
	/// </summary>
	void CreatePackage()
    {
		PackageWidget widget = null;

		selectedPackageIndex = DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex;
		for (int i = 0; i < DataContainer<Data.Root>.Data.packs.Length; i++)
		{
			widget = BMPool.GetItem<PackageWidget>("PackageWidget", packageScrollableArea.contentContainer.transform);
			widget.transform.localPosition = new Vector3(0, i * (-2.4f), -0.5f);
			widget.transform.localScale = Vector3.one;
			widget.transform.localEulerAngles = Vector3.zero;
			widget.SetInfo(i, DataContainer<Data.Root>.Data.packs[i]);
			// In PACKCLEAR no package starts selected; CoUnlockAnimation selects the saved one
			// after its animation.
			if(state == STATE.NONE || state == STATE.LEVELCLEAR)
				widget.SetSelect(i == selectedPackageIndex);
			else if (state == STATE.PACKCLEAR)
				widget.SetSelect(false);
			else
				widget.SetSelect(i == selectedPackageIndex);

			packageList.Add(widget);
		}

		//comingsoon
		widget = BMPool.GetItem<PackageWidget>("PackageWidget", packageScrollableArea.contentContainer.transform);
		widget.transform.localPosition = new Vector3(0, packageList.Count * (-2.4f), -0.5f);
		widget.transform.localScale = Vector3.one;
		widget.transform.localEulerAngles = Vector3.zero;
		widget.SetComingsoon();
		widget.SetSelect(false);
		packageList.Add(widget);

		packageScrollableArea.ContentLength = packageList.Count * (2.5f);

		// Scrolls the selected package to about three rows from the top. With 10 packs there are
		// 11 widgets and ContentLength is 27.5, so selecting index 5 gives (5 - 3) * 2.4 = 4.8
		// divided by 27.5 minus the visible length. Indices below 3 give a negative value.
		float per = (selectedPackageIndex - 3) * 2.4f / (packageScrollableArea.ContentLength - packageScrollableArea.VisibleAreaLength);
		packageScrollableArea.SetScrollPercentWithoutEvent(per);

		navigation.SetInfo(selectedPackageIndex);

		// NONE and LEVELCLEAR build the level list now; PACKCLEAR leaves it to CoUnlockAnimation.
		if (state == STATE.NONE || state == STATE.LEVELCLEAR)
		{
			CreateLevel(selectedPackageIndex);
		}
		else if (state == STATE.PACKCLEAR)
        {
			StartCoroutine(CoUnlockAnimation());
		}
		else
        {
			CreateLevel(selectedPackageIndex);
		}
	}

	/// <summary>
	/// Rebuilds the level list for one pack in place, with each row 2.7 units below the previous
	/// one. Widgets beyond the pack's level count go back to the pool from the end, existing
	/// widgets are repositioned and refilled, and missing ones are taken from the pool.
	/// </summary>
	void CreateLevel(int _packIndex)
    {
		levelScrollableArea.gameObject.SetActive(true);
		LevelWidget widget = null;
		if (levelList.Count > DataContainer<Data.Root>.Data.packs[_packIndex].levels.Length)
        {
			// With 8 widgets and a 5-level pack, indices 7, 6 and 5 are released, leaving 5.
			for (int i = levelList.Count - 1; i > DataContainer<Data.Root>.Data.packs[_packIndex].levels.Length - 1; i--)
            {
				BMPool.Abandon(levelList[i].gameObject);
				levelList.RemoveAt(i);
            }
        }
		for (int i = 0; i < DataContainer<Data.Root>.Data.packs[_packIndex].levels.Length; i++)
		{
			if(levelList.Count > i)
            {
				levelList[i].transform.localPosition = new Vector3(0, i * (-2.7f), -0.5f);
				levelList[i].transform.localScale = Vector3.one;
				levelList[i].transform.localEulerAngles = Vector3.zero;
				// In LEVELCLEAR the row for the level just cleared (currentLevelIndex - 1) is not
				// refilled here; CoLevelClearAnimation runs StarAnimation on that same widget.
				if (state == STATE.LEVELCLEAR )
				{
					if(i != DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 1)
						levelList[i].SetInfo(i, DataContainer<Data.Root>.Data.packs[_packIndex].levels[i]);
				}
				else
					levelList[i].SetInfo(i, DataContainer<Data.Root>.Data.packs[_packIndex].levels[i]);
			}
            else
            {
				widget = BMPool.GetItem<LevelWidget>("LevelWidget", levelScrollableArea.contentContainer.transform);
				widget.transform.localPosition = new Vector3(0, i * (-2.7f), -0.5f);
				widget.transform.localScale = Vector3.one;
				widget.transform.localEulerAngles = Vector3.zero;
				if (state == STATE.LEVELCLEAR)
				{
					if (i != DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 1)
						widget.SetInfo(i, DataContainer<Data.Root>.Data.packs[_packIndex].levels[i]);
				}
				else
					widget.SetInfo(i, DataContainer<Data.Root>.Data.packs[_packIndex].levels[i]);
				levelList.Add(widget);
			}
		}

		levelScrollableArea.ContentLength = levelList.Count * (2.9f);

		if (state == STATE.LEVELCLEAR)
        {
			// Aims to show the current level about two rows from the top. With currentLevelIndex
			// 6, (6 - 2) * 2.7 = 10.8 is divided by the scrollable length. Any pack other than the
			// saved one starts at the top.
			float per = (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 2) * 2.7f / (levelScrollableArea.ContentLength - levelScrollableArea.VisibleAreaLength);
			if (_packIndex != DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex)
				per = 0;
			levelScrollableArea.SetScrollPercentWithoutEvent(per);
			StartCoroutine(CoLevelClearAnimation());
		}
        else
        {
			float per = (DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 2) * 2.7f / (levelScrollableArea.ContentLength - levelScrollableArea.VisibleAreaLength);
			if (_packIndex != DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex)
				per = 0;
			levelScrollableArea.SetScrollPercentWithoutEvent(per);
		}
	}

	/// <summary>
	/// Moves the highlight to the clicked pack and resets state to NONE, so CreateLevel refills
	/// every row without level-clear handling. It then rescrolls the package list with the same
	/// formula as CreatePackage.
	/// </summary>
	void OnPackageClickEvent(int _index)
    {
		if (isAnimation)
			return;
		BMSoundHelper.Play("btn_click");
		packageList[selectedPackageIndex].SetSelect(false);
		selectedPackageIndex = _index;
		packageList[selectedPackageIndex].SetSelect(true);
		navigation.SetInfo(selectedPackageIndex);
		state = STATE.NONE;
		CreateLevel(selectedPackageIndex);
		float per = (selectedPackageIndex - 3) * 2.4f / (packageScrollableArea.ContentLength - packageScrollableArea.VisibleAreaLength);
		packageScrollableArea.SetScrollPercentWithoutEvent(per);
	}

	void OnLevelClickEvent(int _index)
    {
		if (isAnimation)
			return;
		BMSoundHelper.Play("btn_click");
		// A non-null popup result is cast to the item array and passed with the level to
		// PlayScene. The coin label is refreshed either way.
		Scene.QueuePopup("ReadyPopup", DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels[_index], (parms) =>
		{
			PlaySceneHandler.UpdateCoin(textCoin);
			if (parms != null)
			{
				Scene.ChangeTo("PlayScene", new object[] { DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels[_index], (PlaySceneHandler.ITEM[])parms });
			}
		});
	}

	void OnCallbackPackageScrollChange(tk2dUIScrollableArea scrollarea)
    {
		// Runs on every package scroll and sets the navigation mask from the selected widget's
		// world y: above 6.24 gives TOP, below -6.46 gives BOTTOM, and anything else gives NONE.
		if (packageList[selectedPackageIndex].transform.position.y > 6.24f)
			navigation.SetMask(PackageSceneNavigation.STATE.TOP);
		else if(packageList[selectedPackageIndex].transform.position.y < -6.46f)
			navigation.SetMask(PackageSceneNavigation.STATE.BOTTOM);
		else
			navigation.SetMask(PackageSceneNavigation.STATE.NONE);
	}

	/// <summary>
	/// For PACKCLEAR: waits for the widget's unlock animation, resets its scale, places a pooled
	/// "PackageUnlockPang" object on it, then selects it and builds its levels. After one second it
	/// queues the ads-free popup when allowed, and a ready popup for the pack's first level. The
	/// effect object goes back to the pool at the end.
	/// </summary>
	IEnumerator CoUnlockAnimation()
    {
		isAnimation = true;
		BMSoundHelper.Play("btn_open");
		yield return StartCoroutine(packageList[selectedPackageIndex].UnlockAnimation().WaitForCompletion());
		packageList[selectedPackageIndex].myTransform.localScale = Vector3.one;
		var go = BMPool.GetItem("PackageUnlockPang");
		go.transform.position = packageList[selectedPackageIndex].transform.position;
		go.transform.localScale = Vector3.one;
		go.transform.localEulerAngles = Vector3.zero;
		packageList[selectedPackageIndex].SetSelect(true);
		CreateLevel(selectedPackageIndex);
		yield return new WaitForSeconds(1);
		if (AdsFreePopupHandler.CanShowAdsFreePopup())
		{
			Scene.QueuePopup("AdsFreePopup");
		}
		Scene.QueuePopup("ReadyPopup", DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels[0], (parms) =>
		{
			PlaySceneHandler.UpdateCoin(textCoin);
			if (parms != null)
			{
				Scene.ChangeTo("PlayScene", new object[] { DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels[0], (PlaySceneHandler.ITEM[])parms });
			}
		});
		isAnimation = false;
		BMPool.Abandon(go);
    }

	IEnumerator CoLevelClearAnimation()
    {
		isAnimation = true;
		// currentLevelIndex is already past the cleared level, so the cleared row is one below it.
		// With currentLevelIndex 4, the star animation plays on row 3 and the ready popup offers
		// level 4. An out-of-range row skips the animation and calls Scene.Unlock instead.
		int levelIndex = DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex - 1;

		if(levelIndex >= 0  && levelIndex < DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels.Length)
		{
			yield return StartCoroutine(levelList[levelIndex].StarAnimation(levelIndex, DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels[levelIndex]).WaitForCompletion());
			yield return new WaitForSeconds(0.5f);
			if (AdsFreePopupHandler.CanShowAdsFreePopup())
			{
				Scene.QueuePopup("AdsFreePopup");
			}
			Scene.QueuePopup("ReadyPopup", DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels[levelIndex + 1], (parms) =>
			{
				PlaySceneHandler.UpdateCoin(textCoin);
				if (parms != null)
				{
					Scene.ChangeTo("PlayScene", new object[] { DataContainer<Data.Root>.Data.packs[selectedPackageIndex].levels[levelIndex + 1], (PlaySceneHandler.ITEM[])parms });
				}
			});
		}
        else
        {
			isAnimation = false;
			Scene.Unlock();
		}
		
		isAnimation = false;
	}

	void UpdateQuestBadge()
	{
		if (Singleton<SPT.QuestManager>.Instance.CanGetQuestCount > 0)
			questBadge.SetActive(true);
		else
			questBadge.SetActive(false);
	}

	private void OnGUI()
    {
    }
}
