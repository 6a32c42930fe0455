/*
 * Tracks a run of card combos, lights a row of marker objects, and pays coins for each combo and
 * for every full set of five. Two counters drive it: continueusCombo is the streak that sets the
 * per-card coin reward and quest progress, and currentCombo fills the markers and triggers the
 * bonus at five. Init must run before play to clear both counters, the bonus tier and the markers,
 * and to store the level cost that bonus rewards are a share of. The two Animation methods work
 * out and credit a reward, then show it with an effect taken from the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using SPT;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using TMPro;
using Firebase.Analytics;

public class ComboHandler : MonoBehaviour
{
    #region Constants
    private const int COMBO_COUNT = 5;
    #endregion

    [SerializeField]
    private GameObject[] combos;
    [SerializeField]
    private GameObject coinImgTrans;

    #region Values
    private int currentCombo;
    private int continueusCombo;
    /// <summary>
    /// Bonus tier index: 0 and 1 select the first two bonus rates, and it then stays at 2.
    /// </summary>
    private int rewardCount = 0;
    private int levelCost;
    #endregion

    #region Properties
    public Transform myTransform { get; private set; }
    public int ContinueusCombo { get { return continueusCombo; } }
    #endregion

    #region Unity methods
    void Awake()
    {
        myTransform = transform;
    }
    #endregion

    public void Init(int _levelCost)
    {
        currentCombo = 0;
        continueusCombo = 0;
        rewardCount = 0;
        levelCost = _levelCost;

        for (int i = 0; i < combos.Length; i++)
        {
            combos[i].SetActive(false);
        }
    }

    public void IncreaseCombo()
    {
        currentCombo += 1;
        continueusCombo += 1;

        UpdateUI();

        QuestManager.Instance.UpdateComboQuest(continueusCombo);
        GooglePlayPopupHandler.ReportComboQuest();

        // This holds after the increment unless DecreaseCombo(int) has pushed the streak below
        // zero. The index is capped, so a streak of 7 plays "combo5".
        if (continueusCombo > 0)
        {
            int index = continueusCombo;
            if (index >= 5)
            {
                index = 5;
            }

            string clip = string.Format("combo{0}", index);
            BMSoundHelper.Play(clip);
        }
    }

    public void DecreaseCombo()
    {
        continueusCombo = 0;
        currentCombo = 0;
        UpdateUI();
    }

    public void DecreaseCombo(int _count)
    {
        // Only currentCombo is clamped at zero. continueusCombo can go negative, which lowers the
        // next card reward.
        continueusCombo -= _count;
        currentCombo -= _count;

        if (currentCombo < 0) currentCombo = 0;

        UpdateUI();
    }

    public void AnimationCardCombo(Vector3 _pos, System.Action _OnComplete)
    {
        // Coins are credited inside GetCardComboReward before the effect plays. _OnComplete is not
        // called when the reward is zero or the pool returns no item.
        int reward = GetCardComboReward();

        if (reward <= 0) 
        {
            return;
        }

        ComboInfo info = BMPool.GetItem<ComboInfo>("ComboInfo", myTransform);
        if (info != null)
        {
            info.transform.position = new Vector3(_pos.x, _pos.y, _pos.z - 5f);
            info.transform.localEulerAngles = Vector3.zero;
            info.transform.localScale = Vector3.one;
            info.SetCoin(reward);
            info.PlayAnimation(_pos, _OnComplete);
        }
    }

    public void AnimationFantaComboReward(Vector3 _pos, System.Action _OnComplete)
    {
        int reward = GetFantaComboReward();
        if( reward <= 0)
        {
            return;
        }

        // The bonus is decided and currentCombo is reset now. Coins are credited and the markers
        // refreshed only when the effect reaches coinImgTrans.
        FantaCombo fanta = BMPool.GetItem<FantaCombo>("FantaCombo", myTransform);
        fanta.transform.localScale = Vector3.one * 1.5f;
        fanta.Play(coinImgTrans, () =>
        {
            PlaySceneHandler.GetCoinInPlay(reward, "combo");
            UpdateUI();
            if (_OnComplete != null) _OnComplete();
        });
    }

    #region UI
    void UpdateUI()
    {
        for(int i = 0; i < combos.Length; ++i)
        {
            combos[i].SetActive(false);
        }

        // Markers show progress toward the next bonus: a currentCombo of 7 lights two and 5 lights
        // none. For this, combos needs at least four entries.
        int count = currentCombo % COMBO_COUNT;
        for(int i = 0; i < count; ++i)
        {
            combos[i].SetActive(true);
        }
    }
    #endregion

    #region Rewards
    int GetFantaComboReward()
    {
        // With levelCost 1000, the first bonus pays 100, the second 120 and every later one 300,
        // because rewardCount stops at 2. Below five combos this returns -1, so no bonus effect
        // plays.
        int bonusCount = currentCombo / COMBO_COUNT;
        if(bonusCount >= 1)
        {
            int coin = 0;

            if(rewardCount == 0)
            {
                coin = (int)(0.1f * levelCost);
            }
            else if(rewardCount == 1)
            {
                coin = (int)(0.12f * levelCost);
            }
            else
            {
                coin = (int)(0.3f * levelCost);
            }

            rewardCount += 1;
            if(rewardCount >= 3)
            {
                rewardCount = 2;
            }

            currentCombo = 0;
            QuestManager.Instance.UpdateComboBonusQuest(1);
            GooglePlayPopupHandler.ReportComboBonusQuest();

            return coin;
        }

        return -1;
    }

    int GetCardComboReward()
    {
        // The reward is the streak plus two: a streak of 1 pays 3 coins and a streak of 4 pays 6.
        // Zero is returned only for a streak of -2 or less.
        int coin = 3 + (continueusCombo - 1);
        if (coin <= 0)
        {
            return 0;
        }

        PlaySceneHandler.GetCoinInPlay(coin, "combo");

        return coin;
    }
    #endregion
}
