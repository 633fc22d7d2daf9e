// Stand-in for the Unity engine's web requests: a real HTTP GET over HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests time out after ten seconds here, unlike Unity, whose requests have no timeout
        /// unless one is set.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        string url;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        /// <summary>Null on success.</summary>
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Fetch() };

        async Task Fetch()
        {
            try
            {
                using (var response = await http.GetAsync(url))
                {
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() { }
    }
}
