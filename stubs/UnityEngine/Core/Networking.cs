// Stand-in for WWW, WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP through one HttpClient, GAME_HOSTS-mapped, done on the loop thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class HttpResult
    {
        public long status;
        public string statusLine;
        public byte[] body = new byte[0];
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string networkError;
    }

    internal static class Http
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        internal static string MapUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;
            string u = url.Contains("://") ? url : "http://" + url;
            if (!Uri.TryCreate(u, UriKind.Absolute, out var uri)) return url;
            var hosts = EngineLoop.Hosts;
            if (hosts.TryGetValue(uri.Authority, out var b) || hosts.TryGetValue(uri.Host, out b))
                return b.TrimEnd('/') + uri.PathAndQuery;
            return u;
        }

        internal static void Send(string method, string url, byte[] body, Dictionary<string, string> headers, int timeoutSeconds, Action<HttpResult> done)
        {
            var task = Run(method, url, body, headers, timeoutSeconds);
            task.ContinueWith(t => EngineLoop.Post(() => done(t.Result)), TaskScheduler.Default);
        }

        static async Task<HttpResult> Run(string method, string url, byte[] body, Dictionary<string, string> headers, int timeoutSeconds)
        {
            var r = new HttpResult();
            using var cts = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource();
            try
            {
                var req = new HttpRequestMessage(new HttpMethod(method), MapUrl(url));
                string contentType = null;
                if (body != null) req.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var kv in headers)
                    {
                        if (kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = kv.Value; continue; }
                        if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) req.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                if (req.Content != null)
                {
                    req.Content.Headers.Remove("Content-Type");
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                }
                using var resp = await client.SendAsync(req, cts.Token).ConfigureAwait(false);
                r.status = (long)resp.StatusCode;
                r.statusLine = "HTTP/" + resp.Version.ToString(2) + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                r.body = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) r.headers[h.Key] = string.Join(", ", h.Value);
                r.headers["STATUS"] = r.statusLine;
            }
            catch (OperationCanceledException) { r.networkError = "Request timeout"; }
            catch (HttpRequestException e) { r.networkError = e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound ? "Cannot resolve destination host" : "Cannot connect to destination host"; }
            catch (Exception e) { r.networkError = e.Message; }
            return r;
        }

        internal static string Escape(string s, Encoding e = null) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        internal static string Unescape(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----FormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
        bool binary;

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => fields.Add((fieldName, e.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            binary = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = binary ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!binary)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Http.Escape(f.name) + "=" + Http.Escape(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\n");
                    if (f.file == null) W("Content-Disposition: form-data; name=\"" + f.name + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    else W("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        HttpResult res;
        bool done;
        public string url { get; }
        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Http.Send(postData == null ? "GET" : "POST", url, postData, headers, 0, r => { res = r; done = true; });
        }
        public WWW(string url, string postData, Dictionary<string, string> headers) : this(url, Encoding.UTF8.GetBytes(postData ?? ""), headers) { }

        public override bool keepWaiting => !done;
        public bool isDone => done;
        /// <summary>
        /// Progress here is only 0 before completion and 1 after, unlike Unity, which reports
        /// fractional upload and download progress while the request runs.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public float uploadProgress => done ? 1f : 0f;
        public int bytesDownloaded => res?.body.Length ?? 0;
        public byte[] bytes => done ? res.body : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(res.body) : "";
        public string error => !done ? null : res.networkError ?? (res.status >= 400 ? res.statusLine.Substring(res.statusLine.IndexOf(' ') + 1) : null);
        public Dictionary<string, string> responseHeaders => res?.headers ?? new Dictionary<string, string>();
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (done && res.body.Length > 0) t.LoadImage(res.body); return t; } }
        public Texture2D textureNonReadable => texture;
        public void LoadImageIntoTexture(Texture2D tex) { if (done && tex != null) tex.LoadImage(res.body); }
        public AudioClip GetAudioClip() => GetAudioClip(false);
        /// <summary>
        /// Returns a blank clip and ignores the downloaded bytes and all flags, unlike Unity, which
        /// decodes the response into an audio clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD) => (AudioClip)Placeholders.Blank(typeof(AudioClip));
        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD);
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => GetAudioClip(threeD);
        /// <summary>
        /// Empty here, unlike Unity, where disposing a WWW aborts the request and frees its
        /// resources.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) => Http.Escape(s);
        /// <summary>
        /// The encoding argument is ignored and UTF-8 escaping is always used, unlike Unity, which
        /// escapes with the given encoding.
        /// </summary>
        public static string EscapeURL(string s, Encoding e) => Http.Escape(s);
        public static string UnEscapeURL(string s) => Http.Unescape(s);
        public static string UnEscapeURL(string s, Encoding e) => Http.Unescape(s);
        /// <summary>
        /// Downloads every time and ignores the version, unlike Unity, which keeps a versioned
        /// cache and loads from it when present.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] buf;
        public bool isDone { get; internal set; }
        public virtual byte[] data => buf;
        public virtual string text => buf == null ? null : Encoding.UTF8.GetString(buf);
        internal virtual void Receive(byte[] b) { buf = b; isDone = true; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override void Receive(byte[] b)
        {
            base.Receive(b);
            // The file is written only after the whole body has arrived, and removeFileOnAbort is
            // never read, unlike Unity, which streams the data to disk as it arrives.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, b);
        }
    }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored and the texture is always built the same way, unlike Unity,
        /// where it controls whether the pixel data stays accessible from scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); if (buf != null && buf.Length > 0) tex.LoadImage(buf); } return tex; } }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        readonly Dictionary<string, string> reqHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        HttpResult res;
        UnityWebRequestAsyncOperation op;

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value?.ToString(); }
        public string method { get; set; } = "GET";
        public int timeout { get; set; }
        /// <summary>
        /// redirectLimit, chunkedTransfer and useHttpContinue are stored but never read when
        /// sending, unlike Unity, which applies them to the request. Redirects follow the
        /// HttpClient handler's defaults.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { this.url = uri?.ToString(); }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(Http.Escape(postData) ?? "")) { contentType = "application/x-www-form-urlencoded" });
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(formData?.data ?? new byte[0]));
            if (formData != null) r.uploadHandler.contentType = formData.headers["Content-Type"];
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = Encoding.UTF8.GetBytes(SerializeForm(formFields));
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
        }
        static string SerializeForm(Dictionary<string, string> f) => f == null ? "" : string.Join("&", f.Select(kv => Http.Escape(kv.Key) + "=" + Http.Escape(kv.Value)));
        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields) => Encoding.UTF8.GetBytes(SerializeForm(formFields));
        public static string EscapeURL(string s) => Http.Escape(s);
        public static string EscapeURL(string s, Encoding e) => Http.Escape(s);
        public static string UnEscapeURL(string s) => Http.Unescape(s);
        public static string UnEscapeURL(string s, Encoding e) => Http.Unescape(s);

        public void SetRequestHeader(string name, string value) => reqHeaders[name] = value;
        public string GetRequestHeader(string name) => reqHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => res != null && res.headers.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => res?.headers;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (op != null) return op;
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            var headers = new Dictionary<string, string>(reqHeaders, StringComparer.OrdinalIgnoreCase);
            byte[] body = uploadHandler?.data;
            if (body != null && !headers.ContainsKey("Content-Type") && uploadHandler.contentType != null) headers["Content-Type"] = uploadHandler.contentType;
            Http.Send(method, url, body, headers, timeout, r =>
            {
                res = r;
                if (r.networkError == null) downloadHandler?.Receive(r.body);
                op.isDone = true;
            });
            return op;
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public void Abort() { if (op != null && !op.isDone) { res = new HttpResult { networkError = "Request aborted" }; op.isDone = true; } }

        public bool isDone => op != null && op.isDone;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public Result result => res == null ? Result.InProgress : res.networkError != null ? Result.ConnectionError : res.status >= 400 ? Result.ProtocolError : Result.Success;
        public string error => res == null ? null : res.networkError ?? (res.status >= 400 ? res.statusLine : null);
        public long responseCode => res?.status ?? -1;
        /// <summary>
        /// Progress here is only 0 before completion and 1 after, unlike Unity, which reports
        /// fractional values during the transfer.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes => (ulong)(res?.body.Length ?? 0);
        public ulong uploadedBytes => (ulong)(uploadHandler?.data?.Length ?? 0);
        public bool isModifiable => op == null;
        /// <summary>
        /// Empty here, unlike Unity, which releases the request and disposes its handlers as
        /// disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose direct.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
        /// <summary>
        /// nonReadable is ignored, unlike Unity, which uses it to choose a non-readable texture.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }
}
