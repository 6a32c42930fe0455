/*
 * Shows the how-to-play pages in a tk2d scroll page, keeping the page counter, arrow brightness
 * and title in step with the current page. Each opening logs an analytics event with the current
 * pack and level and then returns to the first page. After that, OnUpdatePage refreshes the
 * navigation whenever the scroll page reports a page update.
 */
using UnityEngine;
using TMPro;
using Data;
using PriveLio;
using SPT;

public class HowToPlayPopupHandler : MonoBehaviour, IPopupWnd, IScrollPage, IHandlerBase
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;
    [SerializeField] private tk2dUIScrollPage scrollpage;
    [SerializeField] private tk2dSprite[] arrows;
    [SerializeField] private TextMeshPro pageInfo;
    [SerializeField] private TextMeshPro title;

    void Init()
    {

    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        // Indices are zero-based, so they are shifted by one and zero-padded: pack index 0 and
        // level index 4 give 01_05.
        var packIndex = DataContainer<Root>.Data.gameData.record.currentPackageIndex;
        var levelIndex = DataContainer<Root>.Data.gameData.record.currentLevelIndex;
        var packlevel = string.Format("{0:D2}_{1:D2}", packIndex + 1, levelIndex + 1);
        DWATTHelper.logEvent("HOWTOPLAYOPEN", packlevel);

        // Returns to the first page on every opening; UpdateNavi runs right after so the counter,
        // arrows and title match page 0.
        scrollpage.ChangePage(0, false);

        UpdateNavi();
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }

    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {

    }

    /// <summary>
    /// Called by the scroll page, so each page move, including those from the arrow buttons,
    /// refreshes the counter, arrows and title.
    /// </summary>
    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        UpdateNavi();
    }

    ////////////////////////////////////////////////////////////
    // button action
    ////////////////////////////////////////////////////////////
    private void OnEscape()
    {
        Scene.ClosePopup("HowToPlayPopup");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("HowToPlayPopup");
    }

    /// <summary>
    /// The arrows are only dimmed on the first and last pages, never disabled, so these handlers
    /// still run there.
    /// </summary>
    private void OnClickRight()
    {
        scrollpage.GoToNextPage();
    }

    private void OnClickLeft()
    {
        scrollpage.GoToPrevPage();
    }

    private void UpdateNavi()
    {
        // The popup sound plays on every navigation refresh, so it also serves as the page-turn
        // sound.
        BMSoundHelper.Play("popup");

        // Shown one-based: PageIndex 2 with 5 pages reads 3/5.
        pageInfo.text = string.Format("{0}/{1}", scrollpage.PageIndex + 1, scrollpage.PageCount);

        // The first and last pages dim the arrow that leads nowhere and set the title; middle pages
        // light both arrows and keep the title from the last edge page shown.
        if(scrollpage.PageIndex <= 0)
        {   
            // Dimmed arrows keep white RGB and drop alpha to 0.3.
            Color colorHalf = Color.white;
            colorHalf.a = 0.3f;

            arrows[1].color = colorHalf;
            arrows[0].color = Color.white;

            title.text = LocalizationManager.Instance.GetString("help_rule");
        }
        else if(scrollpage.PageIndex >= scrollpage.PageCount - 1)
        {
            Color colorHalf = Color.white;
            colorHalf.a = 0.3f;

            arrows[0].color = colorHalf;
            arrows[1].color = Color.white;

            title.text = LocalizationManager.Instance.GetString("help_hazard");
        }
        else
        {
            arrows[0].color = Color.white;
            arrows[1].color = Color.white;
        }
    }
}
