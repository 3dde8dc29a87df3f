// Stand-in for the data that the outside servers keep (the game's player database, the club
// accounts, Strava's athletes and uploads, the mailbox of the SMTP server): one in-memory store,
// shared by every stand-in in this program, thread-safe, that the tests read and clear.
// Everything read from here is a copy taken under the lock (a snapshot): changing it changes nothing.
using System.Text.Json.Nodes;

namespace Servers;

/// <summary>A player account on the game's server.</summary>
public sealed class UserRecord
{
    public int Id { get; init; }
    public string Pseudo { get; init; }
    public string Password { get; init; }
    /// <summary>The fields that the server answers at log-in (the script's names), without "pass".</summary>
    public JsonObject Data { get; init; }
    /// <summary>Every token given at log-in, oldest first; each stays valid.</summary>
    public IReadOnlyList<string> Tokens { get; init; }
}

/// <summary>A club (client) account on the club service.</summary>
public sealed class ClubRecord
{
    public int Id { get; init; }
    public string Mail { get; init; }
    public string Password { get; init; }
    /// <summary>The fields that the service answers at log-in, without "pass"; the licence fields are never granted.</summary>
    public JsonObject Data { get; init; }
    public IReadOnlyList<string> Tokens { get; init; }
}

/// <summary>An encrypted payload that the game's server received and decrypted.</summary>
public sealed class ReceivedPayload
{
    /// <summary>"settings" (PUT /api/users on players.example or tordalor.fr), "stats" (PUT /api/users on game-server.example) or "workout" (POST /api/workouts).</summary>
    public string Kind { get; init; }
    public string Host { get; init; }
    public string Method { get; init; }
    public string Path { get; init; }
    /// <summary>The user that the Authorization token names.</summary>
    public int UserId { get; init; }
    /// <summary>The decrypted JSON text, as the script wrote it.</summary>
    public string Json { get; init; }
    /// <summary>The "length" field of the envelope (the script's postData.Length).</summary>
    public int Length { get; init; }
    public DateTime ReceivedAt { get; init; }
    /// <summary>The decrypted JSON, parsed (a fresh copy at each read).</summary>
    public JsonObject Parsed => JsonNode.Parse(Json) as JsonObject;
}

/// <summary>An approval given by the Strava stand-in's /oauth/authorize.</summary>
public sealed class StravaAuthorization
{
    public string Code { get; init; }
    public string ClientId { get; init; }
    public string RedirectUri { get; init; }
    public string Scope { get; init; }
    public string State { get; init; }
    /// <summary>True once /oauth/token exchanged the code.</summary>
    public bool Used { get; init; }
    public DateTime At { get; init; }
}

/// <summary>A Strava access token.</summary>
public sealed class StravaToken
{
    public string AccessToken { get; init; }
    public string RefreshToken { get; init; }
    public long AthleteId { get; init; }
    public string Scope { get; init; }
    public DateTime ExpiresAt { get; init; }
}

/// <summary>A file uploaded to Strava's /api/v3/uploads.</summary>
public sealed class StravaUpload
{
    public long Id { get; init; }
    public long AthleteId { get; init; }
    public string AccessToken { get; init; }
    public string DataType { get; init; }
    public string ActivityType { get; init; }
    public string Name { get; init; }
    public string Description { get; init; }
    public string ExternalId { get; init; }
    /// <summary>The form field values as received (data_type, activity_type, name, description, ...).</summary>
    public IReadOnlyDictionary<string, string> Fields { get; init; }
    public string FileName { get; init; }
    public byte[] File { get; init; }
    /// <summary>Where the file was written.</summary>
    public string SavedPath { get; init; }
    public DateTime ReceivedAt { get; init; }
    /// <summary>False until the processing delay has passed.</summary>
    public bool Processed { get; init; }
    /// <summary>The activity made from a valid FIT file, once processed; else null.</summary>
    public long? ActivityId { get; init; }
    /// <summary>Why the file was refused, once processed; else null.</summary>
    public string Error { get; init; }
    public string Status { get; init; }
}

