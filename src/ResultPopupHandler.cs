/*
 * Shows the end-of-level popup and, on a clear, records the result before the player picks where
 * to go next. OnEnterPopup unpacks the level, clear flag, star count and reward coins, and fills
 * the texts. On a clear it also updates the level record, the star total, quests, leaderboards and
 * the saved furthest-reached level, then starts the star coroutine. While that coroutine runs,
 * isAnimation makes the next, replay, close, escape and settings handlers ignore input. Each exit
 * closes the popup with a result string for the caller, and the video button grants
 * clearRewardCoin coins through AnimateCoin's flying coin.
 */
using System.Collections;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;
using Data;
using Holoville.HOTween;
using TMPro;
using UnityEngine;

public class ResultPopupHandler : MonoBehaviour, IPopupWnd
{
#pragma warning disable 0649

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private TextMeshPro title;
    [SerializeField]
    private TextMeshPro text;
    [SerializeField]
    private TextMeshPro textCoin;
    [SerializeField]
    private Transform coinStart;
    [SerializeField]
    private Transform coinEnd;
    [SerializeField]
    private GameObject[] stars;
    [SerializeField]
    private GameObject[] clearObjs;
    [SerializeField]
    private GameObject[] failObjs;
    [SerializeField]
    private TextMeshPro fishClearText;
    [SerializeField]
    private TextMeshPro fishFailText;
    [SerializeField]
    private GameObject[] particles;

    [SerializeField]
    private GameObject btnVideo;
    [SerializeField]
    private Transform rewardCoinTrans;

#pragma warning restore 0649

    /// <summary>
    /// Set by OnEnterPopup and read by the close and escape handlers to pick the result string; a
    /// local of the same name in OnEnterPopup shadows it there.
    /// </summary>
    private bool isClear;
    /// <summary>
    /// Raised only by CoAnimationClear, which starts only on a clear, and lowered when its last
    /// wait ends.
    /// </summary>
    private bool isAnimation;
    /// <summary>
    /// True when this clear finishes a pack whose clear animation has not been recorded yet; it
    /// turns the next and close results into packageclear. Init resets it on each opening.
    /// </summary>
    private bool isPackageClear;
    private Level currentLevelData;
    private int clearRewardCoin;

