/*
 * Calls the service's master-subproject operations by posting JSON bodies built with Json.NET from
 * the caller's request models and parsing the JSON replies. Each method creates, configures and
 * disposes its own HttpClient, so instances share only the base address and the default timeout
 * fixed in the constructor. A timeout passed to a call overrides the instance one, and when both
 * are zero or less the client keeps its built-in default of 100 seconds. The two reading methods
 * return null on a failed status, while the save throws.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UPSClient_PCL.src.Models.Subprojects;

namespace UPSClient_PCL.src
{
    public class MasterSubprojectsClient
    {
        /// <summary>
        /// The path constants have no leading '/', and the base is joined to them by plain string
        /// concatenation, so the base must end with '/'.
        /// </summary>
        private readonly string _apiUrl = UpsServiceUrls.Map("https://api.service.example/ups/api/");
        private const string GetSubprojectsInfoPath = "MasterSubprojects/GetSubprojectsInfo";
        private const string SaveSubprojectsInfoPath = "MasterSubprojects/SaveSubprojectsInfo";
        private const string ShouldRefreshSubprojectsPath = "MasterSubprojects/ShouldRefreshSubprojects";
        /// <summary>
        /// Instance-wide timeout in seconds, where zero or less means the call-level value or the
        /// client default applies.
        /// </summary>
        private int _timeOutInSeconds;

        /// <summary>
        /// A non-null apiUrl replaces the default and gets a trailing '/' if it lacks one, e.g.
        /// ".../api" becomes ".../api/"; an empty string is not treated as null here and becomes
        /// "/".
        /// </summary>
        public MasterSubprojectsClient(string apiUrl = null, int timeOutInSeconds = 0)
        {
            if (apiUrl != null)
            {
                _apiUrl = apiUrl;
                if (!_apiUrl.EndsWith("/", StringComparison.Ordinal))
                {
                    _apiUrl += "/";
                }
            }
            _timeOutInSeconds = timeOutInSeconds;
        }
        public List<SubprojectInfoResponse> GetSubprojectsInfo(GetSubprojectsInfoRequest request, int timeOutInSeconds = 0)
        {
            using (var httpClient = new HttpClient())
            {

                var json = JsonConvert.SerializeObject(request);

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (timeOutInSeconds > 0)
                {
                    // new TimeSpan(0, 0, s) normalizes the seconds, so 90 gives one minute thirty;
                    // the timeout has to be set before PostAsync, because the client allows no
                    // changes after its first request.
                    httpClient.Timeout = new TimeSpan(0, 0, timeOutInSeconds);
                }
                else if (_timeOutInSeconds > 0)
                {
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                }

                // Blocks with .Result, so transport errors and timeouts arrive wrapped in
                // AggregateException.
                var response = httpClient.PostAsync(_apiUrl + GetSubprojectsInfoPath, content).Result;

                if (response.IsSuccessStatusCode)
                {
                    // Parse the response body.
                    var resultContent = response.Content.ReadAsStringAsync().Result;
                    var resultParsed = JsonConvert.DeserializeObject<GetSubprojectsInfoResponse>(resultContent);
                    // Returns the list as parsed, and no error field of the reply is examined.
                    return resultParsed.SubprojectsInfo;
                }

                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.BadRequest:
                        break;
                    case System.Net.HttpStatusCode.Forbidden:
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        break;
                    case System.Net.HttpStatusCode.PaymentRequired:
                        break;
                    default:
                        break;
                }

                // Non-success statuses fall through the switch to this null return, which callers
                // must check for.
                return null;
            }
        }

        /// <summary>
        /// Sends to the SaveSubprojectsInfo path; a failed save throws HttpRequestException.
        /// </summary>
        public void SaveSubscriptionInfo(SaveSubprojectsInfoRequest request, int timeOutInSeconds = 0)
        {
            using (var httpClient = new HttpClient())
            {

                var json = JsonConvert.SerializeObject(request);

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (timeOutInSeconds > 0)
                {
                    httpClient.Timeout = new TimeSpan(0, 0, timeOutInSeconds);
                }
                else if (_timeOutInSeconds > 0)
                {
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                }

                // The reply body is never read, because only the status decides the outcome.
                var response = httpClient.PostAsync(_apiUrl + SaveSubprojectsInfoPath, content).Result;

                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.BadRequest:
                        break;
                    case System.Net.HttpStatusCode.Forbidden:
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        break;
                    case System.Net.HttpStatusCode.PaymentRequired:
                        break;
                    default:
                        break;
                }

                response.EnsureSuccessStatusCode();
            }
        }
        /// <summary>
        /// Unlike the other two methods this one is asynchronous, and the using block spans the
        /// await, so the client is disposed only after the reply has been read; it returns the
        /// parsed list on success and null on a failed status.
        /// </summary>
        public async Task<List<SubprojectsRefresh>> ShouldRefreshSubprojects(SubprojectRefreshRequest request, int timeOutInSeconds = 0)
        {
            using (var httpClient = new HttpClient())
            {

                var json = JsonConvert.SerializeObject(request);

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (timeOutInSeconds > 0)
                {
                    httpClient.Timeout = new TimeSpan(0, 0, timeOutInSeconds);
                }
                else if (_timeOutInSeconds > 0)
                {
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                }

                var response = await httpClient.PostAsync(_apiUrl + ShouldRefreshSubprojectsPath, content);

                if (response.IsSuccessStatusCode)
                {
                    // Parse the response body.
                    var resultContent = response.Content.ReadAsStringAsync().Result;
                    var resultParsed = JsonConvert.DeserializeObject<SubprojectsRefreshResponse>(resultContent);
                    return resultParsed.SubprojectsRefreshList;
                }

                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.BadRequest:
                        break;
                    case System.Net.HttpStatusCode.Forbidden:
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        break;
                    case System.Net.HttpStatusCode.PaymentRequired:
                        break;
                    default:
                        break;
                }

                return null;
            }
        }
    }
}
