// Stand-in for the engine's web request (UnityEngine.WWW): a real HTTP GET. It never goes to the
// address written in the game: every request goes to the host:port named by GAME_WEB_HOST (by
// default 127.0.0.1:8091 on this machine), with the URL's path and query kept.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task request;
        public string error, text;

        public WWW(string url)
        {
            string target = "http://" + (Environment.GetEnvironmentVariable("GAME_WEB_HOST") ?? "127.0.0.1:8091") + new Uri(url).PathAndQuery;
            Debug.Log("www GET " + target);
            request = Send(target);
        }

        public bool isDone { get { return request.IsCompleted; } }

        async Task Send(string target)
        {
            try {
                text = await client.GetStringAsync(target);
            } catch (Exception e) {
                error = e.Message;
            }
        }
    }
}
