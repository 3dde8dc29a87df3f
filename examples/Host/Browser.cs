// Stands in for the player's browser: a Strava authorisation page that the game opens
// (Application.OpenURL) is followed as a browser would follow it, on a background thread: the Strava
// stand-in approves and redirects to the game's listener on localhost:8081. HttpClient does not follow
// an https -> http redirect by itself, so each Location is followed here. Other pages are only printed.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Host
{
    public static class Browser
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
        static bool s_On;

        /// <summary>Follows the Strava pages that the game opens from now on (once is enough).</summary>
        public static void Start()
        {
            if (s_On) return;
            s_On = true;
            Engine.UrlOpened += url =>
            {
                if (url.StartsWith("https://www.strava.com/oauth/")) Task.Run(() => Follow(new Uri(url)));
            };
        }

        static async Task Follow(Uri uri)
        {
            try
            {
                for (int hop = 0; hop < 10; hop++)
                {
                    using (HttpResponseMessage r = await s_Client.GetAsync(uri))
                    {
                        if (r.Headers.Location == null) return;
                        uri = new Uri(uri, r.Headers.Location);
                    }
                }
            }
            catch (Exception e) { Console.WriteLine("browser: " + uri + ": " + e.Message); }
        }
    }
}