    /// <summary>
    /// Hides every star, particle, clear and fail object so each opening starts blank before
    /// OnEnterPopup turns on the matching set.
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].SetActive(false);
        }

        for (int i = 0; i < clearObjs.Length; i++)
        {
            clearObjs[i].SetActive(false);
        }

        for (int i = 0; i < failObjs.Length; i++)
        {
            failObjs[i].SetActive(false);
        }

        isPackageClear = false;
    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup");

        Init();

        PlaySceneHandler.UpdateCoin(textCoin);

        // param must be an object array holding a Level, a bool clear flag, an int star count and
        // an int reward coin amount, in that order; the casts throw if it is shaped otherwise.
        object[] arr = param as object[];
        currentLevelData = (Level)arr[0];

        // Pack and level indices are zero-based, so pack index 2 with level index 4 shows the
        // package_3_b name with level 5.
        string packageName = Singleton<LocalizationManager>.Instance.GetString(string.Format("package_{0}_b", currentLevelData.packIndex + 1));
        title.text = string.Format("{0} - {1}", packageName, currentLevelData.levelIndex + 1);

        bool isClear = (bool)arr[1];
        int star = (int)arr[2];
        clearRewardCoin = (int)arr[3];
        text.text = string.Format("{0:#,0}", clearRewardCoin);

        if (isClear)
        {
            // 보상영상 가능 할때
            if (PriveLio.Context.AdManager.IsPossibleToShowVideo())
            {
                // Shifts the coin amount left to leave room for the video button; the other branch
                // and the fail path recentre it.
                rewardCoinTrans.localPosition = new Vector3(-3.93f, 0, 0);
                btnVideo.SetActive(true);
            }
            else
            {
                rewardCoinTrans.localPosition = Vector3.zero;
                btnVideo.SetActive(false);
            }

            // 44렙 클리어
            if (currentLevelData.packIndex == 3 && currentLevelData.levelIndex == 13)
            {
                // Checked before record.isClear is set below, so the event fires only the first
                // time pack index 3, level index 13 is cleared.
                if (currentLevelData.record.isClear == false)
                {
                    string eventName = "af_level44_clear";
                    System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
                    data.Add("af_level44_clear", "1");
                    AppsFlyer.trackRichEvent(eventName, data);
                }
            }

            string[] fanta_clear = new string[] { "result_fanta_clear1", "result_fanta_clear2", "result_fanta_clear3" };
            fishClearText.text = Singleton<LocalizationManager>.Instance.GetString(fanta_clear[Random.Range(0, fanta_clear.Length)]);

            this.isClear = true;
            for (int i = 0; i < clearObjs.Length; i++)
            {
                clearObjs[i].SetActive(true);
            }

            StartCoroutine(CoAnimationClear(star));
            // Also read before the record is marked, so the clear count and its quest and
            // leaderboard reports advance once per level and not on replays.
            if (currentLevelData.record.isClear == false)
            {
                Director.levelClearCount += 1;
                SPT.QuestManager.Instance.UpdateClearLevelQuest(Director.levelClearCount);
                GooglePlayPopupHandler.ReportClearLevelQuest();
                GooglePlayPopupHandler.ReportLeaderboard();
            }
            currentLevelData.record.isClear = true;

            // Replaces the stored stars only when the new count is at least as high: with old 2
            // and new 3 the total loses 2 and gains 3, a net of +1; with new 1 the record and
            // total stay as they are.
            if (currentLevelData.record.starCount <= star)
            {
                //	마이너스가 되면 될때로 냅둔다
                Director.totalStarCount = Director.totalStarCount - currentLevelData.record.starCount;
                currentLevelData.record.starCount = star;
                Director.totalStarCount = Director.totalStarCount + star;
            }

            SPT.QuestManager.Instance.UpdateGainStarQuest(Director.totalStarCount);
            GooglePlayPopupHandler.ReportGainStarQuest();

            // Works out the level after this one: past a pack's last level it moves to level 0 of
            // the next pack, and past the last pack it falls back to the current level, so both
            // indices stay in range.
            int nextPackIndex = currentLevelData.packIndex;
            int nextLevelIndex = currentLevelData.levelIndex + 1;
            if (nextLevelIndex >= DataContainer<Root>.Data.packs[nextPackIndex].levels.Length)
            {
                nextPackIndex = nextPackIndex + 1;
                if (nextPackIndex >= DataContainer<Root>.Data.packs.Length)
                {
                    nextPackIndex = nextPackIndex - 1;
                    nextLevelIndex = nextLevelIndex - 1;
                }
                else
                {
                    nextLevelIndex = 0;
                }

                // Reached whenever the current level was the last of its pack, the final pack
                // included; it stays false once that pack's clear animation is recorded.
                isPackageClear = !DataContainer<Root>.Data.packs[currentLevelData.packIndex].record.isClearAnimation;
                if (isPackageClear)
                {
                    fishClearText.text = Singleton<LocalizationManager>.Instance.GetString("result_fanta_clear");
                }
            }

            // The level record is saved first, then the game progress below, so both stores carry
            // this clear.
            currentLevelData.SaveContext();


            if (currentLevelData.record.isClear)
            {
                // Only moves the saved progress forward: a higher pack wins, or the same pack with
                // a higher level; replaying an earlier level leaves it untouched.
                if (DataContainer<Root>.Data.gameData.record.currentPackageIndex < nextPackIndex)
                {
                    DataContainer<Root>.Data.gameData.record.currentPackageIndex = nextPackIndex;
                    DataContainer<Root>.Data.gameData.record.currentLevelIndex = nextLevelIndex;
                }
                else if (DataContainer<Root>.Data.gameData.record.currentPackageIndex == nextPackIndex && DataContainer<Root>.Data.gameData.record.currentLevelIndex < nextLevelIndex)
                {
                    DataContainer<Root>.Data.gameData.record.currentPackageIndex = nextPackIndex;
                    DataContainer<Root>.Data.gameData.record.currentLevelIndex = nextLevelIndex;
                }
            }

            DataContainer<Root>.Data.gameData.SaveContext();
        }
        else
        {
            rewardCoinTrans.localPosition = Vector3.zero;
            btnVideo.SetActive(false);

            string[] fanta_fail = new string[] { "result_fanta_fail1", "result_fanta_fail2", "result_fanta_fail3" };
            fishFailText.text = Singleton<LocalizationManager>.Instance.GetString(fanta_fail[Random.Range(0, fanta_fail.Length)]);

            this.isClear = false;
            for (int i = 0; i < failObjs.Length; i++)
            {
                failObjs[i].SetActive(true);
            }
        }
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");

        string animationID = "clear_ani";
        // Finishes at once any tweens registered under this id, so none keep running after the
        // popup leaves.
        HOTween.Complete(animationID);
    }

    void OnClickNext()
    {
        if (isAnimation)
        {
            return;
        }

        BMSoundHelper.Play("btn_click");
        string result = "next";
        // Finishing a pack whose clear animation is unrecorded turns next into packageclear.
        if (isPackageClear)
        {
            result = "packageclear";
        }

        Scene.ClosePopup("ResultPopup", result);
    }

    void OnClickReplay()
    {
        if (isAnimation)
        {
            return;
        }

        BMSoundHelper.Play("btn_click");

        Scene.ClosePopup("ResultPopup", "replay");
    }

    void OnClickClose()
    {
        if (isAnimation)
        {
            return;
        }

        BMSoundHelper.Play("btn_click");

        // A clear closes to the package scene, or to packageclear after finishing such a pack; a
        // fail always goes to the package scene.
        if (isClear)
        {
            string result = "packagescene";

            if (isPackageClear)
            {
                result = "packageclear";
            }
            Scene.ClosePopup("ResultPopup", result);
        }
        else
        {
            Scene.ClosePopup("ResultPopup", "packagescene");
        }
    }

    /// <summary>
    /// Same routing as OnClickClose, but without the click sound.
    /// </summary>
    void OnEscape()
    {
        if (isAnimation)
        {
            return;
        }

        if (isClear)
        {
            string result = "packagescene";

            if (isPackageClear)
            {
                result = "packageclear";
            }
            Scene.ClosePopup("ResultPopup", result);
        }
        else
        {
            Scene.ClosePopup("ResultPopup", "packagescene");
        }
    }

    private void OnClickSetting()
    {
        if (isAnimation)
        {
            return;
        }

        BMSoundHelper.Play("btn_click");
        // Home in the settings leaves through this popup's "main", which the play scene handles.
        Scene.ShowPopup("SettingPopup", SettingPopupHandler.STATE.OTHER, (parms) =>
        {
            if ("main".Equals(parms))
                Scene.ClosePopup("ResultPopup", "main");
        });
    }

    /// <summary>
    /// Not gated by isAnimation, so the video can start while stars are still appearing. The scene
    /// stays locked until the ad callback returns, and that callback unlocks on both success and
    /// failure.
    /// </summary>
    private void OnClickVideo()
    {
        BMSoundHelper.Play("btn_click");

        Scene.Lock();

        PriveLio.Context.AdManager.ShowVideo("rewardad", result =>
        {
            if (result == true)
            {
                // Coins are granted and saved before the animation starts; the button is hidden
                // and the amount recentred only once the coin lands.
                Wallet.Gain("coin", clearRewardCoin, "clear_video_reward");

                Wallet.Save();
                AnimateCoin(() =>
                {
                    PlaySceneHandler.UpdateCoin(textCoin);
                    rewardCoinTrans.localPosition = Vector3.zero;
                    btnVideo.SetActive(false);
                });
            }
            else
            {
                Scene.ShowPopup("NetworkErrorPopup");
            }
            Scene.Unlock();
        });
    }

    /// <summary>
    /// Waits 0.7 s, shows one star every 0.5 s, then holds 0.5 s more, so three stars block input
    /// for 0.7 + 1.5 + 0.5 = 2.7 s. starCount must not exceed stars.Length.
    /// </summary>
    private IEnumerator CoAnimationClear(int starCount)
    {
        isAnimation = true;

        yield return new WaitForSeconds(0.7f);
        for (int i = 0; i < starCount; i++)
        {
            stars[i].SetActive(true);
            BMSoundHelper.Play("star_add");
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.5f);

        isAnimation = false;
    }

    /// <summary>
    /// Flies a pooled CoinTrail from coinStart to coinEnd at z -20 over 0.7 s. It grows to 2.5
    /// times its size in the first 0.35 s and shrinks back in the last 0.35 s, then runs onComplete
    /// and returns to the pool.
    /// </summary>
    private void AnimateCoin(System.Action onComplete)
    {
        float duration = 0.7f;
        // Declared before the sequence so the completion lambda captures the variable and sees the
        // pooled object assigned below.
        GameObject go = null;

        Sequence sequence = new Sequence(new SequenceParms().OnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }

            BMPool.Abandon(go);
        }));

        go = BMPool.GetItem("CoinTrail");
        go.transform.position = new Vector3(coinStart.position.x, coinStart.position.y, -20);
        go.transform.localScale = Vector3.one;

        Vector3 target = new Vector3(coinEnd.position.x, coinEnd.position.y, -20);
        TweenParms tween = new TweenParms().Prop("position", target);
        sequence.Insert(0.0f, HOTween.To(go.transform, duration, tween));

        tween = new TweenParms().Prop("localScale", Vector3.one * 2.5f);
        sequence.Insert(0.0f, HOTween.To(go.transform, duration * 0.5f, tween));

        tween = new TweenParms().Prop("localScale", Vector3.one);
        sequence.Insert(duration * 0.5f, HOTween.To(go.transform, duration * 0.5f, tween));

        BMSoundHelper.Play("coin_add");
        sequence.Play();
    }
}
