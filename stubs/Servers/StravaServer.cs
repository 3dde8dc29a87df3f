// Stand-in for Strava, www.strava.com: the OAuth authorisation page (approves at once), the token
// exchange, and the activity upload API with its processing status. Written from StravaMailService
// (GetStravaCode, GetCodeFromLocalHost, Upload, pollStravaUploadResult).
//
// Errors are Strava-shaped: {"message": ..., "errors": [{"resource", "field", "code"}]}.
using System.IO.Compression;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace Servers;

internal static class StravaServer
{
    const string Host = "www.strava.com";
    static readonly string[] s_dataTypes = { "fit", "fit.gz", "tcx", "tcx.gz", "gpx", "gpx.gz" };

    internal static void Map(WebApplication app)
    {
        app.MapGet("/oauth/authorize", Authorize).RequireHost(Host);
        app.MapPost("/oauth/token", Token).RequireHost(Host);
        app.MapPost("/api/v3/uploads", Upload).RequireHost(Host);
        app.MapGet("/api/v3/uploads/{id}", Status).RequireHost(Host);
    }

    static IResult Error(int status, string message, string resource, string field, string code) =>
        Http.Json(status, new JsonObject
        {
            ["message"] = message,
            ["errors"] = new JsonArray(new JsonObject { ["resource"] = resource, ["field"] = field, ["code"] = code }),
        });

    // GET /oauth/authorize?client_id&response_type=code&redirect_uri&scope&state[&approval_prompt]
    // The player approves at once: 302 to redirect_uri?state=S&code=C&scope=SCOPE.
    static IResult Authorize(HttpRequest req)
    {
        string clientId = req.Query["client_id"];
        string responseType = req.Query["response_type"];
        string redirectUri = req.Query["redirect_uri"];
        string scope = (string)req.Query["scope"] is { Length: > 0 } s ? s : "read";
        string state = req.Query["state"];
        if (string.IsNullOrEmpty(clientId)) return Error(400, "Bad Request", "Application", "client_id", "invalid");
        lock (Store.Gate)
            if (!Store.StravaAppMatches(clientId, null)) return Error(400, "Bad Request", "Application", "client_id", "invalid");
        if (responseType != "code") return Error(400, "Bad Request", "Application", "response_type", "invalid");
        // Only the scheme of redirect_uri is checked here, while Strava also rejects a redirect
        // whose host does not match the application's registered callback domain.
        if (!Uri.TryCreate(redirectUri, UriKind.Absolute, out Uri redirect) || (redirect.Scheme != "http" && redirect.Scheme != "https"))
            return Error(400, "Bad Request", "Application", "redirect_uri", "invalid");

        var query = new List<KeyValuePair<string, string>>();
        if (state != null) query.Add(new("state", state));
        // There is no page for the player, so whether the request is refused depends on the
        // Store.StravaDenyAuthorization flag. A refusal still redirects back, carrying
        // error=access_denied in place of code and scope.
        if (Store.StravaDenyAuthorization)
        {
            query.Add(new("error", "access_denied"));
        }
        else
        {
            string code = Store.NewSecret();
            lock (Store.Gate)
                Store.AddAuthorization(new StravaAuthorization
                {
                    Code = code, ClientId = clientId, RedirectUri = redirectUri, Scope = scope, State = state, At = DateTime.UtcNow,
                });
            query.Add(new("code", code));
            query.Add(new("scope", scope));
        }
        string location = redirectUri;
        foreach (KeyValuePair<string, string> kv in query) location = QueryHelpers.AddQueryString(location, kv.Key, kv.Value);
        return Results.Redirect(location);
    }

