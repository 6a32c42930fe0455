/*
 * Confirms whether to quit the application and shows the current coin count on entry. Yes calls
 * Application.Quit, while No and the Android back key close the popup. The settings button opens
 * the settings popup with `STATE.OTHER` while this popup stays open.
 */
using UnityEngine;
using UnityEngine.UI;

using SeltaVex;

public class QuitPopupHandler : MonoBehaviour, IPopupWnd
{
    #region Variables
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private TMPro.TextMeshPro textCoin;
    #endregion
    
    #region Methods
    private void Init()
    {

    }
    #endregion

    #region Callbacks
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup");

        Init();

        PlaySceneHandler.UpdateCoin(this.textCoin);
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }

    /// <summary>
    /// 확인 (게임 종료)
    /// </summary>
    void OnClickYes()
    {
        BMSoundHelper.Play("btn_click");

        // Ends the application process. On platforms where this call has no effect, the popup
        // simply remains open.
        Application.Quit();
    }

    /// <summary>
    /// 취소 (창 닫힘)
    /// </summary>
    void OnClickNo()
    {
        BMSoundHelper.Play("btn_click");

        Scene.ClosePopup(WindowType.QuitPopup.ToString());
    }

    /// <summary>
    /// 안드로이드 전용.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup(WindowType.QuitPopup.ToString());
    }

    void OnClickSetting()
    {
        BMSoundHelper.Play("btn_click");

        // The settings popup opens on top without closing this one.
        Scene.ShowPopup(WindowType.SettingPopup.ToString(), SettingPopupHandler.STATE.OTHER);
    }
    #endregion
}
