/*
 * Stand-in for the PlayFab client SDK (a game's server and sign-in service, not rebuilt): an
 * in-memory service with the calls the game makes. Accounts by custom ID, each player's highest
 * statistic, a leaderboard by value. As the real client, it answers on a later frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;
        /// <summary>
        /// The report here is the message alone; the real SDK's report also prefixes the API
        /// endpoint and appends any error details.
        /// </summary>
        public string GenerateErrorReport() { return ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        static readonly Dictionary<string, string> s_Accounts = new Dictionary<string, string>();
        static readonly Dictionary<string, Dictionary<string, int>> s_Statistics = new Dictionary<string, Dictionary<string, int>>();
        static readonly Queue<Action> s_Answers = new Queue<Action>();
        static string s_LoggedIn;
        static Answerer s_Answerer;

        // The host's side: while false, the service can't be reached and every call fails.
        public static bool Reachable = true;

        public static bool IsClientLoggedIn() { return s_LoggedIn != null; }

        public static void ForgetAllCredentials()
        {
            s_LoggedIn = null;
            s_Answers.Clear();
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(errorCallback, () =>
            {
                bool created = false;
                if (!s_Accounts.ContainsKey(request.CustomId))
                {
                    if (request.CreateAccount != true) return "User not found";
                    s_Accounts[request.CustomId] = (s_Accounts.Count + 1).ToString("X16");
                    created = true;
                }
                // The login takes effect while the call is made, so IsClientLoggedIn is already
                // true before the result callback runs. The real client is logged in only once the
                // server's answer arrives.
                s_LoggedIn = s_Accounts[request.CustomId];
                var result = new LoginResult { PlayFabId = s_LoggedIn, NewlyCreated = created };
                s_Answers.Enqueue(() => resultCallback(result));
                return null;
            });
        }

        // Keeps each player's highest value.
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(errorCallback, () =>
            {
                if (s_LoggedIn == null) return "Must be logged in to call this method";
                foreach (StatisticUpdate update in request.Statistics)
                {
                    if (!s_Statistics.ContainsKey(update.StatisticName)) s_Statistics[update.StatisticName] = new Dictionary<string, int>();
                    Dictionary<string, int> values = s_Statistics[update.StatisticName];
                    values[s_LoggedIn] = values.TryGetValue(s_LoggedIn, out int old) ? Math.Max(old, update.Value) : update.Value;
                }
                s_Answers.Enqueue(() => resultCallback(new UpdatePlayerStatisticsResult()));
                return null;
            });
        }

        // Players by value, highest first.
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer(errorCallback, () =>
            {
                if (s_LoggedIn == null) return "Must be logged in to call this method";
                s_Statistics.TryGetValue(request.StatisticName, out Dictionary<string, int> values);
                var entries = (values ?? new Dictionary<string, int>()).OrderByDescending(p => p.Value).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 100)
                    .Select((p, i) => new PlayerLeaderboardEntry { Position = request.StartPosition + i, PlayFabId = p.Key, StatValue = p.Value }).ToList();
                s_Answers.Enqueue(() => resultCallback(new GetLeaderboardResult { Leaderboard = entries }));
                return null;
            });
        }

        // Runs the call now and hands its answer (or its error) to the caller on the next frame.
        static void Answer(Action<PlayFabError> errorCallback, Func<string> call)
        {
            if (!s_Answerer)
            {
                s_Answerer = new GameObject("PlayFabAnswers").AddComponent<Answerer>();
                UnityEngine.Object.DontDestroyOnLoad(s_Answerer);
            }
            string error = Reachable ? call() : "Cannot reach the service";
            if (error != null) s_Answers.Enqueue(() => errorCallback(new PlayFabError { ErrorMessage = error }));
        }

        class Answerer : MonoBehaviour
        {
            void Update()
            {
                for (int n = s_Answers.Count; n > 0; n--) s_Answers.Dequeue()();
            }
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult { }

    public class GetLeaderboardRequest
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
    }

    public class PlayerLeaderboardEntry
    {
        public int Position;
        public string PlayFabId;
        public int StatValue;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }
}
