using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens: the main menu, the round and the end screen.
/// </summary>
public class UIHandler : MonoBehaviour
{
    public GameObject menuPanel;
    public GameObject gamePanel;
    public GameObject endPanel;
    public Text scoreText;
    public Text endScoreText;
    public Text bestScoreText;

    private GameManagerV2 Manager
    {
        get { return GetComponent<GameManagerV2>(); }
    }

    /// <summary>
    /// The main menu, after sign-in and when going back from the end screen.
    /// </summary>
    public void PostAuthenticateStart()
    {
        // Esc from a loss can come before the end screen; it must not show over the menu later.
        StopAllCoroutines();
        menuPanel.SetActive(true);
        gamePanel.SetActive(false);
        endPanel.SetActive(false);
        GooglePlayIntegration.Instance.startScreenGlobal.text = GooglePlayIntegration.globalBestScore.ToString();
        GooglePlayIntegration.Instance.startScreenBestName.text = GooglePlayIntegration.bestName;
        // Refresh shows "Offline Mode" or the leaderboard button.
        GooglePlayIntegration.Instance.StartCoroutine("Refresh");
        AdManager.Instance.ShowBanner();
        AudioHandler.handler.PlayBGM();
    }

    /// <summary>
    /// Called by the Play button, and by Try Again through GameManagerV2.RestartGame.
    /// </summary>
    public void StartOnClick()
    {
        MenuSoundPlay();
        menuPanel.SetActive(false);
        endPanel.SetActive(false);
        gamePanel.SetActive(true);
        Background.instance.ResetColor();
        Manager.StartGame();
        UpdateScore();
        AudioHandler.handler.PlayBGM();
    }

    public void UpdateScore()
    {
        scoreText.text = Manager.Score.ToString();
    }

    /// <summary>
    /// At a loss: the death sound at once, the end screen after delay seconds of game time.
    /// </summary>
    public void ShowUI(float delay)
    {
        AudioHandler.handler.PlayDeath();
        AudioHandler.handler.PauseBGM();
        if (Manager.Score > GooglePlayIntegration.bestScore)
        {
            GooglePlayIntegration.bestScore = Manager.Score;
            GooglePlayIntegration.SendNewScore(Manager.Score);
        }
        // Brings the cached best scores up to date before the end screen shows them.
        GooglePlayIntegration.Instance.GetLeaderboardData("Refresh");
        StartCoroutine(ShowEndScreen(delay));
    }

    private IEnumerator ShowEndScreen(float delay)
    {
        yield return new WaitForSeconds(delay);
        endPanel.SetActive(true);
        endScoreText.text = Manager.Score.ToString();
        bestScoreText.text = GooglePlayIntegration.bestScore.ToString();
        GooglePlayIntegration.Instance.endScreenBlobal.text = GooglePlayIntegration.globalBestScore.ToString();
        AdManager.Instance.ShowBanner();
    }

    public void MenuSoundPlay()
    {
        AudioHandler.handler.PlayMenuClick();
    }
}
