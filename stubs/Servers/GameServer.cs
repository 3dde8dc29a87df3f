// Stand-in for the game's own server, reached as players.example, tordalor.fr (player accounts and
// settings, key "YOUR_ENCRYPTION_KEY"), game-server.example (end-of-race stats and workouts, key
// "ENCRYPTION_KEY_PLACEHOLDER") and tordalor.example (the version file). One store behind all names.
//
// Written from the callers: PlayerManager, PlayerInGameManager, DataBaseManager, JSONPlayer*,
// JSONWorkout/JSONEncrypted and NavigationMenuPrincipal.CheckVersion. Every answer of the API is JSON;
// an error is a JSON object with a "message" (the scripts show it), a success has no "message".
using System.Text;
using System.Text.Json.Nodes;

namespace Servers;

internal static class GameServer
{
    internal const string PlayersKey = Store.PlayersKey;
    internal const string StatsKey = Store.StatsKey;

    static readonly string[] s_playerHosts = { "players.example", "tordalor.fr" };
    static readonly string[] s_statsHosts = { "game-server.example" };
    static readonly string[] s_apiHosts = { "players.example", "tordalor.fr", "game-server.example" };

    // What a settings PUT may change (JSONPlayerSettings, and the stats that savePlayerAndroid's
    // JSONPlayerComplet carries); identity fields (pseudo, mail, pass, names, sellerid) never change.
    static readonly HashSet<string> s_settingsFields = new()
    {
        "coins_number", "bombs_number", "time_played", "total_distance", "fitness_level", "frog_unlocked", "pig_unlocked",
        "horse_unlocked", "strava_token", "ai_speed", "hr_strap_type", "hr_strap_active", "strava_upload_active",
        "send_f_i_t_per_mail", "ftp", "nb_gems",
    };

    // What the end-of-race stats PUT sets (DataBaseManager.majPlayerInfo); the other JSONPlayer fields it
    // carries (strava_token "", ai_speed 0, ...) are unset defaults there and are not taken.
    static readonly HashSet<string> s_statsFields = new()
    {
        "fitness_level", "nb_points", "frog_unlocked", "pig_unlocked", "horse_unlocked", "total_distance", "time_played",
        "bombs_number", "coins_number",
    };

