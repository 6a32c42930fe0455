/*
 * Runs a daily reward popup where the player picks one card to reveal a randomly rolled coin
 * prize. Entering the popup calls Init and then CalcReward, which rolls the prize and fills the
 * revealed card. Picking a card sets isOpen and plays the flip-and-zoom HOTween sequence. That
 * sequence ends by showing the claim button, plus the video button when an ad can play. Claiming,
 * closing after a pick, or a successful video first runs ClaimAnimation, then pays coins and
 * stores today's midnight under DAILY_KEY. IsPossibleDailyReward compares that stored date to
 * decide whether the popup may appear again.
 */
using UnityEngine;
using System;
using PriveLio;
using PriveLio.Service;
using BMCommon;
using BMCommon.Utilities;
using Holoville.HOTween;
using TMPro;

/// <summary>
/// 일일보상 팝업
/// </summary>
public class DailyRewardPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

    #region private variables

    /// <summary>
    /// Holds the claim day as a midnight timestamp string. RewardClaim and the video path write it,
    /// and IsPossibleDailyReward reads it.
    /// </summary>
    private const string DAILY_KEY = "TODAY_DAILY";
    /// <summary>
    /// True once a card has been picked. While it is set, closing or Escape pays the base reward
    /// instead of closing with nothing, and further card clicks are ignored.
    /// </summary>
    private bool isOpen = false;

    /// <summary>
    /// A single shared card that stands in for whichever card is picked. It is moved onto that
    /// card, flipped and enlarged, while the picked card itself is faded out instantly.
    /// </summary>
    [SerializeField]
    private Transform animationCard;

    [SerializeField]
    private GameObject animationCardBack;
    [SerializeField]
    private GameObject animationCardFront;
    [SerializeField]
    private tk2dSprite imgRewardCoin;
    [SerializeField]
    private TextMeshPro textRewardCoin;

    /// <summary>
    /// These are the pickable cards; Animation finds the selected one by comparing references
    /// against this array.
    /// </summary>
    [SerializeField]
    private GameObject[] cards;

    [SerializeField]
    private GameObject btnVideo;

    [SerializeField]
    private GameObject btnClaim;

    [SerializeField]
    private GameObject text;
    [SerializeField]
    private GameObject title;

    [SerializeField]
    private GameObject coin;

    [SerializeField]
    private Transform coinGoalTrans;
    [SerializeField]
    private Transform coinStartTrans;
    [SerializeField]
    private TextMeshPro textCoin;

    /// <summary>
    /// Set by CalcReward from a fixed table; the video path pays double this value.
    /// </summary>
    private int rewardCoin;

    /// <summary>
    /// Blocks the claim, close, Escape and video handlers while a claim animation or ad is running;
    /// each completion path clears it.
    /// </summary>
    private bool isAnimation;
    #endregion

    #region Initialize
    private void Init()
    {
        isOpen = false;
        animationCard.localScale = Vector3.one;
        animationCard.gameObject.SetActive( false );

        for( int i = 0; i < cards.Length; ++i )
        {
            // Restores the cards that a previous Animation faded out, so a reopened popup shows
            // every card again.
            cards[i].FadeInRecursively(0f, 1f);
        }

        rewardCoin = 0;

        // The buttons are enabled only long enough to be faded to transparent and then hidden, so
        // the fade-in at the end of Animation starts from zero.
        btnVideo.SetActive(true);
        btnClaim.SetActive(true);
        btnVideo.FadeOutRecursively(0f, false);
        btnClaim.FadeOutRecursively(0f, false);
        btnVideo.SetActive(false);
        btnClaim.SetActive(false);

        text.SetActive( true );
        title.SetActive( true );
        coin.SetActive( false );


        isAnimation = false;
        // Refreshes the displayed coin balance, since the popup can open after coins changed
        // elsewhere.
        PlaySceneHandler.UpdateCoin(textCoin);
    }
    #endregion


    #region IPopupWnd implementation

    public void DoDataExchange()
    {

    }

    /// <summary>
    /// Called to Enter the popup
    /// </summary>
    /// <param name="param">The parameter.</param>
    public void OnEnterPopup( object param )
    {
        BMSoundHelper.Play("popup");

        // Init must run before CalcReward, because Init zeroes rewardCoin and CalcReward then sets
        // it.
        Init();
        CalcReward();
    }

    /// <summary>
    /// Called to leave the popup
    /// </summary>
    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }
    #endregion

    /// <summary>
    /// 카드 선택 애니메이션
    /// </summary>
    /// <param name="selectedCard"></param>
    private void Animation( GameObject selectedCard )
    {
        string id = "dailyreward";
        // The timeline runs as follows. At 0s the picked card is swapped for animationCard and the
        // others fade over 1s. From 0 to 0.2s the card turns edge-on, and at 0.2s the back is
        // swapped for the front. From 0.2 to 0.4s it turns back face-up. From 0.5 to 1.5s it moves
        // to the centre and doubles in size. At 1.5s the buttons appear.
        Sequence seq = new Sequence( new SequenceParms().Id(id) );

        animationCard.position = selectedCard.transform.position;

        // Copying the world position keeps x and y over the picked card, while local z is forced
        // to -0.5 so the card draws in front of the others.
        animationCard.localPosition = new Vector3( animationCard.localPosition.x
                                                 , animationCard.localPosition.y
                                                 , -0.5f );

        seq.InsertCallback( 0f, delegate
        {
            for( int i = 0; i < cards.Length; ++i )
            {
                if( cards[i] == selectedCard )
                {
                    animationCard.gameObject.SetActive( true );
                    animationCardBack.SetActive( true );
                    animationCardFront.SetActive( false );
                    cards[i].FadeOutRecursively(0f, false);
                }
                else
                {
                    cards[i].FadeOutRecursively(1f, false);
                }
            }
            BMSoundHelper.Play("chest_open");

            text.SetActive( false );
        } );

        var tween1Parms = new TweenParms().Prop( "localEulerAngles", new Vector3( 0, 90f, 0 ) );
        seq.Insert( 0, HOTween.To( animationCard, 0.2f, tween1Parms ) );

        // The card is edge-on at 90 degrees at this moment, so swapping back for front hides the
        // change before the card rotates back to 0.
        seq.InsertCallback( 0.2f, delegate 
        {
            animationCardBack.SetActive( false );
            animationCardFront.SetActive( true );
        } );

        var tween2Parms = new TweenParms().Prop( "localEulerAngles", new Vector3( 0, 0, 0 ) );
        seq.Insert( 0.2f, HOTween.To( animationCard, 0.2f, tween2Parms ) );

        var tween3Parms = new TweenParms().Prop( "localPosition", new Vector3( 0f, 1.41f, -0.5f ) );
        seq.Insert( 0.5f, HOTween.To( animationCard, 1, tween3Parms ) );

        var tween4Parms = new TweenParms().Prop( "localScale", Vector3.one * 2 );
        seq.Insert( 0.5f, HOTween.To( animationCard, 1, tween4Parms ) );

        seq.InsertCallback(1.5f, delegate
        {
            btnClaim.SetActive(true);
            btnClaim.FadeInRecursively(0.5f, 1);
            title.SetActive( false );
            coin.SetActive( true );

            // The video button only appears when the ad manager reports that a video can be shown;
            // otherwise only the claim button is offered.
            if(Context.AdManager.IsPossibleToShowVideo())
            {
                btnVideo.SetActive(true);
                btnVideo.FadeInRecursively(0.5f, 1);
            }
            else
            {
                btnVideo.SetActive(false);
            }
        });

        seq.Play();
    }

    /// <summary>
    /// 보상 계산
    /// </summary>
    private void CalcReward()
    {
        int packageIdx = DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex;
        int levelIdx = DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex;

        var stageCost = DataContainer<Data.Root>.Data.packs[packageIdx].levels[levelIdx].levelCost;

        // These reward values are also matched literally in the sprite selection below, so
        // changing one needs the matching branch changed too.
        int[] reward = new int[] { 300, 500, 1000, 1200, 1500, 2500 };

        // The integer Range excludes its upper bound, so rand is 1 to 100. The buckets give 15,
        // 20, 25, 20, 15 and 5 percent to the six rewards. For example, rand 42 falls in 36 to 60
        // and yields 1000.
        int rand = UnityEngine.Random.Range( 1, 101 );

        if( 15 >= rand )
        {
            rewardCoin = reward[0];
        }
        else if( 16 <= rand && 35 >= rand )
        {
            rewardCoin = reward[1];
        }
        else if( 36 <= rand && 60 >= rand )
        {
            rewardCoin = reward[2];
        }
        else if(61 <= rand && 80 >= rand )
        {
            rewardCoin = reward[3];
        }
        else if(81 <= rand && 95 >= rand )
        {
            rewardCoin = reward[4];
        }
        else if(96 <= rand && 100 >= rand )
        {
            rewardCoin = reward[5];
        }

        // The #,0 format groups thousands, so 2500 is shown as "2,500" in a culture that uses
        // commas.
        textRewardCoin.text = string.Format( "{0:#,0}", rewardCoin );

        // Scale and position are reset first because the branches below change them per reward.
        // Only the 300 reward shifts x, and 1000 uses a 0.5 scale while the larger rewards use
        // 0.6.
        imgRewardCoin.transform.localScale = Vector3.one;
        imgRewardCoin.transform.localPosition = new Vector3(0, 0.726f, -0.5f);
        if(rewardCoin == 300)
        {
            imgRewardCoin.SetSprite("img_coin_5000");
            imgRewardCoin.transform.localPosition = new Vector3(-0.31f, 0.726f, -0.5f);
        }
        else if(rewardCoin == 500)
        {
            imgRewardCoin.SetSprite("img_coin_10000");
        }
        else if(rewardCoin == 1000)
        {
            imgRewardCoin.SetSprite("img_captainspocket");
            imgRewardCoin.transform.localScale = new Vector3(0.5f, 0.5f, 1);

        }
        else if(rewardCoin == 1200)
        {
            imgRewardCoin.SetSprite("img_coin_60000");
            imgRewardCoin.transform.localScale = new Vector3(0.6f, 0.6f, 1);

        }
        else if(rewardCoin == 1500)
        {
            imgRewardCoin.SetSprite("img_coin_132000");
            imgRewardCoin.transform.localScale = new Vector3(0.6f, 0.6f, 1);
        }
        else if(rewardCoin == 2500)
        {
            imgRewardCoin.SetSprite("img_coin_340000");
            imgRewardCoin.transform.localScale = new Vector3(0.6f, 0.6f, 1);
        }
    }

    /// <summary>
    /// Decides whether the daily popup may show. Today is cut to midnight so that Days counts
    /// calendar days. When the CAN_DAILY7 flag is 1, the 7-day reward must have been collected at
    /// least 7 times, with its last date a day or more in the past. The daily reward is then
    /// available if it was never claimed, or if its stored midnight is at least one day earlier.
    /// For example, a claim stored at yesterday's midnight gives Days equal to 1, which returns
    /// true.
    /// </summary>
    public static bool IsPossibleDailyReward()
    {
        var dateKey = "7DAYS_REWARDS";
        var countKey = "7DAYS_GAIN_COUNT";

        string today;
        today = DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
        DateTime dateTimeNow = DateTime.Parse(today);

        //7days이벤트 설정 확인
        if (PlayerPrefs.GetInt("CAN_DAILY7", 0) == 1)
        {
            int rewardCount = PlayerPrefs.GetInt(countKey, 0);
            if (rewardCount < 7)
            {
                return false;
            }
            else
            {
                string daily7Date = PlayerPrefs.GetString(dateKey, string.Empty);
                if (string.IsNullOrEmpty(daily7Date))
                {
                    return false;
                }
                DateTime prevTime = DateTime.Parse(daily7Date);
                if ((dateTimeNow - prevTime).Days <= 0)
                {
                    return false;
                }
            }

        }

        //dailyreward
        string dailyDate = PlayerPrefs.GetString(DAILY_KEY, string.Empty);
        if (string.IsNullOrEmpty(dailyDate))
        {
            return true;
        }

        DateTime prevDailyTime = DateTime.Parse(dailyDate);
        if ((dateTimeNow - prevDailyTime).Days > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 보상 수령하기
    /// </summary>
    private void RewardClaim()
    {
        // Pays the base reward and saves the wallet before recording the date, so the day is only
        // marked after the coins are granted.
        Wallet.Gain("coin", rewardCoin, "dailyreward");
        Wallet.Save();

        // The date is stored truncated to midnight, matching the format IsPossibleDailyReward
        // builds, so that Days compares whole days.
        var today = System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
        PlayerPrefs.SetString(DAILY_KEY, today);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Called on when user press Esc
    /// </summary>
    private void OnEscape()
    {
        // This behaves like OnClickClose without the click sound. If a card was picked, escaping
        // still plays the coin trail and pays the base reward before closing.
        if( isAnimation )
        {
            return;
        }

        if( isOpen )
        {
            isAnimation = true;
            ClaimAnimation(() => 
            {
                isAnimation = false;
                RewardClaim();
                Scene.ClosePopup( "DailyRewardPopup" ); });
        }
        else
        {
            Scene.ClosePopup( "DailyRewardPopup" );
        }
    }

    /// <summary>
    /// 닫기 버튼 클릭
    /// </summary>
    private void OnClickClose()
    {
        if( isAnimation )
        {
            return;
        }

        BMSoundHelper.Play("btn_click");
        // Closing after a pick does not forfeit the prize: the base reward is granted through the
        // same path as the claim button.
        if( isOpen )
        {
            isAnimation = true;
            ClaimAnimation(() => 
            {
                isAnimation = false;
                RewardClaim();
                Scene.ClosePopup( "DailyRewardPopup" );
            } );
        }
        else
        {
            Scene.ClosePopup( "DailyRewardPopup" );
        }
    }

    /// <summary>
    /// 직접 선택 버튼 클릭
    /// </summary>
    /// <param name="uiItem"></param>
    private void OnClickCard(tk2dUIItem uiItem)
    {
        BMSoundHelper.Play("btn_click");
        // Only the first pick counts. isOpen is set before the animation starts, so repeated
        // clicks during the flip are ignored.
        if( isOpen )
        {
            return;
        }

        isOpen = true;
        Animation( uiItem.gameObject );
    }

    /// <summary>
    /// 수령하기 버튼 클릭
    /// </summary>
    private void OnClickClaim()
    {
        if( isAnimation )
        {
            return;
        }

        // Set before the sound and animation, so a second tap during the coin trail returns early
        // and cannot pay twice.
        isAnimation = true;

        BMSoundHelper.Play("btn_click");
        ClaimAnimation(()=>
        {
            isAnimation = false;
            RewardClaim();

            Scene.ClosePopup( "DailyRewardPopup" );
        } );
    }

    /// <summary>
    /// 광고 수령하기 버튼 클릭
    /// </summary>
    private void OnClickVideo()
    {
        if( isAnimation )
        {
            return;
        }

        isAnimation = true;

        BMSoundHelper.Play("btn_click");
        // The scene stays locked until the doubled reward is granted or the video fails.
        Scene.Lock();
        // On success, the coin trail runs, then rewardCoin times 2 is paid under its own source
        // tag and the same daily date is stored. On failure, the lock and flag are released and an
        // error popup opens, leaving this popup open so the base reward can still be claimed.
        Context.AdManager.ShowVideo("rewardad",(result) =>
        {
            if(result)
            {

                ClaimAnimation( () =>
                {
                    isAnimation = false;
                    Scene.Unlock();
                    Wallet.Gain( "coin", rewardCoin * 2, "dailyreward_video" );
                    Wallet.Save();

                    var today = System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
                    PlayerPrefs.SetString(DAILY_KEY, today);
                    PlayerPrefs.Save();

                    Scene.ClosePopup( "DailyRewardPopup" );
                } );
            }
            else
            {
                isAnimation = false;
                Scene.Unlock();
                Scene.ShowPopup("NetworkErrorPopup");
            }
        });
    }
    

    /// <summary>
    /// Flies a pooled coin trail along a curve from start to goal, 5 units nearer in z, then
    /// returns it to the pool, runs _OnComplete (which pays the prize) and refreshes the coin text.
    /// </summary>
    private void ClaimAnimation( Action _OnComplete )
    {
        var trail = BMPool.GetItem( "CoinTrail" );
        trail.transform.position = new Vector3( coinStartTrans.position.x
                                              , coinStartTrans.position.y
                                              , coinStartTrans.position.z - 5f );
        trail.transform.localScale = Vector3.one;
        trail.transform.localEulerAngles = Vector3.zero;

        // The tween starts from the trail's current position. The first point lies 1 unit left of
        // the start and 2 units above it, bowing the curve before it reaches the goal. Every point
        // keeps the same z offset of 5.
        Vector3[] points = new Vector3[]
        {
            new Vector3( coinStartTrans.position.x - 1f
                       , coinStartTrans.position.y + 2f
                       , coinGoalTrans.position.z - 5f ),
            new Vector3( coinGoalTrans.position.x
                       , coinGoalTrans.position.y
                       , coinGoalTrans.position.z - 5f ),
        };
        var tween1Parms = new TweenParms().Prop( "position", new PlugVector3Path( points, false, PathType.Curved ) )
                                                .OnComplete( () =>
                                                            {
                                                                BMPool.Abandon( trail );

                                                                if( _OnComplete != null )
                                                                {
                                                                    _OnComplete();
                                                                }
                                                                // The coin text is refreshed after _OnComplete, so
                                                                // the label reflects coins paid in that callback.
                                                                PlaySceneHandler.UpdateCoin(textCoin);
                                                            } );
        HOTween.To( trail.transform, 1f, tween1Parms );
    }
}
