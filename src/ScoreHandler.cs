/*
 * Tracks a level's score against three star thresholds and shows it on three progress bars and
 * three star objects. Init resets everything and sets the thresholds, then UpdateScore and
 * UpdateClearDeckScore add points, recompute StarCount and queue target fill levels for the bars.
 * A coroutine drains that queue in order, sliding each bar's "_Alpha" texture offset down toward
 * its target, and after each entry lights the next star whose bar has filled. The queue, the bars'
 * materials and the animation flag are shared between the score calls and the running coroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

public class ScoreHandler : MonoBehaviour
{
    [SerializeField] private Renderer progress1;
    [SerializeField] private Renderer progress2;
    [SerializeField] private Renderer progress3;

    [SerializeField] private GameObject[] stars;

    [SerializeField] private TextMeshPro[] scoreTexts;

    /// <summary>
    /// Ranges 0 to 3 and follows the score at once, even while the bars are still catching up.
    /// </summary>
    public int StarCount { get; private set; }

    private int currentScore;
    private int overallScore;
    private int star1Score;
    private int star2Score;
    private int star3Score;

    private Transform myTransform;

    /// <summary>
    /// Pending bar targets in play order; UpdateUI adds to it, the coroutine removes from it and
    /// Init clears it.
    /// </summary>
    private Queue<ScoreData> scoreQueue = new Queue<ScoreData>();

    /// <summary>
    /// Lets UpdateUI start the coroutine only when none is running, so a single coroutine drains
    /// the queue at a time.
    /// </summary>
    private bool isAnimationing;
    public bool IsAnimationing
    {
        get { return isAnimationing; }
    }

    void Awake()
    {
        myTransform = transform;
    }

    /// <summary>
    /// Must run before any scoring, since the thresholds start at zero and stars, bars and texts
    /// are reset here.
    /// </summary>
    public void Init(int _star1Score, int _star2Score, int _star3Score)
    {
        // A progress animation still running from the last level would redraw the reset bars.
        StopAllCoroutines();
        isAnimationing = false;
        scoreQueue.Clear();

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

        currentScore = 0;
        overallScore = 0;
        StarCount = 0;
        star1Score = 0;
        star2Score = 0;
        star3Score = 0;

        // An x offset of 1.0 shows an empty bar and 0.0 a full one; UpdateUI computes targets as
        // one minus the filled fraction.
        progress1.material.SetTextureOffset("_Alpha", new Vector2(1.0f, 0.0f));
        progress2.material.SetTextureOffset("_Alpha", new Vector2(1.0f, 0.0f));
        progress3.material.SetTextureOffset("_Alpha", new Vector2(1.0f, 0.0f));

        // All-zero thresholds mean the thresholds are derived from the cards. Example: four base
        // cards and two others give 80, and a card count of 9 gives cardCount 3 and a bonus of (4
        // * 3 / 2) * 20 = 120, so overallScore is 200 and the first star needs 40.
        if (_star1Score == 0 && _star2Score == 0 && _star3Score == 0)
        {
            for (int i = 0; i < SingletonMonoBehaviour<CardHandler>.Instance.CardList.Count; i++)
            {
                if (SingletonMonoBehaviour<CardHandler>.Instance.CardList[i].CardAbility == (int)Card.CARD_ABILITY.BASE)
                {
                    overallScore += 10;
                }
                else
                {
                    overallScore += 20;
                }
            }

            int cardCount = SingletonMonoBehaviour<DeckHandler>.Instance.GetCardCount() / 3;
            // Equals the total that UpdateClearDeckScore adds for deckCount 0 through cardCount -
            // 1.
            int deckBonus = ((cardCount + 1) * cardCount / 2) * 20;

            overallScore += deckBonus;

            star1Score = (int)(overallScore * 0.2f);
            star2Score = (int)(overallScore * 0.41f);
            star3Score = (int)(overallScore * 0.71f);
        }
        else
        {
            star1Score = _star1Score;
            star2Score = _star2Score;
            star3Score = _star3Score;
        }

        for (int i = 0; i < scoreTexts.Length; i++)
        {
            scoreTexts[i].gameObject.SetActive(false);
        }
    }

    #region 점수 업데이트

    public void UpdateScore(int cardAbility, int comboCount)
    {
        // Uses the same per-card weights as the derived total in Init.
        if (cardAbility == (int)Card.CARD_ABILITY.BASE)
            currentScore += 10;
        else
            currentScore += 20;

        // Capping at the third threshold keeps the bars from overshooting and sends UpdateUI to
        // its last branch.
        if (currentScore >= star3Score)
        {
            currentScore = star3Score;
        }

        UpdateStarCount();
    }

    public void UpdateClearDeckScore(int deckCount)
    {
        // For example, deckCount 2 adds 60 points.
        int addScore = ((deckCount + 1) * 20);

        currentScore += addScore;

        if (currentScore >= star3Score)
        {
            currentScore = star3Score;
        }

        UpdateStarCount();
    }

    #endregion

    #region 별갯수 계산

    private void UpdateStarCount()
    {
        if (star3Score <= currentScore)
            StarCount = 3;
        else if (star2Score <= currentScore)
            StarCount = 2;
        else if (star1Score <= currentScore)
            StarCount = 1;
        else
            StarCount = 0;

        UpdateUI();
    }

    #endregion

    #region UI 업데이트

    /// <summary>
    /// Picks the bar whose segment holds currentScore; earlier bars whose star is not lit yet are
    /// queued to full first, so bars fill left to right. Example: thresholds 40, 82 and 142 with
    /// score 61 queue bar 1 to 0.0, then bar 2 to 1 - 21 / 42 = 0.5.
    /// </summary>
    private void UpdateUI()
    {
        float offset = 0.0f;

        if (currentScore < star1Score)
        {
            offset = currentScore / (float)star1Score;
            offset = 1.0f - offset;

            scoreQueue.Enqueue(new ScoreData(progress1.material, offset));
        }
        else if (currentScore >= star1Score && currentScore < star2Score)
        {
            if (!stars[0].activeSelf)
            {
                scoreQueue.Enqueue(new ScoreData(progress1.material, 0.0f));
            }

            offset = (currentScore - star1Score) / (float)(star2Score - star1Score);

            offset = 1.0f - offset;

            scoreQueue.Enqueue(new ScoreData(progress2.material, offset));
        }
        else if (currentScore >= star2Score && currentScore < star3Score)
        {
            if (!stars[0].activeSelf)
            {
                scoreQueue.Enqueue(new ScoreData(progress1.material, 0.0f));
            }

            if (!stars[1].activeSelf)
            {
                scoreQueue.Enqueue(new ScoreData(progress2.material, 0.0f));
            }

            offset = (currentScore - star2Score) / (float)(star3Score - star2Score);

            offset = 1.0f - offset;

            scoreQueue.Enqueue(new ScoreData(progress3.material, offset));
        }
        else if (currentScore >= star3Score)
        {
            if (!stars[0].activeSelf)
            {
                scoreQueue.Enqueue(new ScoreData(progress1.material, 0.0f));
            }

            if (!stars[1].activeSelf)
            {
                scoreQueue.Enqueue(new ScoreData(progress2.material, 0.0f));
            }

            if (!stars[2].activeSelf)
            {
                scoreQueue.Enqueue(new ScoreData(progress3.material, 0.0f));
            }
        }

        // A running coroutine also plays entries queued now, because it loops until the queue is
        // empty.
        if (!isAnimationing)
            StartCoroutine(CoAnimationProgress());
    }

    #endregion

    /// <summary>
    /// Lights at most one star per call and in order; a bar counts as full once its offset reaches
    /// 0.
    /// </summary>
    private void UpdateStar()
    {
        float progress1Offset = progress1.material.GetTextureOffset("_Alpha").x;
        float progress2Offset = progress2.material.GetTextureOffset("_Alpha").x;
        float progress3Offset = progress3.material.GetTextureOffset("_Alpha").x;

        if (!stars[0].activeSelf && progress1Offset <= 0.0f)
        {
            stars[0].SetActive(true);

            BMSoundHelper.Play("star", false, 1.0f);
        }
        else if (!stars[1].activeSelf && progress2Offset <= 0.0f)
        {
            stars[1].SetActive(true);

            BMSoundHelper.Play("star", false, 1.0f);
        }
        else if (!stars[2].activeSelf && progress3Offset <= 0.0f)
        {
            stars[2].SetActive(true);

            BMSoundHelper.Play("star", false, 1.0f);
        }
    }

    /// <summary>
    /// Each entry lowers the offset by Time.deltaTime per frame, so an empty-to-full bar takes
    /// about a second. Offsets only move down, so a target at or above the current offset is
    /// skipped without waiting.
    /// </summary>
    private IEnumerator CoAnimationProgress()
    {
        isAnimationing = true;

        ScoreData data = null;
        float currentOffset = 0.0f;

        while (scoreQueue.Count > 0)
        {
            data = scoreQueue.Dequeue();

            currentOffset = data.material.GetTextureOffset("_Alpha").x;

            while (currentOffset > data.offset)
            {
                currentOffset -= Time.deltaTime;

                if (currentOffset <= data.offset)
                {
                    currentOffset = data.offset;
                }

                data.material.SetTextureOffset("_Alpha", new Vector3(currentOffset, 0.0f));

                yield return new WaitForEndOfFrame();
            }

            // Checked after each entry, so a star appears as soon as its bar finishes.
            UpdateStar();
            data = null;

            yield return new WaitForEndOfFrame();
        }

        isAnimationing = false;
    }

    /// <summary>
    /// Pairs a bar's material with the offset it should animate to.
    /// </summary>
    private class ScoreData
    {
        public Material material;
        public float offset;

        public ScoreData(Material _material, float _offset)
        {
            this.material = _material;
            this.offset = _offset;
        }

        ~ScoreData()
        {
            material = null;
            offset = 0.0f;
        }
    }
}
