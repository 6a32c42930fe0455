/*
 * Shows the pre-level screen with the level's cost, title, earned stars, two booster toggles and
 * an optional ad-funded start button. Play spends the level's coin cost and closes the popup with
 * a two-slot item array. Video play shows a rewarded ad and closes the popup the same way without
 * charging coins. The ad is limited to three times per calendar day through PlayerPrefs. On two
 * fixed levels, a tutorial pre-selects a booster, locks the toggles, and grants that booster when
 * the level is started.
 */
using TMPro;
using UnityEngine;

using PriveLio;
using SeltaVex;
using SPT.Game;
using System;

using PriveLio.Context;

using Facebook.MiniJSON;

public class ReadyPopupHandler : MonoBehaviour, IPopupWnd
{
    #region Variables
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private TextMeshPro textCoin;
    [SerializeField]
    private TextMeshPro costCoin;
    [SerializeField]
    private TextMeshPro title;
    [SerializeField]
    private ReadyPopupItem hightlightItem;
    [SerializeField]
    private ReadyPopupItem bombItem;
    [SerializeField]
    private GameObject[] stars;
    [SerializeField]
    private GameObject btnVideoPlay;
    [SerializeField]
    private PuddingAnimation btnVideoPuddingAnimation;
    [SerializeField]
    private GameObject tutorial;
    
    /// <summary>
    /// Comes from the OnEnterPopup parameter through an `as` cast, so any value that is not a Level
    /// becomes null.
    /// </summary>
    private Data.Level levelData = null;
    /// <summary>
    /// Blocks repeated taps while a play or item action or its follow-up popup is pending. Each
    /// path that finishes clears it again.
    /// </summary>
    private bool isClick = false;

    /// <summary>
    /// When set, OnClickItem ignores taps, and starting the level calls GetTutorialItem.
    /// </summary>
    private bool isTutorial = false;
    #endregion
    
    #region Methods
    /// <summary>
    /// The video button appears only when an ad can be shown and fewer than three have been watched
    /// today. Calling IsPossibleVideoPlay here may also reset the daily counter.
    /// </summary>
    private void Init()
    {
        isClick = false;

        hightlightItem.SetItem(PlaySceneHandler.ITEM.HIGHLIGHT);
        bombItem.SetItem(PlaySceneHandler.ITEM.BOMB);

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

        if (AdManager.IsPossibleToShowVideo() && IsPossibleVideoPlay())
        {
            btnVideoPlay.SetActive(true);
        }
        else
        {
            btnVideoPlay.SetActive(false);
        }
    }

    /// <summary>
    /// Indices are zero-based, so pack 0 level 4 is titled "-5". The tutorial appears only if
    /// neither its own flag nor the item's used flag is stored.
    /// </summary>
    private void SetTutorial()
    {
        if (levelData.packIndex == 0 && levelData.levelIndex == 4)
        {
            if (!PlayerPrefs.HasKey("readypopup_highlight_tutorial") && !PlayerPrefs.HasKey("used_highlight_item"))
            {
                tutorial.SetActive(true);
                isTutorial = true;

                hightlightItem.Use(true);
            }
            else
            {
                tutorial.SetActive(false);
                isTutorial = false;
            }
        }
        else if (levelData.packIndex == 1 && levelData.levelIndex == 14)
        {
            if (!PlayerPrefs.HasKey("readypopup_bomb_tutorial") && !PlayerPrefs.HasKey("used_bomb_item"))
            {
                tutorial.SetActive(true);
                isTutorial = true;

                bombItem.Use(true);
            }
            else
            {
                tutorial.SetActive(false);
                isTutorial = false;
            }
        }
        else
        {
            tutorial.SetActive(false);
            isTutorial = false;
        }
    }
    
    /// <summary>
    /// Repeats the checks from SetTutorial. It grants 3 highlights or 2 bombs and stores the
    /// tutorial flag, so the tutorial does not show again.
    /// </summary>
    private void GetTutorialItem()
    {
        if (levelData.packIndex == 0 && levelData.levelIndex == 4)
        {
            if (!PlayerPrefs.HasKey("readypopup_highlight_tutorial") && !PlayerPrefs.HasKey("used_highlight_item"))
            {
                Wallet.Gain("highlight", 3, "tutorial");
                Wallet.Save();

                PlayerPrefs.SetInt("readypopup_highlight_tutorial", 1);
                PlayerPrefs.Save();
            }
        }
        else if (levelData.packIndex == 1 && levelData.levelIndex == 14)
        {
            if (!PlayerPrefs.HasKey("readypopup_bomb_tutorial") && !PlayerPrefs.HasKey("used_bomb_item"))
            {
                Wallet.Gain("bomb", 2, "tutorial");
                Wallet.Save();

                PlayerPrefs.SetInt("readypopup_bomb_tutorial", 1);
                PlayerPrefs.Save();
            }
        }
    }
    #endregion

