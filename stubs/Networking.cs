// Stand-in for UnityWebRequest and WWW: real HTTP requests made with HttpClient. A setting
// (HostMap) points the host names the code names at this machine, so nothing leaves it.
// Written from what src/ calls; it is not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>The setting that maps a host name to a base URL on this machine.</summary>
    public static class HostMap
    {
        static Dictionary<string, string> Map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static void Set(string host, string baseUrl) => Map[host] = baseUrl.TrimEnd('/');

        internal static string Resolve(string url)
        {
            var uri = new Uri(url);
            return Map.TryGetValue(uri.Host, out var local) ? local + uri.PathAndQuery : url;
        }

        /// <summary>
        /// Every request here gives up after 10 seconds and reports code 0 with the exception's
        /// message, whereas a UnityWebRequest's timeout defaults to 0, meaning no limit.
        /// </summary>
        static HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>Sends the request off the main thread; the result is read once it is done.</summary>
        internal static Task<(long code, string body, string error)> Send(string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            // With Application.internetReachability set to NotReachable, the request fails at once
            // without being sent, with code 0 and a fixed message; in Unity that setting is
            // informational only and requests are still attempted.
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return Task.FromResult((0L, "", "Cannot resolve destination host"));
            return Task.Run(async () =>
            {
                try
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), Resolve(url));
                    if (body != null) msg.Content = new ByteArrayContent(body);
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            msg.Content ??= new ByteArrayContent(new byte[0]);
                            msg.Content.Headers.Remove("Content-Type");
                            msg.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                        }
                        else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    var response = await Client.SendAsync(msg);
                    var text = await response.Content.ReadAsStringAsync();
                    long code = (long)response.StatusCode;
                    return (code, text, code >= 400 ? $"HTTP/1.1 {code} {response.ReasonPhrase}" : null);
                }
                catch (Exception e)
                {
                    return (0L, "", e.Message);
                }
            });
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        public string url;
        public string method;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { request = this };
            HostMap.Send(method, url, uploadHandler?.data, _headers).ContinueWith(t =>
            {
                var (code, body, err) = t.Result;
                responseCode = code;
                error = err;
                isNetworkError = code == 0;
                isHttpError = code >= 400;
                if (downloadHandler != null) downloadHandler.text = body;
                op.progress = 1f;
                op.isDone = true;
            }, TaskScheduler.Default);
            return op;
        }

        /// <summary>The request holds nothing native here, so there is nothing to release.</summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<string> _fields = new List<string>();
        public void AddField(string fieldName, string value) => _fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields));
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool _done;
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => _done;
        public override bool keepWaiting => !_done;

        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Networking.HostMap.Send(postData == null ? "GET" : "POST", url, postData, headers).ContinueWith(t =>
            {
                var (code, body, err) = t.Result;
                text = body;
                error = err;
                _done = true;
            }, System.Threading.Tasks.TaskScheduler.Default);
        }

        public void Dispose() { }
    }
}
