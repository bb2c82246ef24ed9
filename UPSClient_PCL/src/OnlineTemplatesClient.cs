/*
 * Queries an online templates search endpoint and downloads images. Search sends an async GET with
 * the query and priority in the query string and deserializes a list of results on success, or
 * returns null. DownloadImage copies a response body into a MemoryStream. The base URL setup
 * matches MembersClient: a mapped default, or a caller value with a trailing slash ensured.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace UPSClient_PCL
{
    public class OnlineTemplatesClient
    {
        private readonly string _apiUrl = UpsServiceUrls.Map("https://www.planservice.example/onlinetemplatesservice/api/");
        private readonly int _timeOutInSeconds = 0;

        private const string GetSubscriptionDetailsPath = "Search/";

        /// <summary>
        /// Static, so all instances and callers share this one seven-entry list.
        /// </summary>
        public static List<string> SuggestionList = new List<string>() {
            "Construction","Manufacturing","Software","Academia","Marketing","Event Planning","PM Offices"
        };

        public OnlineTemplatesClient(string apiUrl = null, int timeOutInSeconds = 0)
        {
            if (apiUrl != null)
            {
                _apiUrl = apiUrl;
                if (!_apiUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase))
                {
                    _apiUrl = _apiUrl + "/";
                }
            }
            _timeOutInSeconds = timeOutInSeconds;
        }
        public async Task<List<Models.OnlineTemplates.SearchResponseModel>> Search(Models.OnlineTemplates.SearchRequestModel request)
        {
            using (var client = new HttpClient())
            {
                if (_timeOutInSeconds > 0) client.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);

                var url = _apiUrl + GetSubscriptionDetailsPath;
                // The values are formatted in as they stand. For example, query "Software" and
                // priority 2 give ".../api/Search/?query=Software&priority=2".
                var response = await client.GetAsync(string.Format("{0}?query={1}&priority={2}", url, request.Query,request.Priority));
                if (response.IsSuccessStatusCode)
                {
                    var rc = response.Content;
                    var ser = await rc.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<Models.OnlineTemplates.SearchResponseModel>>(ser);
                }
                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.BadRequest:
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        break;
                }
            }
            return null;

        }

        /// <summary>
        /// Only status 200 counts as success, so any other status, including other 2xx codes,
        /// returns null. No timeout is set on this client. After CopyToAsync the returned stream's
        /// position is at its end, so the caller must reset Position before reading. The caller
        /// also owns disposal.
        /// </summary>
        public async Task<MemoryStream> DownloadImage(string url)
        {
            using (var httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(url);
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {

                    MemoryStream result = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        await stream.CopyToAsync(result);
                    }
                    return result;

                }
                return null;

            }
        }
    }
}
