/*
 * Drives the main menu scene. On entry it resets the play button visuals, fills the coin, star and
 * current-level labels from the saved record, queues the entry popups, and sets which reward and
 * sale buttons are visible. Button handlers either open popups or change scene; each popup's close
 * callback refreshes the coin label and the matching button. Play resolves the current level from
 * the saved package and level indices, and once the ready popup returns a result it moves to
 * PlayScene with that level and the chosen items.
 */
using UnityEngine;
using BMCommon;

public class MainSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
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
    TMPro.TextMeshPro textLevelInfo;
    [SerializeField]
    GameObject btnPlayImg;
    [SerializeField]
    GameObject btnPlayText;
    [SerializeField]
    GameObject particle;
    [SerializeField]
    GameObject btnDailyReward;
    [SerializeField]
    GameObject questBadge;
    [SerializeField]
    GameObject btnFirstOfferSale;
    [SerializeField]
    GameObject btnWeekendSale;
    #endregion


    #region FixedMethod
    public void DoDataExchange()
    {
    }

    /// <summary>
    /// Runs on every entry. AnimationInit comes first so the play button starts faded out and the
    /// particle hidden.
    /// </summary>
    public void OnEnterScene(object param)
    {
        AnimationInit();

        PlaySceneHandler.UpdateCoin(textCoin);
        textTotalStar.text = string.Format("{0}", Director.totalStarCount);

        // Builds a localization key from the 1-based package number. With currentPackageIndex 0
        // and currentLevelIndex 2 the key is "package_1_b" and the label reads "<that string> -
        // 3".
        string packageStr = Singleton<LocalizationManager>.Instance.GetString("package_" + string.Format("{0}_b", DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex + 1));
        textLevelInfo.text = string.Format("{0} - {1}", packageStr, DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex + 1);

        CustomStretcher.Instance.ChangeBG("main");

        ShowPopups();

        UpdateQuestBadge();

        // Visibility is recomputed on every entry, because OnLeaveScene hides the two sale
        // buttons.
        btnDailyReward.SetActive(DailyRewardPopupHandler.IsPossibleDailyReward());
        btnFirstOfferSale.SetActive(FirstOfferPopupHandler.CanShowFirstOfferButton());
        btnWeekendSale.SetActive(WeekendSalePopupHandler.CanShowWeekendButton());
    }

    public void OnLeaveScene()
    {
        btnFirstOfferSale.SetActive(false);
        btnWeekendSale.SetActive(false);
    }
    #endregion


    #region ClickEvents
    void OnClickQuest()
    {
        BMSoundHelper.Play("btn_click");
        // The close callback refreshes both the coin label and the badge, so they match the quest
        // state after the popup closes.
        Scene.ShowPopup("QuestPopup", null, (p) =>
        {
            PlaySceneHandler.UpdateCoin(textCoin);
            UpdateQuestBadge();
        });
    }

    void OnEscape()
    {
        //게임종료 팝업
        Scene.ShowPopup("QuitPopup");
    }

    void OnClickStore()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("StorePopup", null, (parms) =>
        {
            PlaySceneHandler.UpdateCoin(textCoin);
            btnFirstOfferSale.SetActive(FirstOfferPopupHandler.CanShowFirstOfferButton());
        });
    }

    void OnClickSetting()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("SettingPopup", SettingPopupHandler.STATE.OTHER);
    }

    void OnClickPlay()
    {
        BMSoundHelper.Play("btn_click");
        // Reads the level from the saved package and level indices, so Play always starts the
        // record's current level.
        Data.Level curLevel = DataContainer<Data.Root>.Data.packs[DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex].levels[DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex];
        Scene.ShowPopup("ReadyPopup", curLevel, (parms) =>
        {
            // A null result keeps the player on this scene. Otherwise the result is cast to an
            // item array and passed with the level to PlayScene.
            if (parms != null)
            {
                PlaySceneHandler.UpdateCoin(textCoin);
                Scene.ChangeTo("PlayScene", new object[] { curLevel, (PlaySceneHandler.ITEM[])parms });
            }
        });
    }

    void OnClickPackage()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ChangeTo("PackageScene", PackageSceneHandler.STATE.NONE);
    }

    void OnClickDailyReward()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("DailyRewardPopup", null, (param) =>
        {
            PlaySceneHandler.UpdateCoin(textCoin);
            btnDailyReward.SetActive(DailyRewardPopupHandler.IsPossibleDailyReward());
        });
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


    #region Animation
    /// <summary>
    /// Sets the play button image and text to zero with FadeOut(0) and deactivates the particle
    /// object.
    /// </summary>
    void AnimationInit()
    {
        btnPlayImg.gameObject.FadeOut(0);
        btnPlayText.gameObject.FadeOut(0);
        particle.SetActive(false);
    }
    void Animation()
    {
        btnPlayImg.gameObject.FadeIn(0.6f, 1f);
        btnPlayText.gameObject.FadeIn(0.6f, 1f);
    }
    void AnimationParticle()
    {
        particle.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Queues popups in a fixed order: update, welcome back, one daily reward, first offer, then
    /// weekend sale. Each callback refreshes the coin label when its popup closes.
    /// </summary>
    void ShowPopups()
    {
        //팝업시나리오
        //업데이트 체크

        if(UpdatePopupHandler.IsShowUpdatePopup())
        {
            Scene.QueuePopup("UpdatePopup", null, (p) =>
            {
                PlaySceneHandler.UpdateCoin(textCoin);
            });
        }

        //웰컴백팝업
        if (WelcomebackPopupHandler.IsPossibleWelcomeGift())
        {
            Scene.QueuePopup("WelcomebackPopup", null, (p) =>
            {
                PlaySceneHandler.UpdateCoin(textCoin);
            });
        }

        //데일리보상 팝업
        if (Daily7RewardPopupHandler.IsPossibleDailyReward())
        {
            Scene.QueuePopup("Daily7RewardPopup", null, (p) => 
            {
                PlaySceneHandler.UpdateCoin(textCoin);
                btnDailyReward.SetActive(false);
            });
        }
        else if (DailyRewardPopupHandler.IsPossibleDailyReward())
        {
            Scene.QueuePopup("DailyRewardPopup", null, (p) =>
            {
                PlaySceneHandler.UpdateCoin(textCoin);
                btnDailyReward.SetActive(DailyRewardPopupHandler.IsPossibleDailyReward());
            });
        }

        //첫 결제 할인 팝업
        if (FirstOfferPopupHandler.CanShowPopup())
        {
            Scene.QueuePopup("FirstOfferPopup", null, (p) => 
            {
                PlaySceneHandler.UpdateCoin(textCoin);
                btnFirstOfferSale.SetActive(FirstOfferPopupHandler.CanShowFirstOfferButton());
            });
        }
        //주말 특별 할인 팝업
        if (WeekendSalePopupHandler.CanShowWeekendPopup())
        {
            Scene.QueuePopup("WeekendSalePopup", null, (p) =>
            {
                PlaySceneHandler.UpdateCoin(textCoin);
            });
        }
    }

    void UpdateQuestBadge()
    {
        // The badge is shown only while CanGetQuestCount is above zero.
        if(Singleton<SPT.QuestManager>.Instance.CanGetQuestCount > 0)
            questBadge.SetActive(true);
        else
            questBadge.SetActive(false);
    }
}
