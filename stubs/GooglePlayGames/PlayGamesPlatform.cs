// Stand-in for Google Play Games plugin for Unity (GPGS 0.10.x), namespace GooglePlayGames: the platform
// that Social.Active becomes once activated. Sign-in signs in a local player (named by the environment
// variable GPGS_PLAYER_NAME, else "Player"); saved games, leaderboard scores and achievements are kept in
// GooglePlayGames.json under Application.persistentDataPath (PlayGamesStore). Callbacks run at once and fail
// when no player is signed in; the Show*UI calls log a line.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_Instance;
        static bool s_DebugLogEnabled;

        PlayGamesClientConfiguration m_Configuration;
        readonly LocalPlayer m_LocalUser;
        readonly SavedGameClient m_SavedGame;

        static PlayGamesPlatform()
        {
            Engine.AddResetHook(ResetState);
        }

        static void ResetState()
        {
            s_Instance = null;
            s_DebugLogEnabled = false;
        }

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            m_Configuration = configuration;
            m_LocalUser = new LocalPlayer();
            m_SavedGame = new SavedGameClient(this);
        }

        /// <summary>Whether the plugin logs its debug lines (here: the store file's path on each write).</summary>
        public static bool DebugLogEnabled { get { return s_DebugLogEnabled; } set { s_DebugLogEnabled = value; } }

        /// <summary>Sets the configuration of the platform (made now if it does not exist yet).</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_Instance == null)
            {
                s_Instance = new PlayGamesPlatform(configuration);
            }
            else
            {
                s_Instance.m_Configuration = configuration;
            }
            Debug.Log("GooglePlayGames: initialized (saved games " + (configuration.m_SavedGamesEnabled ? "enabled" : "disabled") + ")");
        }

        /// <summary>The platform; made with the default configuration (no saved games) if InitializeInstance was not called.</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new PlayGamesPlatform(new PlayGamesClientConfiguration());
                }
                return s_Instance;
            }
        }

        /// <summary>Makes the platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform p = Instance;
            Social.Active = p;
            Debug.Log("GooglePlayGames: activated as Social.Active");
            return p;
        }

        public ILocalUser localUser { get { return m_LocalUser; } }

        public ISavedGameClient SavedGame { get { return m_SavedGame; } }

        internal bool IsSignedIn { get { return m_LocalUser.authenticated; } }

        internal string PlayerName { get { return m_LocalUser.userName; } }

        internal bool SavedGamesEnabled { get { return m_Configuration.m_SavedGamesEnabled; } }

        public void SignOut()
        {
            if (m_LocalUser.authenticated)
            {
                Debug.Log("GooglePlayGames: " + m_LocalUser.userName + " signed out");
            }
            m_LocalUser.SignOut();
        }

        /// <summary>Keeps the player's best score on the board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = false;
            if (!IsSignedIn)
            {
                Debug.Log("GooglePlayGames: score " + score + " for " + board + " not reported: no player is signed in");
            }
            else
            {
                try
                {
                    long best = PlayGamesStore.ReportScore(PlayerName, board, score);
                    Debug.Log("GooglePlayGames: score " + score + " reported to " + board + " (best " + best + ")");
                    ok = true;
                }
                catch (IOException e)
                {
                    Debug.LogWarning("GooglePlayGames: score for " + board + " not kept: " + e.Message);
                }
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        /// <summary>Keeps the achievement's progress; 100 unlocks it.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = false;
            if (!IsSignedIn)
            {
                Debug.Log("GooglePlayGames: progress of " + achievementID + " not reported: no player is signed in");
            }
            else
            {
                try
                {
                    double kept = PlayGamesStore.ReportProgress(PlayerName, achievementID, progress);
                    Debug.Log("GooglePlayGames: achievement " + achievementID + (kept >= 100.0 ? " unlocked" : " at " + kept + "%"));
                    ok = true;
                }
                catch (IOException e)
                {
                    Debug.LogWarning("GooglePlayGames: progress of " + achievementID + " not kept: " + e.Message);
                }
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        /// <summary>Reads the board back: the signed-in player is its only player. Not valid when no player is signed in.</summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            LeaderboardScoreData data;
            if (!IsSignedIn)
            {
                Debug.Log("GooglePlayGames: scores of " + leaderboardId + " not loaded: no player is signed in");
                data = new LeaderboardScoreData(false, null, new IScore[0]);
            }
            else
            {
                long? value = PlayGamesStore.Score(PlayerName, leaderboardId);
                IScore mine = value.HasValue ? new PlayerScore(leaderboardId, m_LocalUser.id, value.Value, 1) : null;
                IScore[] scores = mine != null && rowCount > 0 ? new IScore[] { mine } : new IScore[0];
                Debug.Log("GooglePlayGames: scores of " + leaderboardId + " loaded (" + (value.HasValue ? "player's score " + value.Value : "no score yet") + ")");
                data = new LeaderboardScoreData(true, mine, scores);
            }
            if (callback != null)
            {
                callback(data);
            }
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("GooglePlayGames: leaderboards UI shown (all leaderboards)" + (IsSignedIn ? "" : ": no player is signed in"));
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("GooglePlayGames: leaderboard UI shown (" + leaderboardId + ")" + (IsSignedIn ? "" : ": no player is signed in"));
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("GooglePlayGames: achievements UI shown" + (IsSignedIn ? "" : ": no player is signed in"));
        }

        /// <summary>The local player: signs in at once.</summary>
        sealed class LocalPlayer : ILocalUser
        {
            bool m_Authenticated;
            string m_Name = "";

            public bool authenticated { get { return m_Authenticated; } }

            /// <summary>The signed-in player's name: GPGS_PLAYER_NAME (read at sign-in) if set, else "Player"; empty when signed out.</summary>
            public string userName { get { return m_Name; } }

            public string id { get { return m_Authenticated ? "local:" + m_Name : ""; } }

            public void Authenticate(Action<bool> callback)
            {
                if (!m_Authenticated)
                {
                    string n = Environment.GetEnvironmentVariable("GPGS_PLAYER_NAME");
                    m_Name = string.IsNullOrEmpty(n) ? "Player" : n;
                    m_Authenticated = true;
                    Debug.Log("GooglePlayGames: signed in as " + m_Name);
                }
                if (callback != null)
                {
                    callback(true);
                }
            }

            internal void SignOut()
            {
                m_Authenticated = false;
                m_Name = "";
            }
        }

        /// <summary>A player's score on a board.</summary>
        sealed class PlayerScore : IScore
        {
            readonly string m_Board;
            readonly string m_User;
            readonly long m_Value;
            readonly int m_Rank;

            internal PlayerScore(string board, string user, long value, int rank)
            {
                m_Board = board;
                m_User = user;
                m_Value = value;
                m_Rank = rank;
            }

            public long value { get { return m_Value; } }
            public string userID { get { return m_User; } }
            public string leaderboardID { get { return m_Board; } }
            public int rank { get { return m_Rank; } }
        }
    }
}
