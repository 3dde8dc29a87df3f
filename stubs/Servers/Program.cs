// Starts the stand-ins of the outside servers that the game's scripts reach, under their real names
// (stubs/Servers/setup maps the names to 127.0.0.1 and makes the certificate): the game's server
// (players.example, tordalor.fr, game-server.example, tordalor.example), the club service
// (clientservice.example), Strava (www.strava.com) over HTTP on 80 and HTTPS on 443, and the mail
// server (auth.smtp.1and1.fr) on 587 with STARTTLS. Run as a program (`dotnet run --project
// stubs/Servers`) or in process (Program.StartAsync, once; then read and clear Servers.Store).
//
// Ports below 1024 need root (or CAP_NET_BIND_SERVICE): otherwise StartAsync throws and says so.
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace Servers;

public static class Program
{
    /// <summary>The names served, all on 127.0.0.1 (setup puts them in /etc/hosts and in the certificate).</summary>
    public static readonly IReadOnlyList<string> HostNames = new[]
    {
        "game-server.example", "tordalor.fr", "players.example", "tordalor.example", "clientservice.example",
        "www.strava.com", "auth.smtp.1and1.fr",
    };

    /// <summary>Where setup leaves ca.crt, server.crt and server.key: $GAME_SERVERS_CERTS, else /etc/game-servers.</summary>
    public static string CertificateFolder { get; set; } =
        Environment.GetEnvironmentVariable("GAME_SERVERS_CERTS") is { Length: > 0 } c ? c : "/etc/game-servers";

    /// <summary>Ports: 80, 443 and 587 (the scripts' URLs and mail settings); $GAME_SERVERS_HTTP_PORT, ..._HTTPS_PORT,
    /// ..._SMTP_PORT or these properties change them before the start (the game then no longer reaches them).</summary>
    public static int HttpPort { get; set; } = EnvPort("GAME_SERVERS_HTTP_PORT", 80);
    public static int HttpsPort { get; set; } = EnvPort("GAME_SERVERS_HTTPS_PORT", 443);
    public static int SmtpPort { get; set; } = EnvPort("GAME_SERVERS_SMTP_PORT", 587);

    /// <summary>When true, each HTTP request is written to standard output (the program sets it).</summary>
    public static bool Verbose { get; set; }

    static readonly SemaphoreSlim s_gate = new(1, 1);
    static WebApplication s_web;
    static MailServer s_mail;

    public static bool IsRunning => s_web != null;

    public static async Task<int> Main(string[] args)
    {
        Verbose = true;
        // The version that tordalor.example serves from the start ($GAME_SERVERS_VERSION, else 5.0).
        if (Environment.GetEnvironmentVariable("GAME_SERVERS_VERSION") is { Length: > 0 } version) Store.Version = version;
        try
        {
            await StartAsync();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("servers: " + e.Message);
            return 1;
        }
        Console.WriteLine($"servers: HTTP on {HttpPort}, HTTPS on {HttpsPort}, SMTP on {SmtpPort} (127.0.0.1) for " + string.Join(", ", HostNames));
        Console.WriteLine("servers: mail and uploads written under " + Store.DataFolder + "; Ctrl+C to stop");

        TaskCompletionSource stop = new(TaskCreationOptions.RunContinuationsAsynchronously);
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
        using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
        await stop.Task;
        await StopAsync();
        Console.WriteLine("servers: stopped");
        return 0;
    }

    /// <summary>
    /// Starts every stand-in, once: later calls return at once while they run. Throws, and leaves nothing
    /// running, when the certificate is missing (run stubs/Servers/setup as root) or a port cannot be bound.
    /// </summary>
    public static async Task StartAsync()
    {
        await s_gate.WaitAsync();
        try
        {
            if (s_web != null) return;
            X509Certificate2 cert = LoadCertificate();
            WebApplication web = BuildWeb(cert);
            try
            {
                await web.StartAsync();
            }
            catch (Exception e) when (IsAccessDenied(e))
            {
                await web.DisposeAsync();
                throw new InvalidOperationException($"cannot listen on ports {HttpPort} and {HttpsPort}: ports below 1024 need root (or CAP_NET_BIND_SERVICE)", e);
            }
            catch
            {
                await web.DisposeAsync();
                throw;
            }
            MailServer mail = new MailServer(SmtpPort, cert);
            try
            {
                await mail.StartAsync();
            }
            catch (Exception e)
            {
                await mail.StopAsync();
                await web.StopAsync();
                await web.DisposeAsync();
                if (IsAccessDenied(e))
                    throw new InvalidOperationException($"cannot listen on port {SmtpPort}: ports below 1024 need root (or CAP_NET_BIND_SERVICE)", e);
                throw;
            }
            s_web = web;
            s_mail = mail;
        }
        finally
        {
            s_gate.Release();
        }
    }