/// <summary>A file attached to a received mail.</summary>
public sealed class MailAttachment
{
    public string FileName { get; init; }
    public string ContentType { get; init; }
    public byte[] Content { get; init; }
    public string SavedPath { get; init; }
}

/// <summary>A mail that the SMTP stand-in accepted.</summary>
public sealed class ReceivedMail
{
    public int Id { get; init; }
    /// <summary>The account that authenticated (AUTH).</summary>
    public string AuthenticatedUser { get; init; }
    /// <summary>MAIL FROM.</summary>
    public string EnvelopeFrom { get; init; }
    /// <summary>RCPT TO, in order.</summary>
    public IReadOnlyList<string> EnvelopeTo { get; init; }
    /// <summary>The From header's addresses.</summary>
    public string From { get; init; }
    /// <summary>The To header's addresses.</summary>
    public IReadOnlyList<string> To { get; init; }
    public string Subject { get; init; }
    /// <summary>The text body (the HTML one when there is no text body).</summary>
    public string Body { get; init; }
    public IReadOnlyList<MailAttachment> Attachments { get; init; }
    /// <summary>The message as received (what the .eml file holds).</summary>
    public byte[] Raw { get; init; }
    public string EmlPath { get; init; }
    public DateTime ReceivedAt { get; init; }
}

/// <summary>
/// The stand-ins' memory. Start the servers with <see cref="Program.StartAsync"/>; call <see cref="Clear"/>
/// between tests. All members are thread-safe.
/// </summary>
public static class Store
{
    public const string DefaultVersion = "5.0";
    public const string DefaultComment = "Have a good workout with Arcade Fitness!";
    public const string DefaultStravaClientId = "YOUR_STRAVA_CLIENT_ID";
    public const string DefaultStravaClientSecret = "YOUR_STRAVA_CLIENT_SECRET";
    public const string DefaultMailUser = "workouts@fitness-games.example";
    public const string DefaultMailPassword = "YOUR_SMTP_PASSWORD";
    public const long DefaultStravaAthleteId = 1001;

    /// <summary>The key of the settings PUT (players.example, tordalor.fr), as PlayerManager and PlayerInGameManager use it.</summary>
    public const string PlayersKey = "YOUR_ENCRYPTION_KEY";
    /// <summary>The key of the stats PUT and the workouts (game-server.example), as DataBaseManager uses it.</summary>
    public const string StatsKey = "ENCRYPTION_KEY_PLACEHOLDER";

    internal static readonly object Gate = new object();

    // Game's server.
    static readonly List<UserData> s_users = new();
    static readonly Dictionary<string, int> s_userTokens = new(StringComparer.Ordinal);
    static readonly List<ReceivedPayload> s_payloads = new();
    static int s_nextUserId = 1;
    static int s_nextWorkoutId = 1;
    static string s_version = DefaultVersion;

    // Club service.
    static readonly List<ClubData> s_clubs = new();
    static readonly Dictionary<string, int> s_clubTokens = new(StringComparer.Ordinal);
    static int s_nextClubId = 1;
    static string s_comment = DefaultComment;

    // Strava.
    static readonly Dictionary<string, string> s_stravaApps = new(StringComparer.Ordinal) { [DefaultStravaClientId] = DefaultStravaClientSecret };
    static readonly List<StravaAuthorization> s_authorizations = new();
    static readonly List<StravaToken> s_stravaTokens = new();
    static readonly List<StravaUpload> s_uploads = new();
    static long s_nextUploadId = 1;
    static long s_nextActivityId = 1;
    static TimeSpan s_processingDelay = TimeSpan.FromSeconds(1);
    static bool s_denyAuthorization;

    // Mail.
    static readonly Dictionary<string, string> s_mailAccounts = new(StringComparer.OrdinalIgnoreCase) { [DefaultMailUser] = DefaultMailPassword };
    static readonly List<ReceivedMail> s_mails = new();
    static int s_nextMailId = 1;

