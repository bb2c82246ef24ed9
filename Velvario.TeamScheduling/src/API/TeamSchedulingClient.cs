/*
 * Posts the stored email and token, the last update time and the known file ids to the scheduling
 * service, and returns the service's list of updates. The credentials and the beta switch are read
 * from TeamSchedulingAppInterop on each call. The endpoint string passes through
 * UpsServiceUrls.Map, and one HttpClient is shared by all calls.
 */
using Velvario.TeamScheduling.API.Models;
using Newtonsoft.Json;
using UPSClient_PCL;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Velvario.TeamScheduling.API
{
    internal class TeamSchedulingClient
    {
        #region Constants.

        const string LiveApiEndpoint = "https://www.scheduling-service.example/ups/api/TeamScheduling/GetUpdates";
        const string BetaApiEndpoint = "https://www.scheduling-service.example/upsbeta/api/TeamScheduling/GetUpdates";

        #endregion

        #region Private static variables.

        /// <summary>
        /// One static HttpClient is reused for every request instead of creating one per call,
        /// which avoids building a new connection pool each time.
        /// </summary>
        static readonly HttpClient m_HttpClient = new HttpClient();

        #endregion

        #region Methods.

        static string GetApiEndpoint()
        {
            if (TeamSchedulingAppInterop.GetUseBetaServices())
            {
                return BetaApiEndpoint;
            }
            return LiveApiEndpoint;
        }

        #endregion

        #region Public static methods.

        public async static Task<UpdateResponse[]> GetTeamSchedulingUpdates(string[] currentProjectIds, DateTime lastUpdate)
        {
            var upsEmail = TeamSchedulingAppInterop.GetUpsEmail();
            var upsToken = TeamSchedulingAppInterop.GetUpsToken();
            // Without both credentials no request is sent, and callers get an empty array rather
            // than null.
            if (string.IsNullOrEmpty(upsEmail) || string.IsNullOrEmpty(upsToken))
            {
                // Return empty set of updates.
                return new UpdateResponse[] { };
            }

            var request = new GetUpdatesRequest()
            {
                Email = upsEmail,
                Token = upsToken,
                LastUpdate = lastUpdate,
                CurrentFileIds = currentProjectIds
            };
            var jsonRequest = JsonConvert.SerializeObject(request);
            var contentToPost = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

            // The endpoint is chosen on every call, so switching to beta services takes effect
            // without a restart; the UPS_SERVICES setting (UpsServiceUrls) replaces its host.
            var response = await m_HttpClient.PostAsync(UpsServiceUrls.Map(GetApiEndpoint()), contentToPost);

            // A non-success status throws HttpRequestException here, so the body is parsed only
            // for successful replies.
            response.EnsureSuccessStatusCode();

            // Get content from response.
            var responseJson = await response.Content.ReadAsStringAsync();

            // A JSON body of null deserializes to null rather than to an empty array.
            return JsonConvert.DeserializeObject<UpdateResponse[]>(responseJson);
        }

        #endregion
    }
}
