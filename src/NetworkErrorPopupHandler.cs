/*
 * Shows a network error notice that closes from its close button or escape, playing the popup
 * sound as it opens and closes. The package clear popup opens it when a reward video fails.
 */
using UnityEngine;
using TMPro;
using Data;

public class NetworkErrorPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    void Init()
    {

    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup");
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
        Scene.ClosePopup("NetworkErrorPopup");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("NetworkErrorPopup");
    }
}
