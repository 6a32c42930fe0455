/*
 * Asks whether to quit play, then closes itself either passing on the scene name it was opened
 * with or passing nothing.
 */
using UnityEngine;
using TMPro;
using Data;

public class PlayQuitPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    /// <summary>
    /// Taken from the popup parameter; stays null when that parameter is not a string.
    /// </summary>
    private string nextScene = null;

    void Init()
    {

    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        nextScene = param as string;
        BMSoundHelper.Play("popup");
        Init();
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }

    ////////////////////////////////////////////////////////////
    // button action
    ////////////////////////////////////////////////////////////
    private void OnClickYes()
    {
        BMSoundHelper.Play("btn_click");
        // Only Yes hands nextScene on to ClosePopup; No and escape close without it.
        Scene.ClosePopup("PlayQuitPopup", nextScene);
    }

    private void OnClickNo()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("PlayQuitPopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("PlayQuitPopup");
    }
}
