/*
 * Checks internet access in two ways, an HTTP GET through one shared client and a ping, each
 * limited to 3 seconds. Both return 0 when the target answered and 1 otherwise, matching EStatus,
 * and they log the outcome instead of throwing. The shared HttpClient is disposed by a finalizer
 * on a static helper object.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using UnityEngine;

namespace Prinelix
{
    public static class NetworkConnectivity
    {
        /// <summary>What the checks return: 0 when the service answered, 1 when it did not.</summary>
        public enum EStatus { Reachable = 0, Unreachable = 1 }

        /// <summary>
        /// This static field keeps the object alive, so its finalizer, which disposes the shared
        /// client, runs only once the class's statics are released.
        /// </summary>
        private static readonly NetworkConnectivityFinalizer _finalizer = new NetworkConnectivityFinalizer();
        /// <summary>
        /// One client is reused for every check. The 3000 ms timeout turns a hung request into a
        /// cancellation exception, which the catch below reports as unreachable.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(3000) };

        private sealed class NetworkConnectivityFinalizer
        {
            ~NetworkConnectivityFinalizer()
            {
                Unload();
            }
        }

        private static void Unload()
        {
            _httpClient?.Dispose();
        }

        public static async Task<int> CheckHttpConnectivityAsync()
        {
            // The address asked: GAME_CONNECTIVITY_URL when set, else the service's own.
            string url = Environment.GetEnvironmentVariable("GAME_CONNECTIVITY_URL") ?? "https://clients3.google.com/generate_204";
            Debug.Log("Checking internet connectivity: Requesting " + url + " ...");

            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                using (var response = await _httpClient.GetAsync(url))
                {
                    Debug.Log("Checking internet connectivity: Response received: " + $"{response.StatusCode} in {stopwatch.ElapsedMilliseconds}ms");
                    // Any 2xx status counts as reachable: 204 gives 0 and 404 gives 1.
                    return response.IsSuccessStatusCode ? 0 : 1;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return 1;
            }
        }

        public static async Task<int> CheckPingConnectivityAsync()
        {
            Debug.Log("Checking internet connectivity: Pinging 8.8.8.8 ...");

            using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
            {
                try
                {
                    // The second argument is a timeout in milliseconds. A timed-out ping yields a
                    // non-Success status instead of throwing, so it also ends as 1.
                    PingReply reply = await ping.SendPingAsync("8.8.8.8", 3000);

                    if (reply == null)
                    {
                        Debug.LogError("Checking internet connectivity: Ping reply null.");
                        return 1;
                    }

                    Debug.Log("Checking internet connectivity: Response received: " + $"{reply.Status} in {reply.RoundtripTime}ms");
                    return reply.Status == IPStatus.Success ? 0 : 1;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    return 1;
                }
            }
        }
    }
}
