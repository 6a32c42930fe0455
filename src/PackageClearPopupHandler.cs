/*
 * Runs the pack-clear reward popup: it marks the pack cleared, fades in the title, then shows a
 * chest with an Open button. Opening the chest reveals Claim, plus Video when an ad can be shown.
 * Claim grants the pack's reward, and a watched video grants three times that reward. Each path
 * ends by flying a coin trail to the coin counter and closing the popup. The isAnimation flag,
 * shared by the coroutines and AnimationCoin, blocks the Open, Claim and escape handlers while an
 * animation runs.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using Data;
using PriveLio;
using System.Collections;
using BMCommon;

public class PackageClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;
    [SerializeField] private GameObject title;
    [SerializeField] private Animator animator;
    [SerializeField] private TextMeshPro textCoin;
    [SerializeField] private GameObject btnOpen;
    [SerializeField] private GameObject btnClaim;
    [SerializeField] private GameObject btnVideo;
    [SerializeField] private Transform coinGoalTrans;
    [SerializeField] private Transform coinStartTrans;

    [SerializeField] private TextMeshPro rewardCoin;

    /// <summary>
    /// Set from the popup parameter; the reward amount is read from
    /// DataContainer&lt;Root&gt;.Data.packs at its packIndex.
    /// </summary>
    private Level currentLevelData;

    /// <summary>
    /// True while the intro, chest-open or coin animation runs; cleared at the end of each
    /// coroutine and by the coin sequence's completion.
    /// </summary>
    private bool isAnimation = false;

    /// <summary>
    /// Returns the popup to its start state: ResetTrigger drops an open trigger left from an
    /// earlier showing, and speed goes back to 1 after escape raised it to 5.
    /// </summary>
    private void Init()
    {
        animator.ResetTrigger("open");
        animator.speed = 1;
        animator.gameObject.SetActive(false);
        title.FadeOut(0f, false);
        btnOpen.SetActive(false);
        btnClaim.SetActive(false);
        btnVideo.SetActive(false);
    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        isAnimation = false;

        // The coin counter is filled before any reward is granted.
        PlaySceneHandler.UpdateCoin(textCoin);

        currentLevelData = param as Level;

        rewardCoin.text = string.Format(LocalizationManager.Instance.GetString("packclear_coin"), DataContainer<Root>.Data.packs[currentLevelData.packIndex].reward);

        if(currentLevelData != null)
        {
            // Both record flags are set and the pack saved as soon as the popup opens, before the
            // player collects anything.
            DataContainer<Root>.Data.packs[currentLevelData.packIndex].record.isClearPack = true;
            DataContainer<Root>.Data.packs[currentLevelData.packIndex].record.isClearAnimation = true;
            DataContainer<Root>.Data.packs[currentLevelData.packIndex].SaveContext();
        }

        BMSoundHelper.Play("popup");

        // Init hides the chest, title and buttons just before CoAnimation reveals them in order.
        Init();

        StartCoroutine(CoAnimation());
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }

    ////////////////////////////////////////////////////////////
    // button action
    ////////////////////////////////////////////////////////////
    private void OnEscape()
    {
        // Escape acts as open-and-claim in one step: it plays the chest opening at five times
        // speed, grants the base reward and closes after the coin trail; it is ignored while an
        // animation runs.
        if(isAnimation)
            return;

        animator.speed = 5f;
        BMSoundHelper.Play("chest_open");
        animator.SetTrigger("open");

        Wallet.Gain("coin", DataContainer<Root>.Data.packs[currentLevelData.packIndex].reward, "packClear");
        Wallet.Save();
        AnimationCoin(() =>
            {
                Scene.ClosePopup("PackageClearPopup");
            });
    }

    private void OnClickOpen()
    {
        if(isAnimation)
            return;

        StartCoroutine(CoAnimationOpen());
    }

    private void OnClickClaim()
    {
        if(isAnimation)
            return;

        // Grants the base reward; AnimationCoin sets isAnimation, so further presses are ignored
        // until the trail finishes and the popup closes.
        Wallet.Gain("coin", DataContainer<Root>.Data.packs[currentLevelData.packIndex].reward, "packClear");
        Wallet.Save();
        AnimationCoin(() =>
            {
                Scene.ClosePopup("PackageClearPopup");
            });
    }

    private void OnClickVideo()
    {
        BMSoundHelper.Play("btn_click");

        // The scene is locked until the ad callback, which unlocks it after either starting the
        // tripled reward or opening NetworkErrorPopup.
        Scene.Lock();

        Context.AdManager.ShowVideo("rewardad", (result) =>
            {
                if(result)
                {
                    StartCoroutine(CoAnimationVideoReward());
                }
                else
                {
                    Scene.ShowPopup("NetworkErrorPopup");
                }
                Scene.Unlock();
            });
    }

    /// <summary>
    /// Counts the shown reward up from the base amount to three times it, 70 per frame, then grants
    /// the tripled amount; this path never grants the base reward. With a reward of 100 the label
    /// shows 100, 170 and 240, then 300 after the loop, and 300 coins are gained.
    /// </summary>
    IEnumerator CoAnimationVideoReward()
    {
        isAnimation = true;
        btnClaim.SetActive(false);
        btnVideo.SetActive(false);

        var currentCoin = DataContainer<Root>.Data.packs[currentLevelData.packIndex].reward;
        var goalCoin = currentCoin *3;

        while (currentCoin < goalCoin)
        {
            rewardCoin.text = string.Format(LocalizationManager.Instance.GetString("packclear_coin"), currentCoin);
            currentCoin += 70;
            // Clamping stops the last step from overshooting, so the loop ends exactly at
            // goalCoin.
            if(goalCoin < currentCoin)
                currentCoin = goalCoin;

            yield return new WaitForEndOfFrame();
        }
        rewardCoin.text = string.Format(LocalizationManager.Instance.GetString("packclear_coin"), goalCoin);

        Wallet.Gain("coin", goalCoin, "packClearVideo");
        Wallet.Save();

        yield return new WaitForEndOfFrame();

        AnimationCoin(() => {
            Scene.ClosePopup("PackageClearPopup");
        });
    }

    // animation
    private void AnimationCoin(Action OnComplete)
    {
        float dur = 0.7f;

        // Declared before the sequence so the completion callback can reach the trail assigned
        // just below.
        GameObject trail = null;

        Sequence sequence = new Sequence(new SequenceParms().OnComplete(() =>
                {
                    BMPool.Abandon(trail);
                    isAnimation = false;
                    if(OnComplete != null)
                        OnComplete();
                })
            );

        trail = BMPool.GetItem("CoinTrail", null);
        trail.transform.position = coinStartTrans.position;
        trail.transform.localScale = Vector3.one;
        trail.transform.localEulerAngles = Vector3.zero;

        Vector3 goalPos;
        // The goal keeps coinGoalTrans's x and y but its z is reduced by 5.
        goalPos = new Vector3(coinGoalTrans.position.x, coinGoalTrans.position.y, coinGoalTrans.position.z - 5);
        TweenParms parms = new TweenParms().Prop("position" , goalPos);
        sequence.Insert(0f, HOTween.To(trail.transform, dur, parms));

        parms = new TweenParms().Prop("localScale", Vector3.one * 2.5f);
        // All three tweens sit in one sequence and run side by side: scaling up from 0 to 0.35 s
        // and back down from 0.35 to 0.7 s while the position tween spans the full 0.7 s.
        sequence.Insert(0f, HOTween.To(trail.transform, dur * 0.5f, parms));
        parms = new TweenParms().Prop("localScale", Vector3.one);
        sequence.Insert(dur * 0.5f, HOTween.To(trail.transform, dur * 0.5f, parms));

        BMSoundHelper.Play("coin_add");

        // Set before Play so Claim and escape stay blocked for the whole flight.
        isAnimation = true;
        sequence.Play();
    }

    /// <summary>
    /// Intro: the title fades in, and after 0.5 s the chest and Open button appear; input stays
    /// blocked until then.
    /// </summary>
    private IEnumerator CoAnimation()
    {
        isAnimation = true;

        title.FadeIn(0.5f, 1.0f);

        yield return new WaitForSeconds(0.5f);

        animator.gameObject.SetActive(true);
        btnOpen.SetActive(true);

        isAnimation = false;
    }

    /// <summary>
    /// After the open trigger, waits 1 s before showing Claim; when a video can be shown, Claim
    /// moves left to make room for Video, otherwise it is centred.
    /// </summary>
    private IEnumerator CoAnimationOpen()
    {
        isAnimation = true;

        btnOpen.SetActive(false);
        BMSoundHelper.Play("chest_open");

        animator.SetTrigger("open");

        yield return new WaitForSeconds(1f);

        btnClaim.SetActive(true);
        if(Context.AdManager.IsPossibleToShowVideo())
        {
            btnClaim.transform.localPosition = new Vector3(-4.86f, -4.82f, 0f);
            btnVideo.SetActive(true);
        }
        else
        {
            btnClaim.transform.localPosition = new Vector3(0f, -4.82f, 0f);
            btnVideo.SetActive(false);
        }

        isAnimation = false;
    }
}
