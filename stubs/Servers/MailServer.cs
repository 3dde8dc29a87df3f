// Stand-in for the mail submission server that StravaMailService.envoyerMail reaches:
// auth.smtp.1and1.fr, port 587, STARTTLS then AUTH (PLAIN or LOGIN) with the account
// "workouts@fitness-games.example". Built on the SmtpServer package; MimeKit parses what it receives.
// Each message is kept in Store.Mails and written to <DataFolder>/mail as an .eml file, with its
// attachments beside it in a folder of the same name.
using System.Buffers;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using MimeKit;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Mail;
using SmtpServer.Net;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Servers;

internal sealed class MailServer
{
    internal const string ServerName = "auth.smtp.1and1.fr";

    readonly SmtpServer.SmtpServer _server;
    readonly CancellationTokenSource _stop = new();
    readonly TaskCompletionSource _started = new(TaskCreationOptions.RunContinuationsAsynchronously);
    Task _running;

    internal MailServer(int port, X509Certificate2 certificate)
    {
        ISmtpServerOptions options = new SmtpServerOptionsBuilder()
            .ServerName(ServerName)
            .Endpoint(b => b
                .Endpoint(new IPEndPoint(IPAddress.Loopback, port))
                .IsSecure(false)                      // plain at first, STARTTLS offered
                .Certificate(certificate)
                .AuthenticationRequired(true)
                .AllowUnsecureAuthentication(false))  // AUTH only once TLS is on
            .MaxMessageSize(20 * 1024 * 1024)
            .Build();

        EndpointListenerFactory listeners = new EndpointListenerFactory();
        listeners.EndpointStarted += (_, _) => _started.TrySetResult();

        SmtpServer.ComponentModel.ServiceProvider services = new();
        services.Add(listeners);
        services.Add(new Authenticator());
        services.Add(new MemoryMessageStore());
        _server = new SmtpServer.SmtpServer(options, services);
    }

    /// <summary>Listens; throws if the port cannot be bound (e.g. 587 without root).</summary>
    internal async Task StartAsync()
    {
        _running = _server.StartAsync(_stop.Token);
        Task first = await Task.WhenAny(_started.Task, _running, Task.Delay(TimeSpan.FromSeconds(10)));
        if (first == _running) await _running; // rethrows the bind error
        if (first != _started.Task) throw new InvalidOperationException("the SMTP stand-in did not start listening");
    }

    internal async Task StopAsync()
    {
        _stop.Cancel();
        _server.Shutdown();
        try { if (_running != null) await _running.WaitAsync(TimeSpan.FromSeconds(5)); }
        catch (OperationCanceledException) { }
        catch (TimeoutException) { }
    }

    sealed class Authenticator : IUserAuthenticator
    {
        public Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken cancellationToken) =>
            Task.FromResult(Store.MailAccountMatches(user, password));
    }

    /// <summary>
    /// Each accepted message is stored and logged, but it is never relayed onward, so no recipient
    /// named in the envelope ever receives it.
    /// </summary>
    sealed class MemoryMessageStore : MessageStore
    {
        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            byte[] raw = buffer.ToArray();
            MimeMessage message;
            try
            {
                using MemoryStream ms = new MemoryStream(raw);
                message = await MimeMessage.LoadAsync(ms, cancellationToken);
            }
            catch (FormatException)
            {
                return new SmtpResponse(SmtpReplyCode.TransactionFailed, "message not readable");
            }

            int id = Store.NextMailId();
            string folder = Path.Combine(Store.DataFolder, "mail");
            string stem = id.ToString("D4") + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss");
            Directory.CreateDirectory(folder);
            string eml = Path.Combine(folder, stem + ".eml");
            await File.WriteAllBytesAsync(eml, raw, cancellationToken);
            Store.Written(eml);

            List<MailAttachment> attachments = new();
            string attachmentFolder = Path.Combine(folder, stem);
            foreach (MimeEntity entity in message.Attachments)
            {
                string name;
                byte[] content;
                using (MemoryStream ms = new MemoryStream())
                {
                    if (entity is MimePart part)
                    {
                        name = part.FileName;
                        await part.Content.DecodeToAsync(ms, cancellationToken);
                    }
                    else if (entity is MessagePart mp)
                    {
                        name = mp.ContentDisposition?.FileName ?? "message.eml";
                        await mp.Message.WriteToAsync(ms, cancellationToken);
                    }
                    else continue;
                    content = ms.ToArray();
                }
                name = Path.GetFileName(name ?? "") is { Length: > 0 } n ? n : "attachment" + (attachments.Count + 1);
                if (attachments.Count == 0)
                {
                    Directory.CreateDirectory(attachmentFolder);
                    Store.Written(attachmentFolder);
                }
                string path = Path.Combine(attachmentFolder, name);
                if (File.Exists(path)) path = Path.Combine(attachmentFolder, (attachments.Count + 1) + "-" + name);
                await File.WriteAllBytesAsync(path, content, cancellationToken);
                attachments.Add(new MailAttachment
                {
                    FileName = name, ContentType = entity.ContentType?.MimeType, Content = content, SavedPath = path,
                });
            }

            Store.AddMail(new ReceivedMail
            {
                Id = id,
                AuthenticatedUser = context.Authentication?.User,
                EnvelopeFrom = transaction.From?.AsAddress(),
                EnvelopeTo = transaction.To.Select(t => t.AsAddress()).ToList(),
                From = string.Join(", ", message.From.Mailboxes.Select(m => m.Address)),
                To = message.To.Mailboxes.Select(m => m.Address).ToList(),
                Subject = message.Subject,
                Body = message.TextBody ?? message.HtmlBody,
                Attachments = attachments,
                Raw = raw,
                EmlPath = eml,
                ReceivedAt = DateTime.UtcNow,
            });
            return SmtpResponse.Ok;
        }
    }
}
