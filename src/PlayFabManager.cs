/*
 * Keeps one instance per scene. TryPostHighScore sends the score manager's score as the statistic,
 * and Update waits for the public m_PostGameKillersFinished flag to ask once for the top
 * m_LeaderboardSize entries. The answers come back through callbacks: a leaderboard result fills
 * the panel's text, and any error is only logged.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

// Posts the high score at the end of a level and shows the leaderboard once the post-game killers are shown.
public class PlayFabManager : MonoBehaviour
{
    public static PlayFabManager instance;

    public bool m_PostGameKillersFinished;

    [SerializeField] string m_StatisticName;
    [SerializeField] int m_LeaderboardSize;
    [SerializeField] GameObject m_LeaderboardPanel;
    [SerializeField] Text m_LeaderboardText;

    bool m_LeaderboardRequested;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (m_PostGameKillersFinished && !m_LeaderboardRequested)
        {
            // The flag is set before sending, so later frames never ask again, even when this
            // request fails.
            m_LeaderboardRequested = true;
            var request = new GetLeaderboardRequest { StatisticName = m_StatisticName, StartPosition = 0, MaxResultsCount = m_LeaderboardSize };
            PlayFabClientAPI.GetLeaderboard(request, OnLeaderboardGet, OnError);
        }
    }

    public void TryPostHighScore()
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Debug.Log("Not logged in, the high score is not posted");
            return;
        }
        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = m_StatisticName, Value = (int)PublicVars.instance.Score.Score } }
        };
        PlayFabClientAPI.UpdatePlayerStatistics(request, result => Debug.Log("High score posted"), OnError);
    }

    void OnLeaderboardGet(GetLeaderboardResult result)
    {
        m_LeaderboardPanel.SetActive(true);
        m_LeaderboardText.text = string.Empty;
        foreach (PlayerLeaderboardEntry entry in result.Leaderboard)
        {
            // Positions start at 0, so the first entry reads "1. " followed by the player's id and
            // value.
            m_LeaderboardText.text += (entry.Position + 1) + ". " + entry.PlayFabId + " " + entry.StatValue + "\n";
        }
    }

    void OnError(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
    }
}
