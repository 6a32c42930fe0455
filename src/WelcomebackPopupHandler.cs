/*
 * Grants a coin reward to players who return after a week or more away. IsPossibleWelcomeGift
 * checks the last gift time in PlayerPrefs and the platform's last-played time. AnimateCoin
 * records the gift time and plays a pooled coin that flies and pulses to the coin counter, and its
 * callback then closes the popup. The close, claim and escape handlers grant the same reward and
 * share the isClick guard, so only the first one pays.
 */
using PriveLio;
using TMPro;
using tk2dRuntime.TileMap;
using Holoville.HOTween;
using UnityEngine;
using System;
using System.Globalization;

public class WelcomebackPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
  [SerializeField]
  private Camera cam;

  [SerializeField]
  private GameObject curtain;

  [SerializeField]
  private TextMeshPro coinText;

  [SerializeField]
  private Transform startAni; // 코인 돈백이 출발하는 지점.

  [SerializeField]
  private Transform endAni; // 코인 돈백이 도착하는 지점.

  /// <summary>
  /// Set by the first close, claim or escape and reset only on entering the popup, so each showing
  /// pays at most once.
  /// </summary>
  private bool isClick;

  private int rewardCoin = 1500;
  private const string KEY = "WELCOMEBACK_KEY";

  public WelcomebackPopupHandler()
  {
  }

  public void DoDataExchange()
  {
  }

  public void OnEnterPopup(object param)
  {
    isClick = false;
    PlaySceneHandler.UpdateCoin(coinText);
  }

  public void OnLeavePopup()
  {

  }

  /// <summary>
  /// The last gift must be at least 24 hours old and the last play at least 7 days old; last played
  /// 6 days 23 hours ago gives Days 6 and returns false.
  /// </summary>
  public static bool IsPossibleWelcomeGift()
  {
    DateTime now = DateTime.Now; // 현재 시간
    if (PlayerPrefs.HasKey(KEY))
    {
      DateTime lastGiftTime = DateTime.Parse(PlayerPrefs.GetString(KEY), CultureInfo.InvariantCulture);
      TimeSpan span = now - lastGiftTime;
      if (span.Days <= 0)
        return false;
    }

    TimeSpan timeGap = now - Context.BMPlatform.lastPlayed;
    if (timeGap.Days >= 7)
    {
      return true;
    }
    return false;
  }

  private void AnimateCoin(Action onComplete)
  {
    float duration = 0.7f;
    GameObject go = null;
    // The completion lambda captures the variable go, so it sees the pooled object assigned below.
    Sequence mySequence = new Sequence(new SequenceParms().OnComplete(() =>
    {
      if (onComplete != null)
        onComplete();
      BMPool.Abandon(go);
    }));

    // The gift time is saved when the animation starts, so closing early still blocks another gift
    // within a day.
    PlayerPrefs.SetString(KEY, DateTime.Now.ToString(CultureInfo.InvariantCulture));
    PlayerPrefs.Save();

    go = BMPool.GetItem("CoinTrail");
    go.transform.position = startAni.position;
    // Setting local z after the world position keeps the x and y from startAni but fixes depth at
    // -20 in the parent's space, while the goal uses -20 in world space.
    go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -20f);
    go.transform.localScale = Vector3.one;

    Vector3 goalWorld = new Vector3(endAni.position.x, endAni.position.y, -20f);
    TweenParms parms = new TweenParms().Prop("position", goalWorld);
    mySequence.Insert(0f, HOTween.To(go.transform, duration, parms));

    // The coin grows to 2.5 times its size over the first 0.35 seconds and shrinks back over the
    // last 0.35 while it moves for 0.7 seconds. A 0.3-second pause then comes before the
    // completion callback.
    parms = new TweenParms().Prop("localScale", Vector3.one * 2.5f);
    mySequence.Insert(0f, HOTween.To(go.transform, duration * 0.5f, parms));
    parms = new TweenParms().Prop("localScale", Vector3.one);
    mySequence.Insert(duration * 0.5f, HOTween.To(go.transform, duration * 0.5f, parms));

    mySequence.AppendInterval(0.3f);

    BMSoundHelper.Play("coin_add");
    mySequence.Play();
  }
  #region OnClick
  private void OnClickClose()
  {
    if (isClick)
      return;

    isClick = true;
    BMSoundHelper.Play("btn_click");
    Wallet.Gain("coin", rewardCoin, "welcomeback");
    Wallet.Save();

    AnimateCoin(() =>
   {
     Scene.ClosePopup("WelcomebackPopup");
   });
  }

  private void OnClickClaim()
  {
    if (isClick)
      return;

    isClick = true;
    BMSoundHelper.Play("btn_click");
    Wallet.Gain("coin", rewardCoin, "welcomeback");
    Wallet.Save();

    AnimateCoin(() =>
   {
     Scene.ClosePopup("WelcomebackPopup");
   });
  }

  private void OnEscape()
  {
    if (isClick)
      return;

    isClick = true;

    Wallet.Gain("coin", rewardCoin, "welcomeback");
    Wallet.Save();

    AnimateCoin(() =>
    {
      Scene.ClosePopup("WelcomebackPopup");
    });
  }

  #endregion
}
