/*
 * Builds and animates a scrolling list of quest widgets taken from the quest manager, one group
 * per category. Init runs when the popup opens and fills `widgets` in display order.
 * CalcContentLength sizes the scroll area from the widget count and any ad banner. Animation is
 * attached to the static `QuestWidget.OnAnimation` event while the popup is open. On each event it
 * plays a coin-trail and slide sequence, then rebuilds widget contents and positions from the list
 * order. Leave returns the widgets to the pool and detaches the handler, so enter and leave calls
 * must stay paired.
 */
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

using SeltaVex;

using SPT;

public class QuestPopupHandler : MonoBehaviour, IPopupWnd
{
    #region Variables
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private tk2dUIScrollableArea scrollArea;
    [SerializeField]
    private Transform bannerHeight;
    [SerializeField]
    private TMPro.TextMeshPro textCoin;
    [SerializeField]
    private Transform endPos;

    /// <summary>
    /// Widgets in on-screen order. Each list index maps to a vertical slot, so reordering this list
    /// moves widgets on screen the next time positions are reassigned.
    /// </summary>
    private List<QuestWidget> widgets = new List<QuestWidget>();
    #endregion

    #region Methods
    /// <summary>
    /// Each category's quests are read in order. Claimed quests are collected, and the loop stops
    /// at the first unclaimed one, so each category shows its claimed quests plus at most one open
    /// quest.
    /// </summary>
    private void Init()
    {
        int count = 0;
        QuestWidget widget = null;

        List<QuestWidget> claimedWidgets = new List<QuestWidget>();

        foreach (var kvp in Singleton<QuestManager>.Instance.Quests)
        {
            var quests = kvp.Value;

            for (int i = 0; i < quests.Count; i++)
            {
                // Pooled items are parented to the scroll content, then get their rotation and
                // scale reset.
                widget = BMPool.GetItem<QuestWidget>("Quest", scrollArea.contentContainer.transform);
                widget.transform.localEulerAngles = Vector3.zero;
                widget.transform.localScale = Vector3.one;

                widget.SetQuest(quests[i], i);

                if (widget.QuestState == QuestManager.STATE_CLAIMED)
                {
                    claimedWidgets.Add(widget);
                }
                else
                {
                    widgets.Add(widget);
                }
                // Counts every widget created, claimed or not, and feeds the content length.
                ++count;

                // For example, quests claimed, claimed, open, open give three widgets, and the
                // fourth quest is never shown.
                if (widget.QuestState != QuestManager.STATE_CLAIMED)
                {
                    break;
                }
            }
        }

        CalcContentLength(count);

        // Subscribed once per Init. Leave removes it, so opening twice without leaving would run
        // Animation twice per event.
        QuestWidget.OnAnimation += Animation;

        // Claimed widgets go after all open ones, so the open quests are listed first.
        widgets.AddRange(claimedWidgets.ToArray());
        claimedWidgets.Clear();
        claimedWidgets = null;

        for (int i = 0; i < widgets.Count; i++)
        {
            // Each slot is 4.20 units lower than the last, with a 0.1 offset; index 2 sits at y =
            // -8.5.
            widgets[i].transform.localPosition = new Vector3(0, i * (-4.20f) - 0.1f);
        }

        scrollArea.SetScrollPercentWithoutEvent(0);
    }

    /// <summary>
    /// Content length is 4.0625 per widget, plus the banner height, plus 1% of the visible length
    /// per widget. With 3 widgets and no banner, that is 12.1875 + 0 + 13 × 0.03 = 12.5775.
    /// </summary>
    private void CalcContentLength(int count)
    {
        float length = 4.0625f * count;
        
        float px = 0f;
        float banner_height = 0f;
        if (BannerAnchor.BannerActive)
        {
            px = AdManager.GetBannerHeightInPixel();
            banner_height = BMTool.ConvertPixelToWorldLength(cam, px);
        }

        bannerHeight.localPosition = new Vector3(0, banner_height, 0);
        // The visible area is 13 world units, less whatever the banner occupies.
        scrollArea.VisibleAreaLength = 13 - banner_height;

        length += banner_height;
        length += scrollArea.VisibleAreaLength * (count * 0.01f);

        scrollArea.ContentLength = length;
    }

    /// <summary>
    /// Every widget in the list goes back to the pool, including the claimed ones merged in by
    /// Init.
    /// </summary>
    private void Leave()
    {
        for (int i = 0; i < widgets.Count; i++)
        {
            BMPool.Abandon(widgets[i].gameObject);
        }

        widgets.Clear();

        QuestWidget.OnAnimation -= Animation;
    }

