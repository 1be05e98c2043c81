// Stand-in for the Unity engine's WWW: a real HTTP GET through HttpClient in the background, waited on by coroutines.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] data;
        string err;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await client.GetAsync(url);
                    data = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode)
                    {
                        err = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                done = true;
            });
        }

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : 0f;
        public string error => done ? err : null;
        public byte[] bytes => done && data != null ? data : new byte[0];
        public string text => done && data != null ? Encoding.UTF8.GetString(data) : "";
        public override bool keepWaiting => !done;

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);

        public void Dispose()
        {
        }
    }
}
