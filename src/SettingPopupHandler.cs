/*
 * Runs the settings popup: it mirrors the sound and push preferences into toggle buttons, shows
 * the one panel the caller chose, and closes with a result string the opener acts on. The sound
 * toggles flip BMSoundHelper flags directly. The push toggle stores its state in PlayerPrefs and
 * registers or removes local notifications to match.
 */
using PriveLio;
using Holoville.HOTween;
using TMPro;
using UnityEngine;

public class SettingPopupHandler : MonoBehaviour, IPopupWnd
{
#pragma warning disable 0649

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private TextMeshPro textCoin;
    [SerializeField]
    private GameObject[] settings;
    [SerializeField]
    private tk2dUIToggleButton[] sfx;
    [SerializeField]
    private tk2dUIToggleButton[] bgm;
    [SerializeField]
    private tk2dUIToggleButton push;
    [SerializeField]
    private tk2dUIItem home;

    [SerializeField]
    private tk2dUIItem[] googleplay;

#pragma warning restore 0649


    /// <summary>
    /// Passed as the popup parameter; its integer value is the index of the panel shown, so PLAY
    /// shows settings[0] and OTHER shows settings[1].
    /// </summary>
    public enum STATE
    {
        PLAY,
        OTHER
    }

    /// <summary>
    /// Syncs the toggles to stored state on every opening and resets the button positions; SET_PUSH
    /// counts as on when the key is missing, since it defaults to 1.
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < sfx.Length; i++)
        {
            sfx[i].IsOn = BMSoundHelper.EnableSFX;
        }

        for (int i = 0; i < bgm.Length; i++)
        {
            bgm[i].IsOn = BMSoundHelper.EnableBGM;
        }

        push.IsOn = PlayerPrefs.GetInt("SET_PUSH", 1) == 1 ? true : false;

        for (int i = 0; i < sfx.Length; i++)
        {
            sfx[i].transform.localPosition = new Vector3(-1.84f, 3.5f, -0.1f);
        }

        for (int i = 0; i < bgm.Length; i++)
        {
            bgm[i].transform.localPosition = new Vector3(2.04f, 3.5f, -0.1f);
        }

        home.transform.localPosition = new Vector3(5.87f, 3.5f, -0.1f);
        push.transform.localPosition = new Vector3(5.87f, 3.5f, -0.1f);

        for (int i = 0; i < googleplay.Length; i++)
        {
            googleplay[i].gameObject.SetActive(true);
            googleplay[i].transform.localPosition = new Vector3(-5.87f, 3.5f, -0.1f);
        }
    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup");

        PlaySceneHandler.UpdateCoin(textCoin);

        Init();

        // param must be a boxed STATE or int; every panel whose index differs is hidden, and a
        // value with no matching index hides them all.
        for (int i = 0; i < settings.Length; i++)
        {
            settings[i].SetActive(i == (int)param);
        }
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup");
    }

    private void OnClickSFX()
    {
        BMSoundHelper.Play("btn_click");
        BMSoundHelper.EnableSFX = !BMSoundHelper.EnableSFX;
    }

    private void OnClickBGM()
    {
        BMSoundHelper.Play("btn_click");
        BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;

        // Turning music back on restarts the looping bgm_play track unless it is already playing.
        if (BMSoundHelper.EnableBGM == true && BMSoundHelper.IsPlaying("bgm_play") == false)
        {
            BMSoundHelper.PlayBGM("bgm_play", 0, true);
        }
    }

    private void OnClickPUSH()
    {
        BMSoundHelper.Play("btn_click");

        // Flips the stored flag and keeps scheduled notifications in step: off removes them all,
        // while on registers the daily and inactive-user ones. Save writes the preference straight
        // away.
        int on = PlayerPrefs.GetInt("SET_PUSH", 1);
        if (on == 1)
        {
            PlayerPrefs.SetInt("SET_PUSH", 0);
            LocalPushNotification.RemoveAllPush();
        }
        else
        {
            PlayerPrefs.SetInt("SET_PUSH", 1);
            LocalPushNotification.RegisterDailyPush();
            LocalPushNotification.RegisterInActiveUserPush();
        }
        PlayerPrefs.Save();
    }

    private void OnClickHome()
    {
        BMSoundHelper.Play("btn_click");
        // main and package are result strings for the opener; the result popup forwards main as
        // its own close result.
        Scene.ClosePopup("SettingPopup", "main");
    }

    private void OnClickHowToPlay()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("HowToPlayPopup");
    }

    private void OnClickChangeLevel()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("SettingPopup", "package");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("SettingPopup");
    }

    private void OnClickRate()
    {
        BMSoundHelper.Play("btn_click");
        PriveLio.Store.UncleBill.OpenStore(null, true);
    }

    private void OnClickContact()
    {
        BMSoundHelper.Play("btn_click");
        BMCommon.Share.SendFeedback();
    }

    void OnEscape()
    {
        // Escape closes with no result and no click sound.
        Scene.ClosePopup("SettingPopup");
    }

    private void OnClickGDPR()
    {
        BMSoundHelper.Play("btn_click");
        BMCommon.Share.ShowPrivacyPolicyNotice();
    }

    private void OnClickGooglePlay()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("GooglePlayPopup");
    }
}
