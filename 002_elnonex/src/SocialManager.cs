/*
 * Wraps Unity's Social API with Google Play Games sign-in, friend loading and achievement
 * reporting. The constructor subscribes this instance's handlers to two static events and
 * schedules Authenticate half a second later through the timer service. Authenticate either
 * reloads friends when already signed in, or checks the AutoLogin preference, activates the Play
 * Games platform and starts sign-in. A successful sign-in raises onAuthenticated, which stores
 * AutoLogin as 1 and loads friends, then runs AuthenticateCallback. Achievements are sent both to
 * the game's own HTTP endpoint and to the active social platform.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// iOS 에서는 이미 Native에서 GameCenter로그인을 완료하였으나 GooglePlayGamesLogin이 Unity상에서는 자동으로 Authenticate를 실행하기에 할경우 자동로그인을 연기시킨다.
/// 
/// </summary>
public class SocialManager
{
    /// <summary>
    /// PlayerPrefs key: Authenticate writes 0 before each sign-in attempt and on failure, and
    /// OnAuthenticated writes 1; a stored 0 stops non-forced sign-in.
    /// </summary>
    public const string AUTO_LOGIN   = "AutoLogin";

    /// <summary>
    /// Static, so it is shared by every SocialManager; each constructor adds its own handler, and
    /// two live instances would each run on one sign-in.
    /// </summary>
    public static System.Action onAuthenticated = null;     //AutoLogin == 1
    public static System.Action onFriendsLoaded = null;

    /// <summary>
    /// Set only by OnFriendsLoaded and cleared at the start of every Authenticate call.
    /// </summary>
    bool m_bFriendsLoaded = false;

    public System.Action AuthenticateCallback = null;
    /// <summary>
    /// Set when a friends load starts and cleared only in OnFriendsLoaded, which runs only when the
    /// load succeeds.
    /// </summary>
    internal bool m_bLoadingFriends = false;

    public SocialManager()
    {
        RiDebug.LogFormat("Active social platform is: {0}", Social.Active.ToString());

        onAuthenticated += OnAuthenticated;
        onFriendsLoaded += OnFriendsLoaded;

        // Sign-in is deferred 0.5 seconds through the TimerManager service rather than run inside
        // the constructor.
        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(0.5f, (ELNONEX.Timer timer) =>
            {
                Authenticate();
            }, null, false);

        
    }

    public bool IsAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public bool IsFriendsLoaded()
    {
        return m_bFriendsLoaded;
    }

    public string GetUserName()
    {
        return Social.localUser.userName;
    }

    public string GetUserId()
    {
        return Social.localUser.id;
    }

    public int GetUserHash()
    {
        return Social.localUser.GetHashCode();
    }

    public Texture2D GetUserImage()
    {
        return Social.localUser.image;
    }

    public bool IsUnderage()
    {
        return Social.localUser.underage;
    }

    public IUserProfile[] GetFriends()
    {
        return Social.localUser.friends;
    }

    /// <summary>
    /// Removes the handlers the constructor added to the static events.
    /// </summary>
    void OnDestroy()
    {
        onAuthenticated -= OnAuthenticated;
        onFriendsLoaded -= OnFriendsLoaded;
    }


    public bool IsLoggedToGameCenter()
    {
        if (Social.localUser.authenticated == false) return false;

        // Compares the active platform's string form, so after Play Games is activated this
        // returns false even when signed in.
        return Social.Active.ToString().Contains("GameCenter");
    }


    #region Authentication
    //
    public void Authenticate(bool force = false)
    {
        // Already signed in: only friends are fetched again. Otherwise sign-in is skipped when
        // force is false and AutoLogin is stored as 0; when the key is missing, as on first run,
        // sign-in proceeds.
        m_bFriendsLoaded = false;
        //
        if (Social.localUser.authenticated)
        {
            RiDebug.Log("SocialManager.Authenticate() Already authenticated");
            // Authentication successful
            // Only fetch the friends again 
            LoadFriends();

            return;
        }

        // 강제 실행이 아니고 자동로그인을 바라지 않으면 중단합니다.
        if (force == false && PlayerPrefs.HasKey(AUTO_LOGIN) && PlayerPrefs.GetInt(AUTO_LOGIN) == 0)
        {
            RiDebug.Log("not authenticating with social, they have already seen it");
            return;
        }

        // Writing 0 before the attempt means that unless OnAuthenticated later stores 1, the next
        // non-forced call returns early. For example: first launch, no key, sign-in fails, later
        // launches skip it until Authenticate(true) is called.
        PlayerPrefs.SetInt(AUTO_LOGIN, 0);

        RiDebug.Log("SocialManager.Authenticate()");

        // A default configuration is built and Play Games is made the active Social platform on
        // every attempt that reaches this point.
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder()
        .Build();
        PlayGamesPlatform.InitializeInstance(configuration);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            // On success the static event runs first, storing the preference and loading friends,
            // and the instance callback runs after it.
            RiDebug.Log("SocialManager.Authenticate() " + success);
            if (success)
            {
                if(onAuthenticated != null) onAuthenticated();
                if (AuthenticateCallback != null) AuthenticateCallback();
            }
            else
            {
                // Authentication failed
                 PlayerPrefs.SetInt(AUTO_LOGIN, 0);
                // Failure leaves AutoLogin at 0, so later automatic attempts are suppressed.
                PlayerPrefs.Save();
            }
        });
    }

    void OnAuthenticated()
    {
         // Storing 1 lets the next non-forced Authenticate attempt sign-in again.
         PlayerPrefs.SetInt(AUTO_LOGIN, 1);
        PlayerPrefs.Save();

        string tStr = "Username: " + Social.localUser.userName + "\n" +
                      "User ID: " + Social.localUser.id+ "\n" +
                      "User Hash: " + Social.localUser.GetHashCode() + "\n" +
                      "IsUnderage: " + Social.localUser.underage
                        ;
        RiDebug.Log(tStr);

        LoadFriends();
    }

    public void SignOut()
    {
        if (Social.localUser.authenticated == false) return;

        // Signs out through the Play Games instance directly, not through Social.
        PlayGamesPlatform.Instance.SignOut();
    }
    #endregion


    #region FRIENDS
    void LoadFriends()
    {
        RiDebug.Log("SocialManager.LoadFriends()");


        m_bLoadingFriends = true;

        // Only a successful load raises onFriendsLoaded; a failed load is only logged.
        Social.localUser.LoadFriends((bool success) =>
        {
            RiDebug.Log("SocialManager.LoadFriends() " + success);

            if (success)
            {
                if (onFriendsLoaded != null) onFriendsLoaded();
            }            
        });
    }

    void OnFriendsLoaded()
    {
        m_bFriendsLoaded = true;
        m_bLoadingFriends = false;

        for (int i = 0; i < Social.localUser.friends.Length; i++)
        {
            RiDebug.Log("- Friend: " + Social.localUser.friends[i].ToString());
        }
    }
    #endregion




    #region Achievements
    /// <summary>
    /// Only the six practice modes listed report an achievement, each at 100, which
    /// Social.ReportProgress treats as completed; other modes do nothing.
    /// </summary>
    public void OnPracticeModeCompleted(ELNONEX.GameMode gameMode)
    {
        if (IsAuthenticated() == false) return;

        switch (gameMode)
        {
            case ELNONEX.GameMode.Practice_HitBall:
                ReportProgress("YOUR_ACHIEVEMENT_ID_HIT_BALL", 100);
                break;
            case ELNONEX.GameMode.Practice_HitBallWithBoost:
                ReportProgress("YOUR_ACHIEVEMENT_ID_HIT_BALL_WITH_BOOST", 100);
                break;
            case ELNONEX.GameMode.Practice_HitBallWithBrake:
                ReportProgress("YOUR_ACHIEVEMENT_ID_HIT_BALL_WITH_BRAKE", 100);
                break;
            case ELNONEX.GameMode.Practice_HitBallWithJump:
                ReportProgress("YOUR_ACHIEVEMENT_ID_HIT_BALL_WITH_JUMP", 100);
                break;
            case ELNONEX.GameMode.Practice_Goalie:
                ReportProgress("YOUR_ACHIEVEMENT_ID_GOALIE", 100);
                break;
            case ELNONEX.GameMode.Practice_Shooting:
                ReportProgress("YOUR_ACHIEVEMENT_ID_SHOOTING", 100);
                break;
            default:
                break;
        }
        
    }

    public void OnTrainingFtueCompleted(ELNONEX.GameMode gameMode)
    {
    }
    private void ReportProgress(string achievementName, double progress)
    {
        // Repeats the sign-in check because this method can be reached without going through
        // OnPracticeModeCompleted.
        if (IsAuthenticated() == false) return;

        // The unlock is sent to the game's HTTP endpoint before, and independently of, the social
        // platform report.
        ELNONEX.HTTPRequests.AchievementUnlockRequest.Send(new System.Collections.Generic.List<string> { achievementName });

        // Processes the Social API.
        Social.ReportProgress(achievementName, progress, OnReportProgressFinished);

    }

    /// <summary>
    /// Only logs the result; a failed report is not retried.
    /// </summary>
    void OnReportProgressFinished(bool success)
    {
        // handle success or failure
        if (success)
            RiDebug.Log("Report achievement progress successed.");
        else
            RiDebug.Log("Report achievement progress failed.");
    }

    public void ShowAchievements()
    {
        // Does nothing when not signed in, so no UI is shown.
        if (Social.localUser.authenticated == false) return;

        Social.Active.ShowAchievementsUI();
    }

    #endregion

    
}
