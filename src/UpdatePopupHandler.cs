/*
 * Shows a popup after an update that grants a fixed coin reward and flies a pooled coin sprite
 * from a start point to the coin counter before closing. Entering the popup stores the current
 * update number in PlayerPrefs. IsShowUpdatePopup compares that stored number with UPDATE_NUMBER,
 * so the popup is offered again only when the constant is raised. The claim and escape handlers
 * share the isAnimation flag, so a tap during the one-second flight grants nothing more. The close
 * button closes without granting coins.
 */
using PriveLio;
using TMPro;
using tk2dRuntime.TileMap;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class UpdatePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
  [SerializeField]
  private Camera cam;

  [SerializeField]
  private GameObject curtain;

  [SerializeField]
  private TextMeshPro textCoin;

  [SerializeField]
  private Transform coinGoalTrans;

  [SerializeField]
  private Transform coinStartTrans;

  [SerializeField]
  private TextMeshPro textCoinReward;

  [SerializeField]
  private TextMeshPro desc1;


  /// <summary>
  /// Raising this above the value stored under UPDATE_KEY makes IsShowUpdatePopup return true
  /// again; a stored 18 gives true and a stored 19 gives false.
  /// </summary>
  private const int UPDATE_NUMBER = 19;
  private const string UPDATE_KEY = "UPDATE_KEY";

  /// <summary>
  /// Set when a reward is granted and cleared in the tween's completion callback, so it guards
  /// OnEscape and OnClickClaim against paying twice.
  /// </summary>
  private bool isAnimation;
  private int rewardCoin = 1000;

  public UpdatePopupHandler()
  {
  }

  public void DoDataExchange()
  {
  }

  public void OnEnterPopup(object param)
  {
    isAnimation = false;

    PlaySceneHandler.UpdateCoin(textCoin);
    BMSoundHelper.Play("popup");
    textCoinReward.text = string.Format("{0}", rewardCoin);

    desc1.text = Singleton<LocalizationManager>.Instance.GetString("update_c2");

    // The number is recorded on entry rather than on claim, so closing without claiming still
    // hides the popup until UPDATE_NUMBER is raised.
    UpdateKeyNumber(); // 업데이트 팝업을 보여줬다
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("popup");
  }

  public static void UpdateKeyNumber()
  {
    PlayerPrefs.SetInt(UPDATE_KEY, UPDATE_NUMBER);
    PlayerPrefs.Save();
  }

  public static bool IsShowUpdatePopup()
  {
    // A missing key reads as 0, so a fresh install with UPDATE_NUMBER 19 sees the popup.
    int lastNumber = PlayerPrefs.GetInt(UPDATE_KEY, 0);
    if(UPDATE_NUMBER > lastNumber)
    {
      return true;
    }
    return false;
  }
  #region OnClick
  private void OnEscape()
  {
    if (isAnimation)
      return;

    isAnimation = true;

    // Escape grants the same reward as the claim button, while OnClickClose only closes.
    Wallet.Gain("coin", rewardCoin, "updatereward");
    Wallet.Save();

    GameObject go = BMPool.GetItem("CoinTrail");

    go.transform.position = new Vector3(coinStartTrans.position.x, coinStartTrans.position.y, coinStartTrans.position.z - 5f);
    go.transform.localScale = Vector3.one;
    go.transform.localEulerAngles = Vector3.zero;

    // The first waypoint, 1 left of and 2 above the start, bends the curved path upward before it
    // ends at the goal; both points use the goal's z minus 5.
    Vector3[] wayPoints = new Vector3[] { new Vector3(coinStartTrans.position.x - 1f, coinStartTrans.position.y + 2f, coinGoalTrans.position.z - 5f), new Vector3(coinGoalTrans.position.x, coinGoalTrans.position.y, coinGoalTrans.position.z - 5f) };
    // Completion returns the coin to the pool and clears the guard before closing, so the popup
    // stays open for the full one-second flight.
    TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(wayPoints, false, PathType.Curved)).OnComplete(() => {
      BMPool.Abandon(go);
      isAnimation = false;
      Scene.ClosePopup("UpdatePopup");
    });
    HOTween.To(go.transform, 1f, parms);
  }

  private void OnClickClose()
  {
    BMSoundHelper.Play("btn_click");
    Scene.ClosePopup("UpdatePopup");
  }

  private void OnClickClaim()
  {
    if (isAnimation)
      return;

    isAnimation = true;

    BMSoundHelper.Play("btn_click"); // 소리
    Wallet.Gain("coin", rewardCoin, "updatereward");
    Wallet.Save();

    GameObject go = BMPool.GetItem("CoinTrail");

    go.transform.position = new Vector3(coinStartTrans.position.x, coinStartTrans.position.y, coinStartTrans.position.z - 5f);
    go.transform.localScale = Vector3.one;
    go.transform.localEulerAngles = Vector3.zero;

    Vector3[] wayPoints = new Vector3[] { new Vector3(coinStartTrans.position.x - 1f, coinStartTrans.position.y + 2f, coinGoalTrans.position.z - 5f), new Vector3(coinGoalTrans.position.x, coinGoalTrans.position.y, coinGoalTrans.position.z - 5f) };
    TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(wayPoints, false, PathType.Curved)).OnComplete(() => {
      BMPool.Abandon(go);
      isAnimation = false;
      Scene.ClosePopup("UpdatePopup");
    });
    HOTween.To(go.transform, 1f, parms);
  }
  #endregion

}