    #region Callbacks
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup");

        this.levelData = param as Data.Level;
        
        // The video button's pudding animation runs only when coins fall short of the level cost.
        if(levelData.levelCost > Wallet.GetItemCount("coin"))
        {
            btnVideoPuddingAnimation.enabled = true;
        }
        else
        {
            btnVideoPuddingAnimation.enabled = false;
        }

        if (this.levelData != null)
        {
            this.costCoin.text = string.Format(Singleton<LocalizationManager>.Instance.GetString("ready_cost_c"), this.levelData.levelCost);

            string package = Singleton<LocalizationManager>.Instance.GetString(string.Format("package_{0}_b", this.levelData.packIndex + 1));
            // Packs and levels are numbered from one in the title. packIndex 0 and levelIndex 4
            // read the "package_1_b" string, followed by "-5".
            this.title.text = string.Format("{0}-{1}", package, this.levelData.levelIndex + 1);
        }

        Init();
        
        PlaySceneHandler.UpdateCoin(this.textCoin);

        if (this.levelData.record.isClear)
        {
            // Lights the first starCount stars, so starCount must not exceed the stars array
            // length.
            for(int i = 0; i < levelData.record.starCount; i++)
            {
                stars[i].SetActive(true);
            }
        }

        // Runs after Init so the tutorial's item selection comes after the items are bound.
        SetTutorial();
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }

    /// <summary>
    /// The stored date is always today's midnight as a string. On first use, or once a whole day
    /// has passed, the counter resets to 0 and the result is true. On the same day, a count of 3 or
    /// more gives false. A negative difference counts as the same day.
    /// </summary>
    private bool IsPossibleVideoPlay()
    {
        bool result = true;

        string strCount = "VIDEOPLAY_REWARD_COUNT";
        string strDate = "VIDEOPLAY_REWARD_DATE";

        string videoPlayRewardDate = PlayerPrefs.GetString(strDate, string.Empty);

        if (string.IsNullOrEmpty(videoPlayRewardDate))
        {
            PlayerPrefs.SetInt(strCount, 0);
            PlayerPrefs.SetString(strDate, DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
            PlayerPrefs.Save();
        }
        else
        {
            TimeSpan t = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 00:00:00")) - DateTime.Parse(videoPlayRewardDate);

            if (t.Days > 0)
            {
                PlayerPrefs.SetInt(strCount, 0);
                PlayerPrefs.SetString(strDate, DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
                PlayerPrefs.Save();
            }
            else if (t.Days <= 0)
            {
                int count = PlayerPrefs.GetInt(strCount, 0);

                if (count >= 3)
                {
                    result = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Called only after an ad reports success, adding one to today's count.
    /// </summary>
    private void IncreaseVideoShowCount()
    {
        string strCount = "VIDEOPLAY_REWARD_COUNT";
        
        int count = PlayerPrefs.GetInt(strCount, 0);
        count++;

        PlayerPrefs.SetInt(strCount, count);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 게임 시작.
    /// </summary>
    void OnClickPlay()
    {
        // A second tap while isClick is still set is ignored, as in OnClickItem.
        if(isClick)
        {
            return;
        }

        isClick = true;

        BMSoundHelper.Play("btn_click");

        // When coins are short, the store opens with "nocoin" and this popup stays open. The
        // store's callback clears isClick and refreshes the coin text.
        if (levelData.levelCost > Wallet.GetItemCount("coin"))
        {
            Scene.ShowPopup(WindowType.StorePopup.ToString(), "nocoin", (object parms) =>
            {
                isClick = false;
                PlaySceneHandler.UpdateCoin(this.textCoin);
            });
        }
        else
        {
            // The array is fixed: slot 0 holds highlight and slot 1 holds bomb. An unselected slot
            // keeps the enum's zero value.
            PlaySceneHandler.ITEM[] items = new PlaySceneHandler.ITEM[2];
            if (hightlightItem.IsUse)
            {
                items[0] = PlaySceneHandler.ITEM.HIGHLIGHT;
            }
            if (bombItem.IsUse)
            {
                items[1] = PlaySceneHandler.ITEM.BOMB;
            }

            // Coins are spent and saved before the tutorial grant and the close.
            Wallet.Use("coin", levelData.levelCost, "levelcost");
            Wallet.Save();

            if (isTutorial)
            {
                GetTutorialItem();
            }

            Scene.ClosePopup(WindowType.ReadyPopup.ToString(), items);
        }
    }
    
    /// <summary>
    /// 광고 보고 게임 시작.
    /// </summary>
    void OnClickVideoPlay()
    {
        BMSoundHelper.Play("btn_click");
        
        // The scene stays locked until the ad callback runs. It is unlocked on both success and
        // failure.
        Scene.Lock();
        
        AdManager.ShowVideo("rewardad", (bool result) =>
        {
            if (result)
            {
                PlaySceneHandler.ITEM[] items = new PlaySceneHandler.ITEM[2];
                if (hightlightItem.IsUse)
                {
                    items[0] = PlaySceneHandler.ITEM.HIGHLIGHT;
                }
                if (bombItem.IsUse)
                {
                    items[1] = PlaySceneHandler.ITEM.BOMB;
                }

                IncreaseVideoShowCount();

                if (isTutorial)
                {
                    GetTutorialItem();
                }

                Scene.ClosePopup(WindowType.ReadyPopup.ToString(), items);
            }
            else
            {
                // A failed ad shows the network error popup and leaves this popup open.
                Scene.ShowPopup(WindowType.NetworkErrorPopup.ToString());
            }

            Scene.Unlock();
        }, 0);
    }

    /// <summary>
    /// 배경 누를경우 불림.
    /// </summary>
    void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");

        // Passes null in place of the item array.
        Scene.ClosePopup(WindowType.ReadyPopup.ToString(), null);
    }
    
    /// <summary>
    /// 안드로이드 전용.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup(WindowType.ReadyPopup.ToString(), null);
    }

    /// <summary>
    /// 힌트 / 폭탄 선택.
    /// </summary>
    void OnClickItem(tk2dUIItem _item)
    {
        if (isTutorial == true)
            return;

        if (isClick)
            return;

        isClick = true;

        BMSoundHelper.Play("btn_click");

        // The booster is chosen by the tapped object's name, "highlight" or "bomb".
        string type = _item.name;

        ReadyPopupItem selectItem = null;

        if(type.Equals("highlight"))
        {
            selectItem = this.hightlightItem;
        }
        else if(type.Equals("bomb"))
        {
            selectItem = this.bombItem;
        }
        
        // A selected booster is deselected, and an owned one is selected. With none owned, the
        // booster popup opens and isClick stays set until it returns.
        if(selectItem.IsUse)
        {
            selectItem.Use(false);
            isClick = false;
        }
        else if(selectItem.ItemCount() > 0)
        {
            selectItem.Use(true);
            isClick = false;
        }
        else
        {
            Scene.ShowPopup(WindowType.BoosterPopup.ToString(), selectItem.ItemKind, (object parms) =>
            {
                if (parms != null)
                {
                    // Selects the booster only when the popup returns true.
                    if((bool)parms)
                    {
                        selectItem.Use(true);
                    }
                }

                // Refreshes the video button and coin text, since the booster popup may have
                // changed them.
                if (AdManager.IsPossibleToShowVideo() && IsPossibleVideoPlay())
                {
                    btnVideoPlay.SetActive(true);
                }
                else
                {
                    btnVideoPlay.SetActive(false);
                }

                PlaySceneHandler.UpdateCoin(this.textCoin);

                isClick = false;
            });
        }
    }

    void OnClickSetting()
    {
        BMSoundHelper.Play("btn_click");

        Scene.ShowPopup(WindowType.SettingPopup.ToString(), SettingPopupHandler.STATE.OTHER);
    }
    
    void OnClickStore()
    {
        BMSoundHelper.Play("btn_click");
        
        Scene.ShowPopup(WindowType.StorePopup.ToString(), null, (object parms) =>
        {
            // Refreshes the shown coins after the store closes, since a purchase may have changed
            // them.
            PlaySceneHandler.UpdateCoin(this.textCoin);
        });
    }
    #endregion
}