    // POST /oauth/token (form or query): client_id, client_secret, code, grant_type=authorization_code
    // (or grant_type=refresh_token with refresh_token).
    static async Task<IResult> Token(HttpRequest req)
    {
        Dictionary<string, string> f = await Fields(req);
        string clientId = f.GetValueOrDefault("client_id");
        string secret = f.GetValueOrDefault("client_secret");
        string grant = f.GetValueOrDefault("grant_type");
        lock (Store.Gate)
        {
            if (string.IsNullOrEmpty(clientId) || !Store.StravaAppMatches(clientId, null))
                return Error(400, "Bad Request", "Application", "client_id", "invalid");
            if (!Store.StravaAppMatches(clientId, secret ?? ""))
                return Error(401, "Authorization Error", "Application", "client_secret", "invalid");
            StravaToken token;
            if (grant == "authorization_code")
            {
                string code = f.GetValueOrDefault("code");
                StravaAuthorization a = string.IsNullOrEmpty(code) ? null : Store.UseCode(code);
                if (a == null || a.ClientId != clientId) return Error(400, "Bad Request", "AuthorizationCode", "code", "invalid");
                // Every code is exchanged for the same athlete, Store.DefaultStravaAthleteId,
                // whereas Strava issues the token for whichever athlete approved the request.
                token = Store.NewStravaToken(a.Scope, Store.DefaultStravaAthleteId);
            }
            else if (grant == "refresh_token")
            {
                string refresh = f.GetValueOrDefault("refresh_token");
                token = string.IsNullOrEmpty(refresh) ? null : Store.Refresh(refresh);
                if (token == null) return Error(400, "Bad Request", "RefreshToken", "refresh_token", "invalid");
            }
            else
            {
                return Error(400, "Bad Request", "Application", "grant_type", "invalid");
            }
            long expiresAt = new DateTimeOffset(token.ExpiresAt).ToUnixTimeSeconds();
            JsonObject answer = new JsonObject
            {
                ["token_type"] = "Bearer",
                ["expires_at"] = expiresAt,
                ["expires_in"] = (long)(token.ExpiresAt - DateTime.UtcNow).TotalSeconds,
                ["refresh_token"] = token.RefreshToken,
                ["access_token"] = token.AccessToken,
            };
            if (grant == "authorization_code")
                answer["athlete"] = new JsonObject { ["id"] = token.AthleteId, ["username"] = "stand-in", ["firstname"] = "Stand", ["lastname"] = "In" };
            return Http.Json(200, answer);
        }
    }

    // POST /api/v3/uploads, multipart: file, data_type, activity_type, name, description[, external_id];
    // "Authorization: Bearer <access token>" with a write scope. 201 with the upload's status.
    static async Task<IResult> Upload(HttpRequest req)
    {
        StravaToken token = Bearer(req);
        if (token == null) return Error(401, "Authorization Error", "Athlete", "access_token", "invalid");
        if (!token.Scope.Split(',', StringSplitOptions.TrimEntries).Any(s => s == "write" || s == "activity:write"))
            return Error(401, "Authorization Error", "AccessToken", "activity:write_permission", "missing");
        if (!req.HasFormContentType) return Error(400, "Bad Request", "Upload", "file", "not a file");
        IFormCollection form = await req.ReadFormAsync();
        IFormFile file = form.Files.GetFile("file");
        if (file == null) return Error(400, "Bad Request", "Upload", "file", "not a file");
        string dataType = form["data_type"];
        if (string.IsNullOrEmpty(dataType) || !s_dataTypes.Contains(dataType)) return Error(400, "Bad Request", "Upload", "data_type", "invalid");

        byte[] bytes;
        using (MemoryStream ms = new MemoryStream())
        {
            await file.CopyToAsync(ms);
            bytes = ms.ToArray();
        }
        Dictionary<string, string> fields = form.Keys.ToDictionary(k => k, k => (string)form[k]);
        string fileName = Path.GetFileName(file.FileName ?? "") is { Length: > 0 } n ? n : "file";
        long id;
        lock (Store.Gate) id = Store.NextUploadId();
        string dir = Path.Combine(Store.DataFolder, "strava");
        Directory.CreateDirectory(dir);
        string saved = Path.Combine(dir, id + "-" + fileName);
        await File.WriteAllBytesAsync(saved, bytes);
        Store.Written(saved);

        StravaUpload u = new StravaUpload
        {
            Id = id, AthleteId = token.AthleteId, AccessToken = token.AccessToken, DataType = dataType,
            ActivityType = fields.GetValueOrDefault("activity_type"), Name = fields.GetValueOrDefault("name"),
            Description = fields.GetValueOrDefault("description"),
            ExternalId = fields.GetValueOrDefault("external_id") is { Length: > 0 } e ? e : fileName,
            Fields = fields, FileName = fileName, File = bytes, SavedPath = saved, ReceivedAt = DateTime.UtcNow,
            Status = "Your activity is still being processed.",
        };
        lock (Store.Gate)
        {
            Store.AddUpload(u);
            u = Store.FindUpload(id);
        }
        return Http.Json(201, Describe(u));
    }

