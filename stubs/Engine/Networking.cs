// Stand-in for Unity's web requests (UnityEngine.WWW, WWWForm and UnityEngine.Networking): real HTTP
// with HttpClient. A request finishes before it is yielded. When the environment variable STUBS_URL is
// set, a request to any host but this machine goes to that address instead, path and query kept.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    internal static class Http
    {
        static readonly HttpClient client = new HttpClient();

        public static (long code, string text, string error) Send(string method, string url, HttpContent content, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            try
            {
                var uri = new Uri(url);
                string stubs = Environment.GetEnvironmentVariable("STUBS_URL");
                if (!string.IsNullOrEmpty(stubs) && !uri.IsLoopback)
                {
                    uri = new Uri(new Uri(stubs), uri.PathAndQuery);
                }
                var request = new HttpRequestMessage(new HttpMethod(method), uri) { Content = content };
                foreach (var header in headers ?? new Dictionary<string, string>())
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value)) content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using var response = client.Send(request);
                string text = response.Content.ReadAsStringAsync().Result;
                return ((long)response.StatusCode, text, response.IsSuccessStatusCode ? null : ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (0, string.Empty, e.Message);
            }
        }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        /// <summary>
        /// Adding a field name twice keeps only the last value here, whereas Unity's WWWForm sends
        /// every added field.
        /// </summary>
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
        public void AddField(string fieldName, int i) => fields[fieldName] = i.ToString();
    }

    /// <summary>GET with a url alone, POST with a form.</summary>
    public class WWW : YieldInstruction, IDisposable
    {
        public readonly string text;
        public readonly string error;

        public WWW(string url) => (_, text, error) = Http.Send("GET", url, null);
        public WWW(string url, WWWForm form) => (_, text, error) = Http.Send("POST", url, new FormUrlEncodedContent(form.fields));

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] data; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }
    public class DownloadHandler { public string text { get; internal set; } }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public AsyncOperation SendWebRequest()
        {
            var content = uploadHandler == null ? null : new ByteArrayContent(uploadHandler.data);
            (responseCode, string text, _) = Http.Send(method, url, content, headers);
            if (downloadHandler != null) downloadHandler.text = text;
            return new AsyncOperation();
        }

        public void Dispose() { }
    }
}
