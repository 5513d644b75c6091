// Stand-in for Unity's UnityEngine.WWW (the engine is not available here): file:// and plain paths are read with File
// at once; http(s) goes through HttpClient in the background; isDone/error/bytes/text/texture/progress as Unity's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly string m_url; volatile bool m_done; string m_error; byte[] m_bytes;
        Texture2D m_tex;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                Task.Run(() => Http(url, postData, headers));
            else ReadFile(url);
        }
        void ReadFile(string url)
        {
            var p = url ?? "";
            if (p.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) p = p.Substring(4);
            if (p.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) p = Uri.UnescapeDataString(p.Substring(7));
            try { m_bytes = File.ReadAllBytes(p); }
            catch (Exception) { m_error = "Couldn't open file " + p; }
            m_done = true;
        }
        async Task Http(string url, byte[] post, Dictionary<string, string> headers)
        {
            try
            {
                using var req = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (post != null) { req.Content = new ByteArrayContent(post); req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded"); }
                if (headers != null)
                    foreach (var kv in headers)
                        if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null) { req.Content.Headers.Remove(kv.Key); req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value); }
                using var resp = await s_http.SendAsync(req).ConfigureAwait(false);
                var b = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                m_bytes = b;
                if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { m_error = (e.InnerException ?? e).Message; }
            finally { m_done = true; }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public override bool keepWaiting => !m_done;
        public bool isDone => m_done;
        public string url => m_url;
        public float progress => m_done ? 1f : 0f;
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done ? m_bytes ?? new byte[0] : new byte[0];
        public string text => m_done ? Resources.DecodeText(m_bytes) : "";
        public Texture2D texture
        {
            get
            {
                if (m_tex != null || !m_done) return m_tex;
                m_tex = new Texture2D(2, 2); if (m_bytes == null || !m_tex.LoadImage(m_bytes)) m_tex = Texture2D.Blank();
                return m_tex;
            }
        }
        public void Dispose() { }
    }
}