    // GET /api/v3/uploads/{id} with the uploader's Bearer token: activity_id once processed, or error.
    static IResult Status(HttpRequest req, string id)
    {
        StravaToken token = Bearer(req);
        if (token == null) return Error(401, "Authorization Error", "Athlete", "access_token", "invalid");
        lock (Store.Gate)
        {
            StravaUpload u = long.TryParse(id, out long n) ? Store.FindUpload(n) : null;
            if (u == null || u.AthleteId != token.AthleteId) return Error(404, "Record Not Found", "Upload", "id", "invalid");
            return Http.Json(200, Describe(u));
        }
    }

    static JsonObject Describe(StravaUpload u) => new JsonObject
    {
        ["id"] = u.Id,
        ["id_str"] = u.Id.ToString(),
        ["external_id"] = u.ExternalId,
        ["error"] = u.Error,
        ["status"] = u.Status,
        ["activity_id"] = u.ActivityId,
    };

    static StravaToken Bearer(HttpRequest req)
    {
        string h = ((string)req.Headers.Authorization ?? "").Trim();
        if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        string access = h.Substring(7).Trim();
        lock (Store.Gate)
        {
            StravaToken t = Store.FindStravaToken(access);
            return t != null && t.ExpiresAt > DateTime.UtcNow ? t : null;
        }
    }

    static async Task<Dictionary<string, string>> Fields(HttpRequest req)
    {
        Dictionary<string, string> f = new(StringComparer.Ordinal);
        foreach (var kv in req.Query) f[kv.Key] = kv.Value;
        if (req.HasFormContentType)
        {
            IFormCollection form = await req.ReadFormAsync();
            foreach (var kv in form) f[kv.Key] = kv.Value;
        }
        return f;
    }

    /// <summary>
    /// What processing finds wrong with an uploaded file, or null for a good one. A FIT file has ".FIT"
    /// at bytes 8-11 of its header (a "fit.gz" one once unzipped); this stand-in reads no other format.
    /// </summary>
    internal static string CheckFile(string dataType, byte[] file, string fileName)
    {
        byte[] data = file;
        if (dataType == "fit.gz")
        {
            try
            {
                using GZipStream gz = new GZipStream(new MemoryStream(file), CompressionMode.Decompress);
                using MemoryStream ms = new MemoryStream();
                gz.CopyTo(ms);
                data = ms.ToArray();
            }
            catch (InvalidDataException) { return fileName + " is not a gzip file."; }
        }
        else if (dataType != "fit")
        {
            return fileName + ": " + dataType + " files are not read by this stand-in.";
        }
        // Only bytes 8 to 11 are looked at, so a file that carries ".FIT" there but has damaged
        // records still passes. Strava, by contrast, parses the whole file to build the activity.
        bool fit = data.Length >= 12 && data[8] == (byte)'.' && data[9] == (byte)'F' && data[10] == (byte)'I' && data[11] == (byte)'T';
        return fit ? null : fileName + " is not a valid FIT file.";
    }
}
