/*
 * Wraps the team endpoints of the service in blocking JSON POST calls. Each public method
 * serializes its request with Json.NET, opens a fresh HttpClient, applies the stored timeout when
 * it is positive, posts to the base address joined with a fixed relative path, and parses the JSON
 * reply. The constructor fixes the base address and timeout; these two fields are the only state
 * the methods share, and calls need no set order. Failures come back in one of three ways,
 * depending on the method: a null or false result, an UpsApiException built from a parsed error
 * body, or an exception from the transport or from EnsureSuccessStatusCode.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UPSClient_PCL.Models;
using UPSClient_PCL.src.Errors;
using UPSClient_PCL.src.Models.Members;

namespace UPSClient_PCL.src
{
    /// <summary>
    /// Team management calls against the service API. Most calls rethrow server error bodies as
    /// UpsApiException; GetTeam returns null instead.
    /// </summary>
    public sealed class TeamClient
    {
        /// <summary>
        /// Relative paths appended to m_ApiUrl by plain string concatenation, so they rely on the
        /// base ending in a slash: a base of ".../api/" plus "Team/AddMember" gives
        /// ".../api/Team/AddMember".
        /// </summary>
        private const string GetTeamMembersInfoPath = "Team/GetTeamMembersInfo";
        private const string AddNewTeamMemberPath = "Team/AddMember";
        private const string RemoveTeamMemberPath = "Team/RemoveTeamMember";
        private const string UpdateTeamMemberPath = "Team/UpdateMember";
        private const string ResetTeamMemberPasswordPath = "Team/ResetTeamMemberPassword";
        private const string CanBeInvitedPath = "Team/IsUserInAnotherTeam";
        private const string SendTeamInvitationPath = "Team/SendTeamInvitation";

        /// <summary>
        /// Default base address; a constructor argument replaces it and gains a trailing slash if
        /// it lacks one.
        /// </summary>
        private readonly string m_ApiUrl = UpsServiceUrls.Map("https://www.portal.example/ups/api/");
        /// <summary>
        /// Seconds handed to HttpClient.Timeout on every call; it is set only in the constructor.
        /// </summary>
        private int m_TimeOutInSeconds = 0;

        public TeamClient(string apiUrl = null, int timeOutInSeconds = 0)
        {
            // Only null keeps the default address; an empty string passes this test and ends up as
            // "/" after the slash check below.
            if (apiUrl != null)
            {
                m_ApiUrl = apiUrl;

                // The ordinal check looks only at the last character: ".../api" becomes
                // ".../api/", while ".../api/" is left unchanged.
                if (!m_ApiUrl.EndsWith("/", StringComparison.Ordinal))
                {
                    m_ApiUrl += "/";
                }
            }

            // Only positive values are applied as a timeout; zero keeps the HttpClient default.
            m_TimeOutInSeconds = timeOutInSeconds;
        }

        /// <summary>
        /// Swallows every failure, including network errors and bad JSON, and returns null.
        /// </summary>
        public GetTeamMembersInfoResponse GetTeam(GetTeamMembersInfoRequest request)
        {
            // The try wraps the whole body, so a failure in serialization, in the timeout setter,
            // in the POST or in parsing the reply ends as null. Because .Result wraps transport
            // errors in AggregateException, the general catch takes those too.
            try
            {
                // Each call creates and disposes its own client, so no connection is reused
                // between calls and the timeout set below applies only to this request.
                using (var client = new HttpClient())
                {
                    // A null request serializes to the JSON text null, which is still posted.
                    var requestSerialized = JsonConvert.SerializeObject(request);

                    // StringContent sends the text as UTF-8 with the header Content-Type:
                    // application/json; charset=utf-8.
                    var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                    if (m_TimeOutInSeconds > 0)
                    {
                        // new TimeSpan(0, 0, 90) is one minute thirty seconds. HttpClient rejects
                        // a timeout above Int32.MaxValue milliseconds (about 2,147,483 seconds)
                        // with ArgumentOutOfRangeException. Here the catch turns that into null,
                        // while the other methods let it reach the caller.
                        client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);
                    }

                    // .Result blocks the calling thread until the reply arrives; a timeout faults
                    // the task, and the catch below then returns null.
                    var response =
                        client.PostAsync(m_ApiUrl + GetTeamMembersInfoPath, httpContent).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResponse = response.Content.ReadAsStringAsync().Result;
                        // A body of "null" deserializes to a null response, so a successful call
                        // can return null just like a failed one.
                        return JsonConvert.DeserializeObject<GetTeamMembersInfoResponse>(jsonResponse);
                    }
                    // Every status case falls through to the null return; none has its own
                    // handling.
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
                    return null;
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the blocking GetTeam on a thread-pool thread so that callers can await it.
        /// </summary>
        public Task<GetTeamMembersInfoResponse> GetTeamAsync(GetTeamMembersInfoRequest request)
        {
            // GetTeam catches every exception, so the returned task completes with null on failure
            // instead of faulting. The blocking request holds a thread-pool thread for its whole
            // length.
            return Task.Run(() => GetTeam(request));
        }

        /// <summary>
        /// A non-success status with a parsable error body throws UpsApiException; an unparsable
        /// body falls through and returns null. Network exceptions from PostAsync are not caught.
        /// </summary>
        public GetTeamMembersInfoResponse.TeamMemberInfo AddNewTeamMember(AddMemberRequest request)
        {
            // Unlike GetTeam, this method has no outer try. An exception from serialization or
            // from the timeout setter reaches the caller, and so does a POST failure, wrapped in
            // AggregateException by .Result.
            using (var client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                if (m_TimeOutInSeconds > 0)
                {
                    client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);
                }

                var response =
                    client.PostAsync(m_ApiUrl + AddNewTeamMemberPath, httpContent).Result;

                // Only status codes 200 through 299 take this branch; any other status, for
                // example 404, goes on to the error-body parsing below.
                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = response.Content.ReadAsStringAsync().Result;
                    // Throws NullReferenceException if the body deserializes to null.
                    return JsonConvert.DeserializeObject<AddMemberResponse>(jsonResponse).MemberInfo;
                }

                try
                {
                    // Any deserialization failure is swallowed by the general catch below, while
                    // the UpsApiException thrown here is rethrown unchanged.
                    var apiException = response.Content.ReadAsStringAsync().Result;
                    // A body of "null" yields a null error, so the exception can carry a null
                    // Error.
                    var error = JsonConvert.DeserializeObject<UpsApiErrorResponse>(apiException);
                    throw new UpsApiException(error);
                }
                catch (UpsApiException)
                {
                    // The bare throw keeps the original stack trace. This clause must stay above
                    // catch (Exception): C# rejects a specific catch placed after a more general
                    // one, and without this clause the general catch would swallow the
                    // UpsApiException.
                    throw;
                }
                catch (Exception) { }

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
                // Reached only when the status failed and reading or parsing the error body threw,
                // for example on a body that is not JSON.
                return null;
            }
        }

        /// <summary>
        /// Returns quietly on success; a failure throws UpsApiException when the error body parses,
        /// and otherwise HttpRequestException.
        /// </summary>
        public void RemoveTeamMember(RemoveTeamMemberRequest request)
        {
            using (var client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                if (m_TimeOutInSeconds > 0)
                {
                    client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);
                }

                var response =
                    client.PostAsync(m_ApiUrl + RemoveTeamMemberPath, httpContent).Result;

                if (response.IsSuccessStatusCode)
                {
                    // On success the response body is neither read nor parsed.
                    return;
                }

                // Only a failed status gets here. If reading or parsing the error body throws,
                // execution goes on to EnsureSuccessStatusCode.
                try
                {
                    var apiException = response.Content.ReadAsStringAsync().Result;
                    var error = JsonConvert.DeserializeObject<UpsApiErrorResponse>(apiException);
                    throw new UpsApiException(error);
                }
                catch (UpsApiException)
                {
                    throw;
                }
                catch (Exception) { }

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
                // This line runs only after a failed status whose body did not parse, so it always
                // throws HttpRequestException, and the method never returns normally from here.
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Same error contract as AddNewTeamMember: UpsApiException when the error body parses,
        /// otherwise null.
        /// </summary>
        public GetTeamMembersInfoResponse.TeamMemberInfo UpdateTeamMember(UpdateTeamMemberRequest request)
        {
            using (var client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                if (m_TimeOutInSeconds > 0)
                {
                    client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);
                }

                var response =
                    client.PostAsync(m_ApiUrl + UpdateTeamMemberPath, httpContent).Result;

                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = response.Content.ReadAsStringAsync().Result;
                    // TeamMemberInfo is read without a null check, so a success body of "null"
                    // throws NullReferenceException, as in AddNewTeamMember.
                    return JsonConvert.DeserializeObject<UpdateTeamMemberResponse>(jsonResponse).TeamMemberInfo;
                }

                try
                {
                    var apiException = response.Content.ReadAsStringAsync().Result;
                    var error = JsonConvert.DeserializeObject<UpsApiErrorResponse>(apiException);
                    throw new UpsApiException(error);
                }
                catch (UpsApiException)
                {
                    throw;
                }
                catch (Exception) { }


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
                return null;
            }
        }
        /// <summary>
        /// Returns only the member info from the response; the async variant returns the whole
        /// response object.
        /// </summary>
        public GetTeamMembersInfoResponse.TeamMemberInfo ResetMemberPassword(ResetMemberPasswordRequest request)
        {
            using (var client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                if (m_TimeOutInSeconds > 0)
                {
                    client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);
                }

                // Posts to the same endpoint as ResetMemberPasswordAsync; the two differ only in
                // how failures surface and in how much of the reply they return.
                var response =
                    client.PostAsync(m_ApiUrl + ResetTeamMemberPasswordPath, httpContent).Result;

                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = response.Content.ReadAsStringAsync().Result;
                    // A success body of "null" throws NullReferenceException here, because
                    // TeamMemberInfo is read from a null response.
                    return JsonConvert.DeserializeObject<ResetMemberPasswordResponse>(jsonResponse).TeamMemberInfo;
                }

                try
                {
                    var apiException = response.Content.ReadAsStringAsync().Result;
                    var error = JsonConvert.DeserializeObject<UpsApiErrorResponse>(apiException);
                    throw new UpsApiException(error);
                }
                catch (UpsApiException)
                {
                    throw;
                }
                catch (Exception) { }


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
                // Null here means the status failed and the error body could not be parsed; a
                // success never reaches this line.
                return null;
            }
        }

        /// <summary>
        /// Unlike the synchronous version, a failed status never throws UpsApiException; it returns
        /// null.
        /// </summary>
        public async Task<ResetMemberPasswordResponse> ResetMemberPasswordAsync(ResetMemberPasswordRequest request)
        {
            using (var client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                if (m_TimeOutInSeconds > 0)
                    client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);

                // Awaited without ConfigureAwait(false), so the rest resumes on the captured
                // context when there is one. A transport failure or timeout faults the returned
                // task, and an awaiting caller sees that exception directly rather than an
                // AggregateException.
                var response = await client.PostAsync(m_ApiUrl + ResetTeamMemberPasswordPath, httpContent);

                if (response.IsSuccessStatusCode)
                {
                    // The POST is already awaited, but this read still blocks on .Result.
                    var jsonResponse = response.Content.ReadAsStringAsync().Result;
                    // The whole response is returned, so a body of "null" yields null, and callers
                    // must check it before reading TeamMemberInfo.
                    return JsonConvert.DeserializeObject<ResetMemberPasswordResponse>(jsonResponse);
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

                return null;
            }
        }

        /// <summary>
        /// Any non-success status returns false, which cannot be told apart from "not in another
        /// team".
        /// </summary>
        public bool IsUserInAnotherTeam(CanBeInvitedRequest request)
        {
            using (var client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                if (m_TimeOutInSeconds > 0)
                    client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);

                // No try block here: transport errors and timeouts reach the caller as
                // AggregateException from .Result, whereas a failed status only returns false.
                var response = client.PostAsync(m_ApiUrl + CanBeInvitedPath, httpContent).Result;

                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = response.Content.ReadAsStringAsync().Result;
                    // A body of true or false maps directly. A body that is not a JSON boolean
                    // makes DeserializeObject throw, and nothing in this method catches it.
                    return JsonConvert.DeserializeObject<bool>(jsonResponse);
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

                return false;
            }
        }

        /// <summary>
        /// Returns false on any non-success status; network exceptions propagate to the caller.
        /// </summary>
        public bool SendTeamInvitation(SendTeamInvitationRequest request)
        {
            using (var client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                if (m_TimeOutInSeconds > 0)
                    client.Timeout = new TimeSpan(0, 0, m_TimeOutInSeconds);

                // .Result wraps a network failure or timeout in AggregateException, so a caller
                // that catches only HttpRequestException does not catch it.
                var response = client.PostAsync(m_ApiUrl + SendTeamInvitationPath, httpContent).Result;

                if (response.IsSuccessStatusCode)
                {
                    var jsonResponse = response.Content.ReadAsStringAsync().Result;
                    // The result is the server's own boolean, so a success status can still return
                    // false. A false answer from the server and a failed status therefore both
                    // come back as false.
                    return JsonConvert.DeserializeObject<bool>(jsonResponse);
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

                return false;
            }
        }
    }
}
