/*
 * Drives the Google Play popup: a sign in/out button plus achievement and leaderboard buttons,
 * whose sprites and fonts switch between an active set and a greyed set. The click handlers call
 * Context.SocialPlatformBase to authenticate when needed. They lock the scene until the callback
 * arrives, then refresh the buttons. The static Report methods can be called without the popup
 * open; each walks one quest category and passes quests recorded in PlayerPrefs to ReportProgress,
 * which remembers successful reports so each achievement is sent once. ReportLeaderboard posts the
 * cleared-level count as a score.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using PriveLio;
using SPT;

public class GooglePlayPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    [SerializeField] private tk2dSprite signIcon;
    [SerializeField] private tk2dSprite achievementIcon;
    [SerializeField] private tk2dSprite leaderboardIcon;

    [SerializeField] private tk2dSprite signBg;
    [SerializeField] private tk2dSprite achievementBg;
    [SerializeField] private tk2dSprite leaderboardBg;

    [SerializeField] private TextMeshPro signText;
    [SerializeField] private TextMeshPro achievementText;
    [SerializeField] private TextMeshPro leaderboardText;

    [SerializeField] private TMP_FontAsset green;
    [SerializeField] private TMP_FontAsset gray;
    [SerializeField] private TMP_FontAsset blue;

    private static System.Action<bool> OnAuthCallback = null;
	
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        // Buttons are refreshed on every opening so they reflect sign-in changes made since the
        // popup was last shown.
        SetButtons();
    }

    public void OnLeavePopup()
    {

    }

    /// <summary>
    /// The display follows network reachability and Unity's Social.localUser, while the click
    /// handlers branch on Context.SocialPlatformBase.Authenticated instead.
    /// </summary>
    private void SetButtons()
    {
        // Being offline counts as signed out even with a session, so with no network the sign
        // button offers sign-in and the other two buttons are grey.
        if(Application.internetReachability != NetworkReachability.NotReachable && Social.localUser.authenticated)
        {
            // Signed-in look: achievement and leaderboard buttons green, sign button blue with the
            // sign-out label.
            achievementIcon.SetSprite("games_achievements_green");
            leaderboardIcon.SetSprite("games_leaderboards_green");

            signBg.SetSprite("btn_blue_m");
            achievementBg.SetSprite("btn_green_m");
            leaderboardBg.SetSprite("btn_green_m");

            signText.font = blue;
            signText.text = LocalizationManager.Instance.GetString("googleplay_signout");
            // UpdateFontAsset follows each font swap so the TextMeshPro component applies the
            // newly assigned asset.
            signText.UpdateFontAsset();

            achievementText.font = green;
            achievementText.UpdateFontAsset();

            leaderboardText.font = green;
            leaderboardText.UpdateFontAsset();
        }
        else
        {
            // Signed-out look: achievement and leaderboard buttons grey, sign button green with
            // the sign-in label; the achievement and leaderboard texts change font only, never
            // wording.
            achievementIcon.SetSprite("games_achievements_grey");
            leaderboardIcon.SetSprite("games_leaderboards_grey");

            signBg.SetSprite("btn_green_m");
            achievementBg.SetSprite("btn_grey_m");
            leaderboardBg.SetSprite("btn_grey_m");

            signText.font = green;
            signText.text = LocalizationManager.Instance.GetString("googleplay_signin");
            signText.UpdateFontAsset();

            achievementText.font = gray;
            achievementText.UpdateFontAsset();

            leaderboardText.font = gray;
            leaderboardText.UpdateFontAsset();
        }
    }

    private void OnEscape()
    {
        Scene.ClosePopup("GooglePlayPopup");
    }

    ////////////////////////////////////////////////////////////
    // button action
    ////////////////////////////////////////////////////////////
    private void OnClickClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("GooglePlayPopup");
    }

    private void OnClickSign()
    {
        BMSoundHelper.Play("btn_click");

        // With no network the click ends after the sound, and the buttons are not refreshed.
        if(Application.internetReachability == NetworkReachability.NotReachable)
            return;

        if(Context.SocialPlatformBase.Authenticated == false)
        {
            // The scene stays locked until the authenticate callback runs; that callback refreshes
            // the buttons and unlocks whether or not sign-in succeeded.
            Scene.Lock();
            Context.SocialPlatformBase.Authenticate((success) =>
            {
                SetButtons();
                Scene.Unlock();
            });
        }
        else
        {
            // Signing out takes no callback here, so the buttons are refreshed right away.
            Context.SocialPlatformBase.UnAuthenticate();
            SetButtons();
        }
    }

    /// <summary>
    /// There is no reachability check here; when signed out, the click doubles as a sign-in and
    /// opens achievements only if that sign-in succeeds.
    /// </summary>
    private void OnClickAchievement()
    {
        BMSoundHelper.Play("btn_click");

        if(Context.SocialPlatformBase.Authenticated)
        {
            Context.SocialPlatformBase.ShowAchievementsUI();
        }
        else
        {
            Scene.Lock();

            Context.SocialPlatformBase.Authenticate((success) =>
                {
                    // On failure no UI is shown, but the buttons are still refreshed and the scene
                    // unlocked.
                    if(success)
                    {
                        Context.SocialPlatformBase.ShowAchievementsUI();
                    }

                    SetButtons();
                    Scene.Unlock();
                });
        }
    }

    /// <summary>
    /// Same flow as OnClickAchievement, ending in the leaderboard UI instead.
    /// </summary>
    private void OnClickLeaderBoard()
    {
        BMSoundHelper.Play("btn_click");

        if(Context.SocialPlatformBase.Authenticated)
        {
            Context.SocialPlatformBase.ShowLeaderboardUI();
        }
        else
        {
            Scene.Lock();

            Context.SocialPlatformBase.Authenticate((success) =>
                {
                    if(success)
                    {
                        Context.SocialPlatformBase.ShowLeaderboardUI();
                    }

                    SetButtons();
                    Scene.Unlock();
                });
        }
    }

    /// <summary>
    /// Reports an achievement as fully complete (100 percent). The PlayerPrefs flag "is_achieved_"
    /// + key, e.g. is_achieved_abc for key abc, is read before sending and set only when the report
    /// succeeds.
    /// </summary>
    private static void ReportProgress(string key)
    {
        string achievedKey = "is_achieved_" + key;

        // A missing flag reads as 0, so achievements never reported are sent; a failed report
        // leaves the flag at 0 and the next call tries again.
        if(PlayerPrefs.GetInt( achievedKey, 0) == 0)
        {
            // key is the quest's googlegameskey; GetSocialKey maps it to the identifier handed to
            // SocialInfoReporter.
            SocialInfoReporter.ReportProgress(100f, Context.SocialPlatformBase.GetSocialKey(key), (success) =>
                {
                    if(success)
                    {
                        PlayerPrefs.SetInt(achievedKey, 1);
                        // Written to storage immediately so the flag is not lost if the app ends
                        // before a later save.
                        PlayerPrefs.Save();
                    }
                });
        }
    }

    /// <summary>
    /// Returns at once when signed out, so nothing is sent and no flag set; a call after sign-in
    /// reports every linked quest finished in the meantime.
    /// </summary>
    public static void ReportVisitQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "visitday";

        // The list is looked up by the category constant, but each PlayerPrefs key below is built
        // from the quest's own category field.
        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            // Quests without a googlegameskey have no linked achievement and are skipped.
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            // A quest is reported once its PlayerPrefs key exists, whatever value it holds:
            // category visitday and number 3 give quest_visitday_3.
            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk as ReportVisitQuest, over the combo category.
    /// </summary>
    public static void ReportComboQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "combo";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over combobonus; achievements already reported are filtered inside ReportProgress,
    /// so repeated calls send nothing new for them.
    /// </summary>
    public static void ReportComboBonusQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "combobonus";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over misscardcount.
    /// </summary>
    public static void ReportMissCardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "misscardcount";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over gainstar.
    /// </summary>
    public static void ReportGainStarQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "gainstar";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over playcount.
    /// </summary>
    public static void ReportPlayCountQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "playcount";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over clearlevel.
    /// </summary>
    public static void ReportClearLevelQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "clearlevel";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    public static void ReportRemoveBarrierCardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        // The removedevicecount category strings contain a space and a parenthesised suffix, and
        // must match the key in QuestManager.Instance.Quests character for character.
        const string category = "removedevicecount (seaweed)";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    public static void ReportRemoveFishnCrabCardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        // The ampersand is part of the category key and must stay exactly as written.
        const string category = "removedevicecount (fish&crab)";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over the random variant of removedevicecount.
    /// </summary>
    public static void ReportRemoveRandomCardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "removedevicecount (random)";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over the move variant of removedevicecount.
    /// </summary>
    public static void ReportRemoveMoveCardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "removedevicecount (move)";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over the moss2 variant of removedevicecount.
    /// </summary>
    public static void ReportRemoveMoss2CardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "removedevicecount (moss2)";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over the moss3 variant of removedevicecount.
    /// </summary>
    public static void ReportRemoveMoss3CardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "removedevicecount (moss3)";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Same walk over the curtain variant of removedevicecount.
    /// </summary>
    public static void ReportRemoveCurtainCardQuest()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        const string category = "removedevicecount (curtain)";

        List<QuestData> datas = QuestManager.Instance.Quests[category];
        for(int i = 0; i < datas.Count; ++i)
        {
            if(string.IsNullOrEmpty(datas[i].googlegameskey))
                continue;

            string key = string.Format("quest_{0}_{1}", datas[i].category, datas[i].number);
            if(PlayerPrefs.HasKey(key))
            {
                ReportProgress(datas[i].googlegameskey);
            }
        }
    }

    /// <summary>
    /// Posts Director.levelClearCount as the score on every call; unlike ReportProgress there is no
    /// once-only flag, and the result is ignored.
    /// </summary>
    public static void ReportLeaderboard()
    {
        if(Context.SocialPlatformBase.Authenticated == false)
            return;

        int score = Director.levelClearCount;
        const string key = "com.privelio.go.solitaireparadisetripeaks.clearedlevel";
        // Goes straight to Unity's Social.ReportScore rather than SocialInfoReporter, after
        // mapping the fixed key through GetSocialKey.
        Social.ReportScore(score, Context.SocialPlatformBase.GetSocialKey(key), (bool success) =>
            {

            });
    }
}
