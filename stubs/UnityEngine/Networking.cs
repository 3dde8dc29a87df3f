// Stand-in for UnityEngine.Networking.UnityWebRequest, the legacy WWW and WWWForm: real HTTP(S)
// through HttpClient, run in the background and resumed by the player loop once done (a coroutine
// that yields the request waits for it). A failed connection sets isNetworkError; an HTTP error keeps
// the response and sets error to its status line, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        internal readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add(Tuple.Create(fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        internal HttpContent ToContent()
        {
            if (m_Files.Count == 0) return new FormUrlEncodedContent(m_Fields);
            MultipartFormDataContent m = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in m_Fields) m.Add(new StringContent(f.Value), f.Key);
            foreach (Tuple<string, byte[], string, string> f in m_Files)
            {
                ByteArrayContent b = new ByteArrayContent(f.Item2);
                b.Headers.ContentType = new MediaTypeHeaderValue(f.Item4);
                m.Add(b, f.Item1, f.Item3);
            }
            return m;
        }
    }

    /// <summary>The legacy WWW: a GET, or a POST of a form; yields until done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_Request;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            m_Request = form == null ? Networking.UnityWebRequest.Get(url) : Networking.UnityWebRequest.Post(url, form);
            m_Request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !m_Request.isDone; } }
        public bool isDone { get { return m_Request.isDone; } }
        public string url { get { return m_Request.url; } }
        public string text { get { return isDone ? m_Request.downloadHandler.text : ""; } }
        public byte[] bytes { get { return isDone ? m_Request.downloadHandler.data : new byte[0]; } }
        public string error { get { return m_Request.error; } }
        public Dictionary<string, string> responseHeaders { get { return m_Request.GetResponseHeaders(); } }
        public void Dispose() { }
        public static string EscapeURL(string s) { return Networking.UnityWebRequest.EscapeURL(s); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };

        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        Dictionary<string, string> m_ResponseHeaders;
        HttpContent m_Form;
        UnityWebRequestAsyncOperation m_Op;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }
        /// <summary>
        /// redirectLimit is stored but never read. Redirects follow the HttpClientHandler's own
        /// limit, whereas Unity stops after this many.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public bool isDone { get { return m_Op != null && m_Op.isDone; } }
        /// <summary>
        /// Progress jumps from 0 to 1 only when the request ends. Unity reports the fraction
        /// received while the body downloads.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST");
            r.m_Form = formData.ToContent();
            return r;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST");
            r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" };
            return r;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "PUT");
            r.uploadHandler = new UploadHandlerRaw(bodyData);
            return r;
        }

        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }

        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE"); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s ?? ""); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s ?? ""); }

        public void SetRequestHeader(string name, string value) { m_Headers.Add(new KeyValuePair<string, string>(name, value)); }

        public string GetResponseHeader(string name)
        {
            if (m_ResponseHeaders == null) return null;
            string v;
            return m_ResponseHeaders.TryGetValue(name, out v) ? v : null;
        }

        public Dictionary<string, string> GetResponseHeaders() { return m_ResponseHeaders; }

        [Obsolete("UnityWebRequest.Send is obsolete. Use SendWebRequest instead.")]
        public AsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            HttpRequestMessage msg;
            try { msg = Build(); }
            catch (Exception e)
            {
                Fail(e.Message);
                return m_Op;
            }
            Engine.RequestStarted();
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage resp = await s_Client.SendAsync(msg))
                    {
                        byte[] body = await resp.Content.ReadAsByteArrayAsync();
                        Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Headers.Concat(resp.Content.Headers)) h[kv.Key] = string.Join(", ", kv.Value);
                        m_ResponseHeaders = h;
                        responseCode = (long)resp.StatusCode;
                        if (downloadHandler != null) { downloadHandler.m_Data = body; downloadHandler.isDone = true; }
                        if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = Describe(e);
                    if (downloadHandler != null) { downloadHandler.m_Data = new byte[0]; downloadHandler.isDone = true; }
                }
                finally
                {
                    m_Op.m_Done = true;
                    Engine.RequestEnded();
                }
            });
            return m_Op;
        }

        void Fail(string message)
        {
            isNetworkError = true;
            error = message;
            if (downloadHandler != null) downloadHandler.m_Data = new byte[0];
            m_Op.m_Done = true;
        }

        static string Describe(Exception e)
        {
            for (Exception x = e; x != null; x = x.InnerException)
            {
                if (x is System.Net.Sockets.SocketException)
                {
                    System.Net.Sockets.SocketError code = ((System.Net.Sockets.SocketException)x).SocketErrorCode;
                    return code == System.Net.Sockets.SocketError.HostNotFound || code == System.Net.Sockets.SocketError.TryAgain || code == System.Net.Sockets.SocketError.NoData
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
                }
                if (x is System.Security.Authentication.AuthenticationException) return "Unable to complete SSL connection";
                if (x is TaskCanceledException) return "Request timeout";
            }
            return "Unknown Error";
        }

        HttpRequestMessage Build()
        {
            HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), url);
            if (m_Form != null) msg.Content = m_Form;
            else if (uploadHandler != null && uploadHandler.m_Data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.m_Data);
                msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> h in m_Headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (msg.Content != null) msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    continue;
                }
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value ?? "") && msg.Content != null)
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value ?? "");
            }
            // The default HttpClientHandler does not read an option under this key, so every
            // request is bounded by the shared client's 60-second Timeout instead. Unity aborts
            // after timeout seconds and sets no limit when timeout is 0.
            if (timeout > 0) msg.Options.Set(new HttpRequestOptionsKey<int>("timeout"), timeout);
            return msg;
        }

        /// <summary>
        /// Abort does nothing here, so the background send runs on and still completes the request.
        /// Unity's Abort stops the request and reports it as aborted.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }
}
