// Stand-in for Google Play Games plugin for Unity (GPGS 0.10.x), namespace GooglePlayGames.BasicApi.SavedGame:
// Google Play's cloud saves. Here a save lives in GooglePlayGames.json under Application.persistentDataPath
// (see PlayGamesStore), per signed-in player, so it survives a restart.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Only UseLongestPlaytime is defined here, while the plugin's enum has further strategies,
    /// such as UseOriginal and UseMostRecentlySaved.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError,
        BadInputError,
        InternalError
    }

    public enum SelectUIStatus
    {
        SavedGameSelected,
        UserClosedUI,
        AuthenticationError
    }

    /// <summary>
    /// Only Description and Filename are declared here, while the plugin's interface also has
    /// IsOpen, TotalTimePlayed and LastModifiedTimestamp, among others.
    /// </summary>
    public interface ISavedGameMetadata
    {
        string Description { get; }
        string Filename { get; }
    }

    /// <summary>What a commit changes in a save's metadata.</summary>
    public struct SavedGameMetadataUpdate
    {
        internal string m_Description;
        internal TimeSpan? m_PlayedTime;

        /// <summary>
        /// The plugin's builder can also set a PNG cover image, which this one cannot; it carries
        /// only a description and a played time.
        /// </summary>
        public struct Builder
        {
            string m_Description;
            TimeSpan? m_PlayedTime;

            public Builder WithUpdatedDescription(string description)
            {
                Builder b = this;
                b.m_Description = description;
                return b;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                Builder b = this;
                b.m_PlayedTime = newPlayedTime;
                return b;
            }

            public SavedGameMetadataUpdate Build()
            {
                SavedGameMetadataUpdate u = new SavedGameMetadataUpdate();
                u.m_Description = m_Description;
                u.m_PlayedTime = m_PlayedTime;
                return u;
            }
        }
    }

    /// <summary>
    /// Only four of the plugin's saved-game calls are declared here, so calls such as
    /// FetchAllSavedGames and Delete are absent.
    /// </summary>
    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    /// <summary>A save as the client hands it out: open (from OpenWith...) or only listed (from the selection UI).</summary>
    internal sealed class SavedGameMetadata : ISavedGameMetadata
    {
        internal readonly string m_Filename;
        internal readonly string m_Description;
        internal readonly TimeSpan m_PlayedTime;
        internal readonly bool m_IsOpen;

        internal SavedGameMetadata(string filename, string description, TimeSpan playedTime, bool isOpen)
        {
            m_Filename = filename;
            m_Description = description ?? "";
            m_PlayedTime = playedTime;
            m_IsOpen = isOpen;
        }

        public string Description { get { return m_Description; } }
        public string Filename { get { return m_Filename; } }

        public override string ToString()
        {
            return "SavedGame '" + m_Filename + "' (" + m_Description + ", played " + m_PlayedTime + ")";
        }
    }

    /// <summary>The saved-game client of PlayGamesPlatform. Callbacks run at once; they fail when no player is signed in.</summary>
    internal sealed class SavedGameClient : ISavedGameClient
    {
        readonly PlayGamesPlatform m_Platform;

        internal SavedGameClient(PlayGamesPlatform platform)
        {
            m_Platform = platform;
        }

        // Null if the request may go on, else the status it fails with (logged).
        SavedGameRequestStatus? Refuse(string what)
        {
            if (!m_Platform.IsSignedIn)
            {
                Debug.Log("GooglePlayGames: " + what + " failed: no player is signed in");
                return SavedGameRequestStatus.AuthenticationError;
            }
            if (!m_Platform.SavedGamesEnabled)
            {
                Debug.Log("GooglePlayGames: " + what + " failed: saved games are not enabled in the client configuration");
                return SavedGameRequestStatus.BadInputError;
            }
            return null;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus? refused = Refuse("opening saved game '" + filename + "'");
            if (refused == null && string.IsNullOrEmpty(filename))
            {
                Debug.Log("GooglePlayGames: opening a saved game failed: no file name");
                refused = SavedGameRequestStatus.BadInputError;
            }
            if (refused != null)
            {
                callback(refused.Value, null);
                return;
            }
            // The source and resolutionStrategy arguments are ignored, because the store keeps
            // exactly one copy of each save, so no conflict ever arises to resolve.
            PlayGamesStore.SaveRecord record = PlayGamesStore.FindSave(m_Platform.PlayerName, filename);
            SavedGameMetadata metadata;
            if (record == null)
            {
                metadata = new SavedGameMetadata(filename, "", TimeSpan.Zero, true);
                Debug.Log("GooglePlayGames: saved game '" + filename + "' opened (new, empty)");
            }
            else
            {
                metadata = new SavedGameMetadata(filename, record.Description, TimeSpan.FromMilliseconds(record.PlayedTimeMs), true);
                Debug.Log("GooglePlayGames: saved game '" + filename + "' opened (" + (record.Data == null ? 0 : record.Data.Length) + " bytes, \"" + record.Description + "\")");
            }
            callback(SavedGameRequestStatus.Success, metadata);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameMetadata open = metadata as SavedGameMetadata;
            string name = open == null ? "?" : open.m_Filename;
            SavedGameRequestStatus? refused = Refuse("reading saved game '" + name + "'");
            if (refused == null && (open == null || !open.m_IsOpen))
            {
                Debug.Log("GooglePlayGames: reading a saved game failed: it was not opened");
                refused = SavedGameRequestStatus.BadInputError;
            }
            if (refused != null)
            {
                completedCallback(refused.Value, null);
                return;
            }
            PlayGamesStore.SaveRecord record = PlayGamesStore.FindSave(m_Platform.PlayerName, open.m_Filename);
            byte[] data = record == null || record.Data == null ? new byte[0] : (byte[])record.Data.Clone();
            Debug.Log("GooglePlayGames: saved game '" + open.m_Filename + "' read (" + data.Length + " bytes)");
            completedCallback(SavedGameRequestStatus.Success, data);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameMetadata open = metadata as SavedGameMetadata;
            string name = open == null ? "?" : open.m_Filename;
            SavedGameRequestStatus? refused = Refuse("writing saved game '" + name + "'");
            if (refused == null && (open == null || !open.m_IsOpen || updatedBinaryData == null))
            {
                Debug.Log("GooglePlayGames: writing a saved game failed: " + (updatedBinaryData == null ? "no data" : "it was not opened"));
                refused = SavedGameRequestStatus.BadInputError;
            }
            if (refused != null)
            {
                callback(refused.Value, null);
                return;
            }
            PlayGamesStore.SaveRecord record = PlayGamesStore.CommitSave(m_Platform.PlayerName, open.m_Filename,
                updateForMetadata.m_Description, updateForMetadata.m_PlayedTime, updatedBinaryData);
            if (record == null)
            {
                callback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            Debug.Log("GooglePlayGames: saved game '" + open.m_Filename + "' written (" + updatedBinaryData.Length + " bytes, \"" + record.Description + "\", played "
                + TimeSpan.FromMilliseconds(record.PlayedTimeMs) + ")");
            callback(SavedGameRequestStatus.Success, new SavedGameMetadata(open.m_Filename, record.Description, TimeSpan.FromMilliseconds(record.PlayedTimeMs), true));
        }

        /// <summary>The player picks the first save listed (the latest written); with none, the player closes the UI.</summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            // The maxDisplayedSavedGames, showCreateSaveUI and showDeleteSaveUI arguments are
            // ignored, since no selection screen is drawn and the choice is made in code.
            if (!m_Platform.IsSignedIn)
            {
                Debug.Log("GooglePlayGames: saved games UI \"" + uiTitle + "\" not shown: no player is signed in");
                callback(SelectUIStatus.AuthenticationError, null);
                return;
            }
            PlayGamesStore.SaveRecord first = PlayGamesStore.LatestSave(m_Platform.PlayerName);
            if (first == null)
            {
                Debug.Log("GooglePlayGames: saved games UI \"" + uiTitle + "\" shown: no saved game, the player closes it");
                callback(SelectUIStatus.UserClosedUI, null);
                return;
            }
            Debug.Log("GooglePlayGames: saved games UI \"" + uiTitle + "\" shown: the player picks '" + first.Filename + "'");
            callback(SelectUIStatus.SavedGameSelected, new SavedGameMetadata(first.Filename, first.Description, TimeSpan.FromMilliseconds(first.PlayedTimeMs), false));
        }
    }
}
