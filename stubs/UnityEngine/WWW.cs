// Stand-in for the Unity engine's WWW: a real HTTP GET through HttpClient in the background, waited on by coroutines.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] data;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await client.GetAsync(url);
                    data = await r.Content.ReadAsByteArrayAsync();
                }
                catch (Exception)
                {
                }
                done = true;
            });
        }

        public string text => done && data != null ? Encoding.UTF8.GetString(data) : "";
        public override bool keepWaiting => !done;

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }
}