    static readonly List<string> s_writtenPaths = new();
    static string s_dataFolder = Environment.GetEnvironmentVariable("GAME_SERVERS_DATA") is { Length: > 0 } d
        ? d : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-servers");

    internal sealed class UserData
    {
        public int Id;
        public string Pseudo;
        public string Password;
        public JsonObject Data;
        public readonly List<string> Tokens = new();
    }

    internal sealed class ClubData
    {
        public int Id;
        public string Mail;
        public string Password;
        public JsonObject Data;
        public readonly List<string> Tokens = new();
    }

    // ---------------------------------------------------------------- settings

    /// <summary>What https://tordalor.example/Arcade_Fitness_Version.txt answers ("5.0" unless set).</summary>
    public static string Version { get { lock (Gate) return s_version; } set { lock (Gate) s_version = value ?? DefaultVersion; } }

    /// <summary>The text of http://clientservice.example/commentaire-Arcade-Fitness.</summary>
    public static string Comment { get { lock (Gate) return s_comment; } set { lock (Gate) s_comment = value ?? ""; } }

    /// <summary>How long Strava takes to process an upload (1 s unless set; zero: at once).</summary>
    public static TimeSpan StravaProcessingDelay { get { lock (Gate) return s_processingDelay; } set { lock (Gate) s_processingDelay = value; } }

    /// <summary>When true, /oauth/authorize redirects with error=access_denied and no code (the player refused).</summary>
    public static bool StravaDenyAuthorization { get { lock (Gate) return s_denyAuthorization; } set { lock (Gate) s_denyAuthorization = value; } }

    /// <summary>Where mails (.eml and attachments, under mail/) and Strava uploads (under strava/) are written.
    /// $GAME_SERVERS_DATA, else &lt;temp&gt;/game-servers.</summary>
    public static string DataFolder { get { lock (Gate) return s_dataFolder; } set { lock (Gate) s_dataFolder = value; } }

    /// <summary>Registers a Strava application (client id and secret) besides the scripts' one.</summary>
    public static void AddStravaApp(string clientId, string clientSecret) { lock (Gate) s_stravaApps[clientId] = clientSecret; }

    /// <summary>Adds or changes an SMTP account (the scripts' one is there by default).</summary>
    public static void SetMailAccount(string user, string password) { lock (Gate) s_mailAccounts[user] = password; }

