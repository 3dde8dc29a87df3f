// Stand-in for the club service, clientservice.example: club (client) accounts, which also act as the
// licence server of a club, and the comment page that commentaireTordalor shows. Written from
// ClientManager, ClientInGameManager (JSONClient) and commentaireTordalor.
//
// It grants no licence to any club: "jason", "full_licence" and "pro_version" are false and the
// validities ("multiplayer_validity_pass", "p_r_o_version_subscription_validity", seconds since 1970)
// are 0, i.e. long expired, whatever the creation request says.
using System.Text;
using System.Text.Json.Nodes;

namespace Servers;

internal static class ClubService
{
    const string Host = "clientservice.example";

    internal static void Map(WebApplication app)
    {
        app.MapPost("/api/clients", CreateClub).RequireHost(Host);
        app.MapGet("/api/clients", LogIn).RequireHost(Host);
        app.MapGet("/commentaire-Arcade-Fitness", () => Results.Text(Store.Comment, "text/plain", Encoding.UTF8)).RequireHost(Host);
    }

    // POST /api/clients: JSONClient in clear (mail, firstname, name, pass, country, news_letter_agree, ...).
    static async Task<IResult> CreateClub(HttpRequest req)
    {
        JsonObject body = Http.ParseObject(await Http.ReadBody(req));
        if (body == null) return Http.Message(400, "Invalid request");
        string mail = Http.Str(body, "mail").Trim();
        string pass = Http.Str(body, "pass");
        if (mail.Length == 0) return Http.Message(400, "Mail is required");
        if (!Http.LooksLikeMail(mail)) return Http.Message(400, "Invalid mail address");
        if (pass.Length == 0) return Http.Message(400, "Password is required");
        body["mail"] = mail;
        lock (Store.Gate)
        {
            Store.ClubData c = Store.CreateClub(body);
            if (c == null) return Http.Message(409, "Mail already exists");
            return Http.Json(201, Store.PublicClub(c));
        }
    }

    // GET /api/clients?mail=M with "Authorization: Basic M:W" (the password W, or a token of the club's that an
    // auto log-in kept): the club's record (with the licence fields) and a new token in the Authorization header.
    static IResult LogIn(HttpRequest req, HttpResponse resp)
    {
        string mail = ((string)req.Query["mail"] ?? "").Trim();
        string pass = Http.BasicSecret(req) ?? "";
        if (mail.Length == 0) return Http.Message(400, "Mail is required");
        if (pass.Length == 0) return Http.Message(400, "Password is required");
        lock (Store.Gate)
        {
            Store.ClubData c = Store.FindClubData(mail);
            if (c == null) return Http.Message(404, "Unknown client");
            if (c.Password != pass && Store.ClubByToken(pass) != c) return Http.Message(401, "Wrong password");
            resp.Headers["Authorization"] = Store.NewClubToken(c);
            return Http.Json(200, Store.PublicClub(c));
        }
    }
}
