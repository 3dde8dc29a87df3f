// Stand-in only: what Google Play's servers keep for the Google Play Games stand-in (saved games,
// leaderboard scores and achievement progress, per player), in one JSON file, GooglePlayGames.json under
// Application.persistentDataPath, read on each call and written on each change so it survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace GooglePlayGames
{
    internal static class PlayGamesStore
    {
        internal const string FileName = "GooglePlayGames.json";

        internal sealed class SaveRecord
        {
            public string Filename { get; set; }
            public string Description { get; set; }
            public long PlayedTimeMs { get; set; }
            public long LastModifiedMs { get; set; }
            public byte[] Data { get; set; }
        }

        internal sealed class PlayerRecord
        {
            public Dictionary<string, SaveRecord> SavedGames { get; set; } = new Dictionary<string, SaveRecord>();
            public Dictionary<string, long> Leaderboards { get; set; } = new Dictionary<string, long>();
            public Dictionary<string, double> Achievements { get; set; } = new Dictionary<string, double>();
        }

        internal sealed class StoreFile
        {
            public Dictionary<string, PlayerRecord> Players { get; set; } = new Dictionary<string, PlayerRecord>();
        }

        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { WriteIndented = true };

        internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        static StoreFile Load()
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                return new StoreFile();
            }
            try
            {
                StoreFile f = JsonSerializer.Deserialize<StoreFile>(File.ReadAllText(path), s_Options);
                return f ?? new StoreFile();
            }
            catch (JsonException e)
            {
                Debug.LogWarning("GooglePlayGames: " + path + " is not readable (" + e.Message + "), starting from an empty store");
                return new StoreFile();
            }
        }

        static void Save(StoreFile f)
        {
            string path = FilePath;
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(f, s_Options));
            File.Move(tmp, path, true);
            if (PlayGamesPlatform.DebugLogEnabled)
            {
                Debug.Log("GooglePlayGames: store written to " + path);
            }
        }

        static PlayerRecord Player(StoreFile f, string player)
        {
            PlayerRecord p;
            if (!f.Players.TryGetValue(player, out p) || p == null)
            {
                p = new PlayerRecord();
                f.Players[player] = p;
            }
            if (p.SavedGames == null) p.SavedGames = new Dictionary<string, SaveRecord>();
            if (p.Leaderboards == null) p.Leaderboards = new Dictionary<string, long>();
            if (p.Achievements == null) p.Achievements = new Dictionary<string, double>();
            return p;
        }

        static long NowMs()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        internal static SaveRecord FindSave(string player, string filename)
        {
            SaveRecord r;
            return Player(Load(), player).SavedGames.TryGetValue(filename, out r) ? r : null;
        }

        /// <summary>The save written last, or null if the player has none.</summary>
        internal static SaveRecord LatestSave(string player)
        {
            SaveRecord best = null;
            foreach (SaveRecord r in Player(Load(), player).SavedGames.Values)
            {
                if (best == null || r.LastModifiedMs > best.LastModifiedMs)
                {
                    best = r;
                }
            }
            return best;
        }

        internal static SaveRecord CommitSave(string player, string filename, string description, TimeSpan? playedTime, byte[] data)
        {
            StoreFile f = Load();
            PlayerRecord p = Player(f, player);
            SaveRecord r;
            if (!p.SavedGames.TryGetValue(filename, out r) || r == null)
            {
                r = new SaveRecord { Filename = filename, Description = "" };
                p.SavedGames[filename] = r;
            }
            if (description != null)
            {
                r.Description = description;
            }
            if (playedTime.HasValue)
            {
                r.PlayedTimeMs = (long)playedTime.Value.TotalMilliseconds;
            }
            r.Data = (byte[])data.Clone();
            r.LastModifiedMs = NowMs();
            try
            {
                Save(f);
            }
            catch (IOException e)
            {
                Debug.LogWarning("GooglePlayGames: could not write " + FilePath + ": " + e.Message);
                return null;
            }
            return r;
        }

        /// <summary>
        /// Keeps the player's best score on the board; answers the best. A level's board (YOUR_LEADERBOARD_TRACK100_ID...) holds race
        /// times in ms, set "smaller is better" in the Play Console; the others keep the highest.
        /// </summary>
        internal static long ReportScore(string player, string board, long score)
        {
            StoreFile f = Load();
            PlayerRecord p = Player(f, player);
            long best;
            // Whether lower scores win is decided here from the board ID alone, where Google Play
            // takes the order set for each board in the Play Console. For example, an ID ending in
            // "TRACK100_ID" matches, so a report of 61000 against a kept 62500 replaces it, while
            // on a board whose ID does not match, the higher score is kept.
            bool times = System.Text.RegularExpressions.Regex.IsMatch(board, "(TRACK|STEEPLE|TRAIL|CASTLE|SPACE)[0-9]+_ID$");
            if (!p.Leaderboards.TryGetValue(board, out best) || (times ? score < best : score > best))
            {
                best = score;
                // A single all-time best is kept per player and board, while Google Play also
                // keeps daily and weekly bests.
                p.Leaderboards[board] = score;
                Save(f);
            }
            return best;
        }

        /// <summary>The player's score on the board, or null.</summary>
        internal static long? Score(string player, string board)
        {
            long v;
            return Player(Load(), player).Leaderboards.TryGetValue(board, out v) ? v : (long?)null;
        }

        /// <summary>Keeps the achievement's progress (it never goes down); answers the kept progress.</summary>
        internal static double ReportProgress(string player, string achievement, double progress)
        {
            StoreFile f = Load();
            PlayerRecord p = Player(f, player);
            double kept;
            if (!p.Achievements.TryGetValue(achievement, out kept) || progress > kept)
            {
                kept = Math.Min(progress, 100.0);
                p.Achievements[achievement] = kept;
                Save(f);
            }
            return kept;
        }
    }
}
