// Stand-in for UnityEngine.WWW: a real HTTP request, done synchronously in the constructor so runs repeat.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        /// <summary>
        /// Requests give up after ten seconds, and the exception's message becomes the error;
        /// Unity's WWW has no timeout of its own.
        /// </summary>
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, WWWForm form) : this(url, form.data) { }

        // GET when postData is null, else POST of the url-encoded form data.
        WWW(string url, byte[] postData)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage response = _client.Send(request))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        response.Content.ReadAsStream().CopyTo(ms);
                        _bytes = ms.ToArray();
                    }
                    if (!response.IsSuccessStatusCode) _error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                _error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        /// <summary>
        /// Always true, since the constructor has already waited for the reply, unlike Unity, where
        /// isDone stays false while the request runs.
        /// </summary>
        public bool isDone { get { return true; } }
        public string error { get { return _error; } }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }

        // The placeholder texture holds no pixels, so there is nothing to decode into.
        public void LoadImageIntoTexture(Texture2D tex) { }

        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
