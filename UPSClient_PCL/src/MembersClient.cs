/*
 * Calls three member endpoints. Each method serializes the request to JSON, POSTs it with a fresh
 * HttpClient to the base URL plus a fixed path, waits synchronously on the result, and
 * deserializes the body when the status is successful. Every non-success status returns null. The
 * base URL is either the mapped default or a caller-supplied value with a trailing slash ensured.
 * MembersRequest and MembersResponse are the payload shapes, and both use the nested MemberModel.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;

namespace UPSClient_PCL
{
    public class MembersClient
    {
        /// <summary>
        /// The default goes through UpsServiceUrls.Map and is replaced in the constructor when
        /// apiUrl is non-null.
        /// </summary>
        private readonly string _apiUrl = UpsServiceUrls.Map("https://www.planservice.example/ups/api/");

        private const string GetOrganizationMembersPath = "Members/GetOrganizationMembers";
        private const string AddOrganizationMembersPath = "Members/AddOrganizationMembers";
        private const string SetDivisionsPath = "Members/SetDivisions";
        /// <summary>
        /// Only values above zero are applied to HttpClient.Timeout, so 0 or a negative value
        /// leaves the client's own default.
        /// </summary>
        private int _timeOutInSeconds = 0;
        public MembersClient(string apiUrl = null, int timeOutInSeconds = 0)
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



        /// <summary>
        /// Waits on the POST through .Result. Network, timeout or JSON exceptions are not caught
        /// here and reach the caller, with the task exceptions wrapped in AggregateException.
        /// </summary>
        public Models.SetDivisionsResponse SetDivisions(Models.SetDivisionsRequest request)
        {
            using (var client = new HttpClient())
            {
                string jSon = JsonConvert.SerializeObject(request);

                var content = new StringContent(jSon, UTF8Encoding.UTF8, "application/json");
                // The timeout is seconds-only, so 90 gives a TimeSpan of 1 minute 30 seconds.
                if (_timeOutInSeconds > 0) client.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);

                var response = client.PostAsync(_apiUrl + SetDivisionsPath, content).Result;
                if (response.IsSuccessStatusCode)
                {
                    var rc = response.Content;
                    var ser = rc.ReadAsStringAsync().Result;
                    return JsonConvert.DeserializeObject<Models.SetDivisionsResponse>(ser);
                }
                // Every case only breaks. Any non-success status, listed here or not, therefore
                // ends at the return null below.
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
                }
            }
            return null;

        }
        /// <summary>
        /// The whole call sits in a try/catch that turns any exception into null. A caller cannot
        /// tell a thrown failure from an error status, since both return null.
        /// </summary>
        public MembersResponse GetOrganizationMembers(MembersRequest request)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    string jSon = JsonConvert.SerializeObject(request);

                    var content = new StringContent(jSon, UTF8Encoding.UTF8, "application/json");
                    if (_timeOutInSeconds > 0) client.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);

                    var response = client.PostAsync(_apiUrl + GetOrganizationMembersPath, content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var rc = response.Content;
                        var ser = rc.ReadAsStringAsync().Result;
                        return JsonConvert.DeserializeObject<MembersResponse>(ser);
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
                    }
                }
                return null;
            }
            catch (Exception)
            {
               return null;
            }
        }
        /// <summary>
        /// Follows the same steps as SetDivisions, including letting exceptions propagate. Members
        /// to add travel in the request's InsertList.
        /// </summary>
        public MembersResponse AddOrganizationMembers(MembersRequest request)
        {
            using (var client = new HttpClient())
            {
                string jSon = JsonConvert.SerializeObject(request);

                var content = new StringContent(jSon, UTF8Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0) client.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);

                var response = client.PostAsync(_apiUrl + AddOrganizationMembersPath, content).Result;
                if (response.IsSuccessStatusCode)
                {
                    var rc = response.Content;
                    var ser = rc.ReadAsStringAsync().Result;
                    return JsonConvert.DeserializeObject<MembersResponse>(ser);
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
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Email and Token are serialized with every members call. InsertList reuses the response's
    /// nested MemberModel type.
    /// </summary>
    public class MembersRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }

        public List<MembersResponse.MemberModel> InsertList { get; set; }

    }

    /// <summary>
    /// The JSON body of a successful call is deserialized into this type. MembersList holds one
    /// Name/Email pair per member.
    /// </summary>
    public class MembersResponse
    {
        public string MessageKey { get; set; }
        public string MessageParam { get; set; }
        public List<MemberModel> MembersList { get; set; }
        /// <summary>
        /// Nested here but also referenced by MembersRequest.InsertList, so changing it alters both
        /// payloads.
        /// </summary>
        public class MemberModel
        {
            public string Name { get; set; }
            public string Email { get; set; }
        }

    }
}
