using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UPSClient_PCL
{
    /// <summary>
    /// Shared transport of the JSON clients: each call posts the serialized request to the base URL
    /// plus the path with its own HttpClient, and any non-success status returns default(T).
    /// </summary>
    public class UPSClient
    {
        protected readonly string _appSecret = "YOUR_APP_SECRET";
        private readonly string _apiUrl = UpsServiceUrls.Map("https://api.subscriptions.example/ups/api/");
        private int _timeOutInSeconds = 0;

        /// <summary>
        /// A null apiUrl keeps the built-in base URL, and a missing trailing slash is added.
        /// </summary>
        public UPSClient(string apiUrl = null, int timeOutInSeconds = 0)
        {
            if (apiUrl != null)
            {
                _apiUrl = apiUrl;
                if (!_apiUrl.EndsWith("/", StringComparison.Ordinal))
                    _apiUrl += "/";
            }
            _timeOutInSeconds = timeOutInSeconds;
        }

        /// <summary>
        /// Blocks on .Result, so a transport failure surfaces as an AggregateException.
        /// </summary>
        protected T RequestResponse<T>(object request, string path, int timeOutInSeconds)
        {
            return Task.Run(() => RequestResponseAsync<T>(request, path, timeOutInSeconds)).Result;
        }

        protected async Task<T> RequestResponseAsync<T>(object request, string path, int timeOutInSeconds)
        {
            using (var httpClient = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                // A positive per-call timeout overrides the instance timeout.
                if (timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, timeOutInSeconds);
                else if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                var response = await httpClient.PostAsync(_apiUrl + path, stringContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(responseString);
                }
                return default(T);
            }
        }
    }
}