    /// <summary>
    /// Forgets everything received and every account, token and upload, deletes the files it wrote, and
    /// puts the settings back to their defaults (version, comment, Strava delay and approval, accounts).
    /// </summary>
    public static void Clear()
    {
        List<string> paths;
        lock (Gate)
        {
            s_users.Clear(); s_userTokens.Clear(); s_payloads.Clear();
            s_nextUserId = 1; s_nextWorkoutId = 1; s_version = DefaultVersion;
            s_clubs.Clear(); s_clubTokens.Clear(); s_nextClubId = 1; s_comment = DefaultComment;
            s_stravaApps.Clear(); s_stravaApps[DefaultStravaClientId] = DefaultStravaClientSecret;
            s_authorizations.Clear(); s_stravaTokens.Clear(); s_uploads.Clear();
            s_nextUploadId = 1; s_nextActivityId = 1;
            s_processingDelay = TimeSpan.FromSeconds(1); s_denyAuthorization = false;
            s_mailAccounts.Clear(); s_mailAccounts[DefaultMailUser] = DefaultMailPassword;
            s_mails.Clear(); s_nextMailId = 1;
            paths = new List<string>(s_writtenPaths);
            s_writtenPaths.Clear();
        }
        foreach (string p in paths)
        {
            try
            {
                if (File.Exists(p)) File.Delete(p);
                else if (Directory.Exists(p)) Directory.Delete(p, true);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }

    // ---------------------------------------------------------------- game's server: reading

    public static IReadOnlyList<UserRecord> Users { get { lock (Gate) return s_users.Select(Snapshot).ToList(); } }

    /// <summary>The user with that pseudo (case-insensitive), or null.</summary>
    public static UserRecord FindUser(string pseudo) { lock (Gate) { UserData u = FindUserData(pseudo); return u == null ? null : Snapshot(u); } }

    /// <summary>Every decrypted payload, in order of arrival.</summary>
    public static IReadOnlyList<ReceivedPayload> Received { get { lock (Gate) return s_payloads.ToList(); } }
    /// <summary>Settings PUTs (players.example, tordalor.fr; key "YOUR_ENCRYPTION_KEY").</summary>
    public static IReadOnlyList<ReceivedPayload> Settings => Received.Where(p => p.Kind == "settings").ToList();
    /// <summary>Stats PUTs (game-server.example; key "ENCRYPTION_KEY_PLACEHOLDER").</summary>
    public static IReadOnlyList<ReceivedPayload> Stats => Received.Where(p => p.Kind == "stats").ToList();
    /// <summary>Workout POSTs (game-server.example; key "ENCRYPTION_KEY_PLACEHOLDER").</summary>
    public static IReadOnlyList<ReceivedPayload> Workouts => Received.Where(p => p.Kind == "workout").ToList();

    // ---------------------------------------------------------------- game's server: seeding and serving

    /// <summary>Creates a user as POST /api/users would (for a test's setup). Returns null if the pseudo exists.</summary>
    public static UserRecord AddUser(string pseudo, string password, string mail = "", JsonObject fields = null)
    {
        JsonObject body = fields == null ? new JsonObject() : (JsonObject)fields.DeepClone();
        body["pseudo"] = pseudo;
        body["pass"] = password;
        body["mail"] = mail ?? "";
        lock (Gate) { UserData u = CreateUser(body); return u == null ? null : Snapshot(u); }
    }

    /// <summary>Sets fields of a user's record directly (for a test's setup), e.g. "strava_token".</summary>
    public static void SetUserFields(string pseudo, JsonObject fields)
    {
        lock (Gate)
        {
            UserData u = FindUserData(pseudo) ?? throw new ArgumentException("unknown user " + pseudo);
            foreach (KeyValuePair<string, JsonNode> kv in fields) u.Data[kv.Key] = kv.Value?.DeepClone();
        }
    }

    internal static UserData FindUserData(string pseudo) =>
        s_users.FirstOrDefault(u => string.Equals(u.Pseudo, pseudo, StringComparison.OrdinalIgnoreCase));

    internal static UserData UserByToken(string token) =>
        token != null && s_userTokens.TryGetValue(token, out int id) ? s_users.FirstOrDefault(u => u.Id == id) : null;

    // The fields a new account starts with, as a database row would; the licence-free stats of a new player.
    static readonly (string, JsonNode)[] s_userDefaults =
    {
        ("coins_number", 0), ("bombs_number", 0), ("time_played", 0), ("total_distance", 0), ("fitness_level", 0),
        ("experience", 0.0), ("success", 0.0), ("frog_unlocked", false), ("pig_unlocked", false), ("horse_unlocked", false),
        ("strava_token", null), ("ai_speed", 0), ("hr_strap_type", 0), ("hr_strap_active", false),
        ("strava_upload_active", false), ("send_f_i_t_per_mail", false), ("nb_points", 0), ("nb_gems", 0),
        ("online_race_number", 0), ("ftp", 0),
    };

    // What the creation form gives; anything else in the body (stats, unlocks) is not taken at creation.
    static readonly string[] s_userCreationFields =
        { "mail", "firstname", "name", "name_agree", "news_letter_agree", "sellerid", "send_f_i_t_per_mail", "agree_to_share_mail_with_client", "team" };

    /// <summary>Under Gate. Null when the pseudo exists.</summary>
    internal static UserData CreateUser(JsonObject body)
    {
        string pseudo = (string)body["pseudo"];
        if (FindUserData(pseudo) != null) return null;
        UserData u = new UserData { Id = s_nextUserId++, Pseudo = pseudo, Password = (string)body["pass"], Data = new JsonObject() };
        u.Data["id"] = u.Id;
        u.Data["pseudo"] = pseudo;
        foreach ((string k, JsonNode v) in s_userDefaults) u.Data[k] = v?.DeepClone();
        u.Data["mail"] = "";
        u.Data["firstname"] = "";
        u.Data["name"] = "";
        foreach (string k in s_userCreationFields)
            if (body.TryGetPropertyValue(k, out JsonNode v)) u.Data[k] = v?.DeepClone();
        s_users.Add(u);
        return u;
    }

    /// <summary>Under Gate.</summary>
    internal static string NewUserToken(UserData u)
    {
        string t = NewSecret();
        u.Tokens.Add(t);
        s_userTokens[t] = u.Id;
        return t;
    }

    /// <summary>Under Gate.</summary>
    internal static void AddPayload(ReceivedPayload p) => s_payloads.Add(p);

    /// <summary>Under Gate.</summary>
    internal static int NextWorkoutId() => s_nextWorkoutId++;

    /// <summary>Under Gate.</summary>
    internal static JsonObject PublicUser(UserData u)
    {
        JsonObject o = (JsonObject)u.Data.DeepClone();
        o.Remove("pass");
        return o;
    }

    static UserRecord Snapshot(UserData u) => new UserRecord
    {
        Id = u.Id, Pseudo = u.Pseudo, Password = u.Password, Data = PublicUser(u), Tokens = u.Tokens.ToList(),
    };

    // ---------------------------------------------------------------- club service

    public static IReadOnlyList<ClubRecord> Clubs { get { lock (Gate) return s_clubs.Select(Snapshot).ToList(); } }

    /// <summary>The club with that mail (case-insensitive), or null.</summary>
    public static ClubRecord FindClub(string mail) { lock (Gate) { ClubData c = FindClubData(mail); return c == null ? null : Snapshot(c); } }

    /// <summary>Creates a club as POST /api/clients would (for a test's setup). Returns null if the mail exists.</summary>
    public static ClubRecord AddClub(string mail, string password, string firstname = "", string name = "", string company = "")
    {
        JsonObject body = new JsonObject { ["mail"] = mail, ["pass"] = password, ["firstname"] = firstname, ["name"] = name, ["company"] = company ?? "" };
        lock (Gate) { ClubData c = CreateClub(body); return c == null ? null : Snapshot(c); }
    }

    internal static ClubData FindClubData(string mail) =>
        s_clubs.FirstOrDefault(c => string.Equals(c.Mail, mail, StringComparison.OrdinalIgnoreCase));

    static readonly string[] s_clubCreationFields =
        { "firstname", "name", "country", "news_letter_agree", "company", "street", "zip_code", "tva_number" };

    /// <summary>Under Gate. Null when the mail exists. The licence fields are "not granted" whatever the body says.</summary>
    internal static ClubData CreateClub(JsonObject body)
    {
        string mail = (string)body["mail"];
        if (FindClubData(mail) != null) return null;
        ClubData c = new ClubData { Id = s_nextClubId++, Mail = mail, Password = (string)body["pass"], Data = new JsonObject() };
        c.Data["id"] = c.Id;
        c.Data["mail"] = mail;
        c.Data["firstname"] = "";
        c.Data["name"] = "";
        c.Data["company"] = "";
        c.Data["country"] = "";
        foreach (string k in s_clubCreationFields)
            if (body.TryGetPropertyValue(k, out JsonNode v) && v != null) c.Data[k] = v.DeepClone();
        // A licence server's answer for a club that holds no licence: nothing granted, validities in the past.
        c.Data["full_licence"] = false;
        c.Data["pro_version"] = false;
        c.Data["jason"] = false;
        c.Data["multiplayer_validity_pass"] = 0;
        c.Data["p_r_o_version_subscription_validity"] = 0;
        c.Data["max_online_players"] = 1;
        c.Data["current_online_players"] = 0;
        c.Data["nb_max_user_created"] = 4;
        c.Data["nb_user_created"] = 0;
        s_clubs.Add(c);
        return c;
    }

    /// <summary>Under Gate.</summary>
    internal static string NewClubToken(ClubData c)
    {
        string t = NewSecret();
        c.Tokens.Add(t);
        s_clubTokens[t] = c.Id;
        return t;
    }

    internal static ClubData ClubByToken(string token) =>
        token != null && s_clubTokens.TryGetValue(token, out int id) ? s_clubs.FirstOrDefault(c => c.Id == id) : null;

    /// <summary>Under Gate.</summary>
    internal static JsonObject PublicClub(ClubData c)
    {
        JsonObject o = (JsonObject)c.Data.DeepClone();
        o.Remove("pass");
        return o;
    }

    static ClubRecord Snapshot(ClubData c) => new ClubRecord
    {
        Id = c.Id, Mail = c.Mail, Password = c.Password, Data = PublicClub(c), Tokens = c.Tokens.ToList(),
    };

    // ---------------------------------------------------------------- Strava

    public static IReadOnlyList<StravaAuthorization> StravaAuthorizations { get { lock (Gate) return s_authorizations.ToList(); } }
    public static IReadOnlyList<StravaToken> StravaTokens { get { lock (Gate) return s_stravaTokens.ToList(); } }

    /// <summary>The uploads, with their processing state as of now.</summary>
    public static IReadOnlyList<StravaUpload> StravaUploads
    {
        get
        {
            lock (Gate)
            {
                for (int i = 0; i < s_uploads.Count; i++) s_uploads[i] = Advance(s_uploads[i]);
                return s_uploads.ToList();
            }
        }
    }

    /// <summary>Gives an access token as if the player had linked a Strava account (for a test's setup).</summary>
    public static StravaToken IssueStravaToken(string scope = "read,activity:write", long athleteId = DefaultStravaAthleteId)
    {
        lock (Gate) return NewStravaToken(scope, athleteId);
    }

    /// <summary>Under Gate.</summary>
    internal static StravaToken NewStravaToken(string scope, long athleteId)
    {
        StravaToken t = new StravaToken
        {
            AccessToken = NewSecret(), RefreshToken = NewSecret(), AthleteId = athleteId, Scope = scope ?? "read",
            ExpiresAt = DateTime.UtcNow.AddHours(6),
        };
        s_stravaTokens.Add(t);
        return t;
    }

    internal static bool StravaAppMatches(string clientId, string secret) =>
        clientId != null && s_stravaApps.TryGetValue(clientId, out string s) && (secret == null || s == secret);

    internal static void AddAuthorization(StravaAuthorization a) => s_authorizations.Add(a);

    /// <summary>Under Gate: marks the code used and returns its authorization, or null if unknown or used.</summary>
    internal static StravaAuthorization UseCode(string code)
    {
        int i = s_authorizations.FindIndex(a => a.Code == code && !a.Used);
        if (i < 0) return null;
        StravaAuthorization a = s_authorizations[i];
        s_authorizations[i] = new StravaAuthorization
        {
            Code = a.Code, ClientId = a.ClientId, RedirectUri = a.RedirectUri, Scope = a.Scope, State = a.State, At = a.At, Used = true,
        };
        return a;
    }

    internal static StravaToken FindStravaToken(string access) => s_stravaTokens.FirstOrDefault(t => t.AccessToken == access);

    /// <summary>Under Gate: swaps a refresh token for a new access token (the old one stops working).</summary>
    internal static StravaToken Refresh(string refresh)
    {
        StravaToken old = s_stravaTokens.FirstOrDefault(t => t.RefreshToken == refresh);
        if (old == null) return null;
        s_stravaTokens.Remove(old);
        return NewStravaToken(old.Scope, old.AthleteId);
    }

    /// <summary>Under Gate.</summary>
    internal static long NextUploadId() => s_nextUploadId++;
    internal static void AddUpload(StravaUpload u) => s_uploads.Add(u);

    /// <summary>Under Gate: the upload as of now, or null.</summary>
    internal static StravaUpload FindUpload(long id)
    {
        int i = s_uploads.FindIndex(u => u.Id == id);
        if (i < 0) return null;
        s_uploads[i] = Advance(s_uploads[i]);
        return s_uploads[i];
    }

    // Processing: once the delay has passed, a FIT file (".FIT" at bytes 8-11 of the header) becomes an
    // activity, unless the athlete already has one from the same file; anything else gets an error.
    static StravaUpload Advance(StravaUpload u)
    {
        if (u.Processed || DateTime.UtcNow < u.ReceivedAt + s_processingDelay) return u;
        string error = StravaServer.CheckFile(u.DataType, u.File, u.FileName);
        // As Strava does, the same file again for the same athlete is refused as a duplicate.
        StravaUpload first = error == null ? s_uploads.FirstOrDefault(o => o.ActivityId != null && o.AthleteId == u.AthleteId && o.File.AsSpan().SequenceEqual(u.File)) : null;
        if (first != null) error = u.FileName + " duplicate of activity " + first.ActivityId;
        return new StravaUpload
        {
            Id = u.Id, AthleteId = u.AthleteId, AccessToken = u.AccessToken, DataType = u.DataType, ActivityType = u.ActivityType,
            Name = u.Name, Description = u.Description, ExternalId = u.ExternalId, Fields = u.Fields, FileName = u.FileName,
            File = u.File, SavedPath = u.SavedPath, ReceivedAt = u.ReceivedAt, Processed = true,
            ActivityId = error == null ? s_nextActivityId++ + 9000000000L : null,
            Error = error,
            Status = error == null ? "Your activity is ready." : "There was an error processing your activity.",
        };
    }

    // ---------------------------------------------------------------- mail

    public static IReadOnlyList<ReceivedMail> Mails { get { lock (Gate) return s_mails.ToList(); } }

    internal static bool MailAccountMatches(string user, string password)
    {
        lock (Gate) return user != null && s_mailAccounts.TryGetValue(user, out string p) && p == password;
    }

    internal static int NextMailId() { lock (Gate) return s_nextMailId++; }
    internal static void AddMail(ReceivedMail m) { lock (Gate) s_mails.Add(m); }

    // ---------------------------------------------------------------- helpers

    /// <summary>
    /// The body the scripts send for an encrypted PUT or POST: {"encrypted_data": base64, "length": n}, through
    /// the project's easy.Crypto. For tests: a test project that references both Stubs and Servers cannot name
    /// easy.Crypto itself (both assemblies hold the linked file: CS0433).
    /// </summary>
    public static string EncryptedEnvelope(string json, string key) => new JsonObject
    {
        ["encrypted_data"] = Convert.ToBase64String(easy.Crypto.encrypt(json, key)),
        ["length"] = json.Length,
    }.ToJsonString();

    /// <summary>easy.Crypto.decrypt of base64 text (null when it does not decrypt under the key).</summary>
    public static string Decrypt(string base64, string key)
    {
        try { return easy.Crypto.decrypt(Convert.FromBase64String(base64), key); }
        catch (FormatException) { return null; }
    }

    /// <summary>Records a file or folder written, so that Clear deletes it.</summary>
    internal static void Written(string path) { lock (Gate) s_writtenPaths.Add(path); }

    internal static string NewSecret() => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();

    /// <summary>Waits until the condition holds (polling), up to the timeout; for tests that wait for a mail or an upload.</summary>
    public static async Task<bool> WaitUntilAsync(Func<bool> condition, TimeSpan timeout)
    {
        DateTime end = DateTime.UtcNow + timeout;
        while (true)
        {
            if (condition()) return true;
            if (DateTime.UtcNow >= end) return false;
            await Task.Delay(20);
        }
    }
}