    /// <summary>
    /// Plays the reward effect for a claimed widget, with the coin trail starting at startPos.
    /// </summary>
    private void Animation(QuestWidget widget, Vector3 startPos)
    {
        // Any running quest sequence is finished first, so its completion callback frees its coin
        // trail and unlocks the scene before a new lock is taken.
        HOTween.Complete("quest_animation");
        
        Scene.Lock();
        
        float duration = 0.7f;
    
        GameObject go = null;
        
        // On completion, the trail is returned and the coin text refreshed. Every widget then
        // re-reads its quest and is placed in the slot matching its list index.
        Sequence sequence = new Sequence(new SequenceParms().Id("quest_animation").OnComplete(() =>
        {
            BMPool.Abandon(go);
            PlaySceneHandler.UpdateCoin(this.textCoin);

            for (int i = 0; i < widgets.Count; i++)
            {
                widgets[i].SetQuest(widgets[i].data, widgets[i].Index);
                widgets[i].transform.localPosition = new Vector3(0, i * (-4.20f) - 0.1f);
            }

            Scene.Unlock();
        }));

        // `go` is assigned after the sequence is built. The completion closure reads it only when
        // the sequence ends.
        go = BMPool.GetItem("CoinTrail");
        go.transform.position = startPos;
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -20);
        go.transform.localScale = Vector3.one;

        Vector3 endPos = new Vector3(this.endPos.position.x, this.endPos.position.y, -20);

        // The trail flies to endPos in 0.7 s at z = -20. It grows to 2.5× over the first 0.35 s
        // and shrinks back to 1× over the last 0.35 s.
        TweenParms parms = new TweenParms().Prop("position", endPos);

        sequence.Insert(0, HOTween.To(go.transform, duration, parms));

        parms = new TweenParms().Prop("localScale", Vector3.one * 2.5f);
        
        sequence.Insert(0, HOTween.To(go.transform, duration * 0.5f, parms));

        parms = new TweenParms().Prop("localScale", Vector3.one);

        sequence.Insert(duration * 0.5f, HOTween.To(go.transform, duration * 0.5f, parms));

        Vector3 pos = new Vector3(100, widget.transform.localPosition.y, 0);

        parms = new TweenParms().Prop("localPosition", pos);
        // At the same time, the tapped widget slides out to x = 100.
        sequence.Insert(0, HOTween.To(widget.transform, duration, parms));

        // Runs only when the category has a quest after the tapped widget's index.
        if (widget.Index + 1 < Singleton<QuestManager>.Instance.Quests[widget.data.category].Count)
        {
            // At 0.7 s, a widget for the quest at the tapped index is appended at the list end,
            // where Init also places claimed quests, and the content is resized.
            sequence.InsertCallback(duration, () =>
            {
                QuestWidget newWidget = BMPool.GetItem<QuestWidget>("Quest", scrollArea.contentContainer.transform);
                newWidget.SetQuest(Singleton<QuestManager>.Instance.Quests[widget.data.category][widget.Index], widget.Index);
                widgets.Add(newWidget);
                newWidget.transform.localEulerAngles = Vector3.zero;
                newWidget.transform.localScale = Vector3.one;
                newWidget.transform.localPosition = new Vector3(0, (widgets.Count - 1) * (-4.20f) - 0.1f);

                CalcContentLength(widgets.Count);
            });

            pos = new Vector3(-100, widget.transform.localPosition.y, 0);

            parms = new TweenParms().Prop("localPosition", pos);
            // At 0.8 s, a zero-length tween snaps the widget to x = -100 so it can re-enter from
            // the other side.
            sequence.Insert(duration + 0.1f, HOTween.To(widget.transform, 0, parms));

            // At 1.15 s, while the widget slides back in, it switches to the next quest in its
            // category.
            sequence.InsertCallback(duration * 0.5f + duration + 0.1f, () =>
            {
                widget.SetQuest(Singleton<QuestManager>.Instance.Quests[widget.data.category][widget.Index + 1], (widget.Index + 1));
            });

            pos = new Vector3(0, widget.transform.localPosition.y, 0);

            parms = new TweenParms().Prop("localPosition", pos);
            // From 0.9 s, the widget slides back to x = 0 over 0.7 s, ending at 1.6 s.
            sequence.Insert(duration + 0.2f, HOTween.To(widget.transform, duration, parms));
        }
        else
        {
            // With no further quest, the widget moves to the list end. The completion callback
            // then repositions it below the others.
            widgets.Remove(widget);
            widgets.Add(widget);
        }

        BMSoundHelper.Play("coin_add");

        sequence.Play();
    }
    #endregion

    #region Callbacks
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup");

        PlaySceneHandler.UpdateCoin(this.textCoin);

        Init();
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");

        Leave();
    }

    /// <summary>
    /// 배경 누를경우 불림.
    /// </summary>
    void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");

        Scene.ClosePopup(WindowType.QuestPopup.ToString());
    }

    /// <summary>
    /// 안드로이드 전용.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup(WindowType.QuestPopup.ToString());
    }
    #endregion
}
