// Stands in for com.jalmedex.card.remote_configs.RemoteConfigManager, the host's remote config
// client: fetches a named config from the remote-config URL (the server stand-in on this machine)
// and hands it to the game's RemoteConfigHelper.
using System;
using System.Net.Http;
using UnityEngine;

namespace AndroidHost
{
    [JavaClass("com.jalmedex.card.remote_configs.RemoteConfigManager")]
    public class RemoteConfigManager
    {
        public const string RECEIVER_OBJECT = "RemoteConfigHelper";
        public const string RECEIVER_METHOD = "OnConfigRetrieveSuccess";

        private static HttpClient sHttp;

        /// <summary>
        /// Asks for config `name`; on success the game gets OnConfigRetrieveSuccess("name,content")
        /// on the next frame, on failure nothing (the game keeps its cache).
        /// </summary>
        public static void getConfiguration(MainActivity context, string name)
        {
            string content = FetchConfig(name);
            if (content != null)
            {
                Host.SendToUnity(RECEIVER_OBJECT, RECEIVER_METHOD, name + "," + content);
            }
        }

        /// <summary>
        /// GET HostSettings.remoteConfigUrl + name + ".json" with HttpClient
        /// (env SOLITAIRE_CONFIG_URL overrides the settings' address). It waits for the
        /// answer, so the reply keeps its frame order. Returns null on any failure.
        /// </summary>
        private static string FetchConfig(string name)
        {
            string url = HostSettings.remoteConfigUrl + name + ".json";
            try
            {
                if (sHttp == null)
                {
                    sHttp = new HttpClient();
                    sHttp.Timeout = TimeSpan.FromSeconds(10);
                }
                using (HttpResponseMessage response = sHttp.GetAsync(url).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Debug.Log("RemoteConfigManager: " + url + " answered " + (int)response.StatusCode);
                        return null;
                    }
                    return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                Debug.Log("RemoteConfigManager: " + url + " failed: " + e.Message);
                return null;
            }
        }
    }
}