    /// <summary>Stops every stand-in (the store keeps its content; Store.Clear empties it).</summary>
    public static async Task StopAsync()
    {
        await s_gate.WaitAsync();
        try
        {
            if (s_mail != null) await s_mail.StopAsync();
            if (s_web != null)
            {
                await s_web.StopAsync();
                await s_web.DisposeAsync();
            }
            s_mail = null;
            s_web = null;
        }
        finally
        {
            s_gate.Release();
        }
    }

    static WebApplication BuildWeb(X509Certificate2 cert)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            ApplicationName = typeof(Program).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        // A failed start is reported once, by StartAsync's exception.
        builder.Logging.AddFilter("Microsoft.Extensions.Hosting", LogLevel.None);
        // In process (tests, host) the servers must not take over Ctrl+C or SIGTERM.
        builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
        builder.WebHost.ConfigureKestrel(k =>
        {
            k.Listen(IPAddress.Loopback, HttpPort);
            k.Listen(IPAddress.Loopback, HttpsPort, l =>
            {
                l.Protocols = HttpProtocols.Http1AndHttp2;
                l.UseHttps(cert);
            });
        });

        WebApplication app = builder.Build();
        app.Use(async (ctx, next) =>
        {
            await next();
            if (Verbose) Console.WriteLine($"servers: {ctx.Request.Method} {ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
        });
        // The game's server and the club service take passwords and tokens over HTTPS only, and never in a URL
        // (where logs and proxies keep them): such a request in clear, or a "pass" in the query, is refused.
        app.Use(async (ctx, next) =>
        {
            HttpRequest r = ctx.Request;
            bool inClear = !r.IsHttps && (r.Headers.ContainsKey("Authorization") || r.Method != "GET");
            if (r.Path.StartsWithSegments("/api") && r.Host.Host != "www.strava.com" && (inClear || r.Query.ContainsKey("pass")))
            {
                await Http.Message(403, "Passwords and tokens go over HTTPS, in the Authorization header").ExecuteAsync(ctx);
                return;
            }
            await next();
        });
        GameServer.Map(app);
        ClubService.Map(app);
        StravaServer.Map(app);
        // A JSON "message" for anything else, so a script that reads "message" sees the error.
        app.MapFallback(() => Http.Message(404, "Not found"));
        return app;
    }

    static X509Certificate2 LoadCertificate()
    {
        string crt = Path.Combine(CertificateFolder, "server.crt");
        string key = Path.Combine(CertificateFolder, "server.key");
        if (!File.Exists(crt) || !File.Exists(key))
            throw new InvalidOperationException($"no certificate at {crt} and {key}: run `bash stubs/Servers/setup` as root first");
        try
        {
            using X509Certificate2 pem = X509Certificate2.CreateFromPemFile(crt, key);
            // Re-imported so the private key is usable by TLS on every platform.
            return X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null);
        }
        catch (Exception e) when (e is UnauthorizedAccessException || e is IOException || e is System.Security.Cryptography.CryptographicException)
        {
            throw new InvalidOperationException($"cannot read the certificate {crt} / {key}: {e.Message}", e);
        }
    }

    static bool IsAccessDenied(Exception e)
    {
        for (Exception x = e; x != null; x = x.InnerException)
            if (x is SocketException s && s.SocketErrorCode == SocketError.AccessDenied) return true;
        return false;
    }

    static int EnvPort(string name, int fallback) =>
        int.TryParse(Environment.GetEnvironmentVariable(name), out int p) && p > 0 && p < 65536 ? p : fallback;

    sealed class QuietLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
