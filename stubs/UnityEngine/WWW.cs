// Stand-in for the Unity engine's WWW: a real HTTP GET, started by its constructor. When the environment variable
// WWW_BASE_URL is set, it replaces the scheme and host of every request, keeping path and query.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task<HttpResponseMessage> request;
        private bool finished;
        private byte[] bytes = Array.Empty<byte>();
        private string failure;

        public WWW(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable("WWW_BASE_URL");
            if (!string.IsNullOrEmpty(baseUrl)) url = baseUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
            request = client.GetAsync(url);
        }

        public bool isDone => request.IsCompleted;

        /// <summary>Form-encodes text for a query: '+' for a space, %XX for the rest.</summary>
        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);

        public void Dispose()
        {
            if (request.IsCompletedSuccessfully) request.Result.Dispose();
        }

        /// <summary>Null on a 2xx answer, else the reason.</summary>
        public string error => Finish().failure;

        public string text => System.Text.Encoding.UTF8.GetString(Finish().bytes);

        /// <summary>A texture with the size read from the PNG that came back, or null when none did.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] png = Finish().bytes;
                if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
                return new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
            }
        }

        private static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        /// <summary>Waits for the download to end.</summary>
        internal WWW Finish()
        {
            if (finished) return this;
            finished = true;
            try
            {
                HttpResponseMessage response = request.GetAwaiter().GetResult();
                bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) failure = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            return this;
        }
    }
}
