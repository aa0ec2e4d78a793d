/*
 * Connects to Google Play Games at startup and caches leaderboard data in static fields for other
 * code. Awake activates the platform and authenticates. On success, GetLeaderboardData loads the
 * all-time leaderboard, stores the top score, the player's best and the top player's name, then
 * starts the coroutine whose name it was given. On failure, WaitAndStart shows a message before
 * handing control to UIHandler.PostAuthenticateStart. connected records whether the last load
 * succeeded, and Refresh uses it to switch the start screen between online and offline layouts.
 */
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Assertions;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GooglePlayIntegration : MonoBehaviour
{

    #region SerializedFields

    public Text startScreenGlobal;
    public Text endScreenBlobal;
    public Text loadingText;
    public Text startScreenBestName;
    public GameObject ldbrdBtn;
    public UIHandler uiHandler;

    #endregion

    #region PrivateFields

    public static bool connected;
    public static long bestScore;
    public static long globalBestScore;
    public static string bestName;
    public static GooglePlayIntegration Instance;

    #endregion

    #region UnityFunctions

    private void Awake()
    {
        // Reconnect calls Awake again, which reassigns Instance and repeats activation and
        // authentication.
        Instance = this;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                GetLeaderboardData("FirstLoad");
            }
            else
            {
                loadingText.text = "Failed to connect to Google Play Services.";
                StartCoroutine("WaitAndStart");
            }
        });
    }

    private IEnumerator WaitAndStart()
    {
        // The one-second pause keeps the failure message on screen before the menu starts.
        yield return new WaitForSeconds(1.0f);
        loadingText.enabled = false;
        uiHandler.PostAuthenticateStart();
        
    }

    /// <summary>
    /// connected is set before the load callback starts this coroutine, so it tells whether the first
    /// load succeeded.
    /// </summary>
    private IEnumerator FirstLoad()
    {
        if (!connected)
        {
            loadingText.text = "Failed to load scores.";
            yield return new WaitForSeconds(1.0f);
        }
        loadingText.enabled = false;
        uiHandler.PostAuthenticateStart();
    }

    private IEnumerator Refresh()
    {
        if (!connected)
        {
            startScreenGlobal.text = "Offline Mode ";
            startScreenGlobal.fontSize = 35;
            startScreenBestName.text = string.Empty;
            // Offline, the leaderboard button is hidden and the name line is cleared.
            ldbrdBtn.SetActive(false);
        }
        else
        {
            ldbrdBtn.SetActive(true);
            startScreenGlobal.fontSize = 53;
        }
        yield return new WaitForSeconds(1.0f);

    }
    #endregion

    #region GooglePlayFunctions

    /// <summary>
    /// callback names a coroutine on this component. Every outcome starts it exactly once: after
    /// the name lookup when scores exist, at once when the board is empty, and at once on failure.
    /// </summary>
    public void GetLeaderboardData(string callback)
    {
        loadingText.text = "Loading Scores";
        ILeaderboard lb = PlayGamesPlatform.Instance.CreateLeaderboard();
        lb.id = "YOUR_LEADERBOARD_ID";
        lb.timeScope = TimeScope.AllTime;
        lb.LoadScores(ok =>
        {
            if (ok)
            {
                connected = true;
                var globalScore = lb.scores;
                // An empty board leaves globalBestScore and bestName at their earlier values.
                if (globalScore != null && globalScore.Length > 0)
                {
                    globalBestScore = globalScore[0].value;
                    // A player who never reported a score has none here, and keeps the cached best.
                    if (lb.localUserScore != null)
                        bestScore = lb.localUserScore.value;
                    // A second asynchronous lookup turns the top entry's userID into a display
                    // name; the callback waits for it.
                    Social.LoadUsers(new[] { (globalScore[0].userID) },
                        profiles =>
                        {
                            bestName = profiles[0].userName;
                            StartCoroutine(callback);
                        });
                }
                else
                    StartCoroutine(callback);
            }
            else
            {
                connected = false;
                StartCoroutine(callback);
            }

  

        });
    }

    public void Reconnect()
    {
        Awake();
    }

    public static bool SendNewScore(long score)
    {
        var sent = false;
        Social.ReportScore(score, "YOUR_LEADERBOARD_ID", s => sent = s);
        return sent;
    }

    public static void ShowLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }

    public static void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    #endregion

}
