// Stand-in for UnityEngine (not the engine): UnityWebRequest GET; file:// URLs read from disk, others through HttpClient, both finishing at once.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient();

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = new Uri(url).LocalPath;
                    if (File.Exists(path)) downloadHandler.data = File.ReadAllBytes(path);
                    else error = "Cannot connect to destination host: " + path;
                }
                else
                {
                    // Blocks the calling thread until the response is read; Unity's SendWebRequest
                    // returns at once.
                    using var response = http.GetAsync(url).GetAwaiter().GetResult();
                    downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e) { error = e.Message; }
            isDone = true;
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Empty here; Unity's Dispose frees the request's native memory and handlers.
        /// </summary>
        public void Dispose() { }
    }
}