    internal static void Map(WebApplication app)
    {
        app.MapPost("/api/users", CreateUser).RequireHost(s_apiHosts);
        app.MapGet("/api/users", GetUser).RequireHost(s_apiHosts);
        app.MapPut("/api/users", PutUser).RequireHost(s_apiHosts);
        app.MapPost("/api/workouts", PostWorkout).RequireHost(s_statsHosts);
        app.MapGet("/Arcade_Fitness_Version.txt", () => Results.Text(Store.Version, "text/plain", Encoding.UTF8)).RequireHost("tordalor.example");
        // Stand-in control (not a real page): the body becomes the version served.
        app.MapPut("/Arcade_Fitness_Version.txt", async (HttpRequest req) =>
        {
            string v = (await Http.ReadBody(req)).Trim();
            if (!float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))
                return Http.Message(400, "Not a number");
            Store.Version = v;
            return Results.Text(v, "text/plain", Encoding.UTF8);
        }).RequireHost("tordalor.example");
    }

    // POST /api/users: JSONPlayerComplet in clear (pseudo, pass, mail, firstname, name, agreements, sellerid).
    static async Task<IResult> CreateUser(HttpRequest req)
    {
        JsonObject body = Http.ParseObject(await Http.ReadBody(req));
        if (body == null) return Http.Message(400, "Invalid request");
        string pseudo = Http.Str(body, "pseudo").Trim();
        string pass = Http.Str(body, "pass");
        string mail = Http.Str(body, "mail").Trim();
        if (pseudo.Length == 0) return Http.Message(400, "Pseudo is required");
        if (pass.Length == 0) return Http.Message(400, "Password is required");
        if (mail.Length > 0 && !Http.LooksLikeMail(mail)) return Http.Message(400, "Invalid mail address");
        body["pseudo"] = pseudo;
        body["mail"] = mail;
        lock (Store.Gate)
        {
            Store.UserData u = Store.CreateUser(body);
            if (u == null) return Http.Message(409, "Pseudo already exists");
            return Http.Json(201, Store.PublicUser(u));
        }
    }

    // GET /api/users?pseudo=P             : look-up; {"id","pseudo"} or 404 "Unknown user".
    // GET /api/users?pseudo=P with "Authorization: Basic P:W": log-in with the password W, or with a token of P's
    //                                       that an auto log-in kept; the player's record, and a new token in the Authorization header.
    static IResult GetUser(HttpRequest req, HttpResponse resp)
    {
        string pseudo = ((string)req.Query["pseudo"] ?? "").Trim();
        string pass = Http.BasicSecret(req);
        bool logIn = pass != null;
        if (pseudo.Length == 0) return Http.Message(400, "Pseudo is required");
        if (logIn && pass.Length == 0) return Http.Message(400, "Password is required");
        lock (Store.Gate)
        {
            Store.UserData u = Store.FindUserData(pseudo);
            if (u == null) return Http.Message(404, "Unknown user");
            if (!logIn) return Http.Json(200, new JsonObject { ["id"] = u.Id, ["pseudo"] = u.Pseudo });
            if (u.Password != pass && Store.UserByToken(pass) != u) return Http.Message(401, "Wrong password");
            resp.Headers["Authorization"] = Store.NewUserToken(u);
            return Http.Json(200, Store.PublicUser(u));
        }
    }

    // PUT /api/users: {"encrypted_data": base64, "length": n} with the token in Authorization.
    // players.example / tordalor.fr: settings (JSONPlayerSettings or JSONPlayerComplet), key "YOUR_ENCRYPTION_KEY".
    // game-server.example: end-of-race stats (JSONPlayer), key "ENCRYPTION_KEY_PLACEHOLDER".
    static async Task<IResult> PutUser(HttpRequest req)
    {
        bool stats = IsStatsHost(req);
        (IResult error, Store.UserData user, string json, JsonObject obj, int length) = await Decrypt(req, stats ? StatsKey : PlayersKey);
        if (error != null) return error;
        lock (Store.Gate)
        {
            if (obj.TryGetPropertyValue("id", out JsonNode idNode) && idNode != null && Http.Int(idNode) != user.Id)
                return Http.Message(403, "You can only update your own account");
            HashSet<string> allowed = stats ? s_statsFields : s_settingsFields;
            foreach (KeyValuePair<string, JsonNode> kv in obj)
                if (allowed.Contains(kv.Key)) user.Data[kv.Key] = kv.Value?.DeepClone();
            Store.AddPayload(new ReceivedPayload
            {
                Kind = stats ? "stats" : "settings", Host = req.Host.Host, Method = req.Method, Path = req.Path, UserId = user.Id,
                Json = json, Length = length, ReceivedAt = DateTime.UtcNow,
            });
            return Http.Json(200, Store.PublicUser(user));
        }
    }

    // POST /api/workouts (game-server.example): JSONWorkout encrypted as above, key "ENCRYPTION_KEY_PLACEHOLDER".
    static async Task<IResult> PostWorkout(HttpRequest req)
    {
        (IResult error, Store.UserData user, string json, JsonObject obj, int length) = await Decrypt(req, StatsKey);
        if (error != null) return error;
        lock (Store.Gate)
        {
            if (obj.TryGetPropertyValue("id_player", out JsonNode idNode) && idNode != null && Http.Int(idNode) != user.Id)
                return Http.Message(403, "You can only add workouts to your own account");
            int id = Store.NextWorkoutId();
            Store.AddPayload(new ReceivedPayload
            {
                Kind = "workout", Host = req.Host.Host, Method = req.Method, Path = req.Path, UserId = user.Id,
                Json = json, Length = length, ReceivedAt = DateTime.UtcNow,
            });
            JsonObject answer = (JsonObject)obj.DeepClone();
            answer["id"] = id;
            return Http.Json(201, answer);
        }
    }

    static bool IsStatsHost(HttpRequest req) =>
        s_statsHosts.Any(h => string.Equals(h, req.Host.Host, StringComparison.OrdinalIgnoreCase));

    // The token, the envelope, the decryption (stubs/easy/Crypto.cs, the scripts' own) and the length check.
    static async Task<(IResult, Store.UserData, string, JsonObject, int)> Decrypt(HttpRequest req, string key)
    {
        string token = ((string)req.Headers.Authorization ?? "").Trim();
        if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) token = token.Substring(7).Trim();
        if (token.Length == 0) return (Http.Message(401, "Authentication required, please log in"), null, null, null, 0);
        Store.UserData user;
        lock (Store.Gate) user = Store.UserByToken(token);
        if (user == null) return (Http.Message(401, "Invalid token, please log in again"), null, null, null, 0);

        JsonObject envelope = Http.ParseObject(await Http.ReadBody(req));
        string data = envelope == null ? null : Http.Str(envelope, "encrypted_data");
        if (string.IsNullOrEmpty(data)) return (Http.Message(400, "Missing encrypted data"), null, null, null, 0);
        byte[] cipher;
        try { cipher = Convert.FromBase64String(data); }
        catch (FormatException) { return (Http.Message(400, "Invalid encrypted data"), null, null, null, 0); }
        string json = easy.Crypto.decrypt(cipher, key);
        if (json == null) return (Http.Message(400, "Invalid encrypted data"), null, null, null, 0);
        int length = envelope.TryGetPropertyValue("length", out JsonNode l) && l != null ? Http.Int(l) : -1;
        if (length != json.Length) return (Http.Message(400, "Invalid data length"), null, null, null, 0);
        JsonObject obj = Http.ParseObject(json);
        if (obj == null) return (Http.Message(400, "Invalid data"), null, null, null, 0);
        return (null, user, json, obj, length);
    }
}
