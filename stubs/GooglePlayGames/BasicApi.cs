// Stand-in for Google Play Games plugin for Unity (GPGS 0.10.x), namespace GooglePlayGames.BasicApi: the
// client configuration and the leaderboard query types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>Where saved-game data is read from.</summary>
    public enum DataSource
    {
        ReadNetworkOnly
    }

    public enum LeaderboardCollection
    {
        Public
    }

    public enum LeaderboardStart
    {
        PlayerCentered
    }

    public enum LeaderboardTimeSpan
    {
        AllTime
    }

    /// <summary>The answer of PlayGamesPlatform.LoadScores. Scores is never null; PlayerScore is null when the player has no score on the board.</summary>
    public class LeaderboardScoreData
    {
        readonly bool m_Valid;
        readonly IScore m_PlayerScore;
        readonly IScore[] m_Scores;

        internal LeaderboardScoreData(bool valid, IScore playerScore, IScore[] scores)
        {
            m_Valid = valid;
            m_PlayerScore = playerScore;
            m_Scores = scores ?? new IScore[0];
        }

        public bool Valid { get { return m_Valid; } }
        public IScore PlayerScore { get { return m_PlayerScore; } }
        public IScore[] Scores { get { return m_Scores; } }
    }

    /// <summary>How the platform is set up; saved games work only if the configuration enables them.</summary>
    public struct PlayGamesClientConfiguration
    {
        internal bool m_SavedGamesEnabled;

        public class Builder
        {
            bool m_SavedGamesEnabled;

            public Builder()
            {
            }

            public Builder EnableSavedGames()
            {
                m_SavedGamesEnabled = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                PlayGamesClientConfiguration c = new PlayGamesClientConfiguration();
                c.m_SavedGamesEnabled = m_SavedGamesEnabled;
                return c;
            }
        }
    }
}
