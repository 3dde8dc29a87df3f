// Part of the outside servers' stand-ins (no real counterpart): small helpers shared by the HTTP
// stand-ins to read request bodies and write JSON answers with the scripts' field names as they are.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers;

internal static class Http
{
    internal static async Task<string> ReadBody(HttpRequest req)
    {
        using StreamReader r = new StreamReader(req.Body, Encoding.UTF8);
        return await r.ReadToEndAsync();
    }

    /// <summary>The password of an "Authorization: Basic id:password" header (the log-ins); null without one.</summary>
    internal static string BasicSecret(HttpRequest req)
    {
        string h = ((string)req.Headers.Authorization ?? "").Trim();
        if (!h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
        try
        {
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6).Trim()));
            int colon = pair.IndexOf(':');
            return colon < 0 ? null : pair.Substring(colon + 1);
        }
        catch (FormatException) { return null; }
    }

    internal static JsonObject ParseObject(string text)
    {
        try { return JsonNode.Parse(text) as JsonObject; }
        catch (JsonException) { return null; }
    }

    /// <summary>The member as a string ("" when absent or null; a number or bool as its JSON text).</summary>
    internal static string Str(JsonObject o, string key)
    {
        if (!o.TryGetPropertyValue(key, out JsonNode n) || n == null) return "";
        return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
    }

    internal static int Int(JsonNode n)
    {
        if (n is JsonValue v)
        {
            if (v.TryGetValue(out int i)) return i;
            if (v.TryGetValue(out long l)) return (int)l;
            if (v.TryGetValue(out double d)) return (int)d;
            if (v.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
        }
        return int.MinValue;
    }

    internal static bool LooksLikeMail(string s)
    {
        int at = s.IndexOf('@');
        return at > 0 && at == s.LastIndexOf('@') && s.IndexOf('.', at) > at + 1 && !s.EndsWith('.') && !s.Contains(' ');
    }

    internal static IResult Json(int status, JsonNode body) =>
        Results.Content(body.ToJsonString(), "application/json; charset=utf-8", Encoding.UTF8, status);

    /// <summary>An error as the scripts read it: {"message": text}.</summary>
    internal static IResult Message(int status, string message) => Json(status, new JsonObject { ["message"] = message });
}
