/*
 * Synchronous JSON-over-HTTP client for the account endpoints, plus the request and response types
 * for starting a trial. Each public method serializes its request with Newtonsoft.Json, POSTs it
 * to the configured base URL joined with a fixed relative path, and blocks until the reply
 * arrives. A success status yields either the deserialized body or true. Any other status yields
 * null, false or a silent return, depending on the method. The base URL and the timeout are the
 * only shared state; both are fixed at construction and only read afterwards, so calls can be made
 * in any order.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using UPSClient_PCL.src.Models;
using UPSWebSite.Api.Models;
using UPSClient_PCL.Models;

namespace UPSClient_PCL
{
    /// <summary>
    /// Same request pattern as SubscriptionClient: a new HttpClient per call, blocking on .Result,
    /// and null or false for non-success statuses. Transport failures still throw an
    /// AggregateException.
    /// </summary>
    public class AccountClient
    {
        /// <summary>
        /// Despite the constant's name, this path is the StartTrial endpoint.
        /// </summary>
        private const string GetSubscriptionDetailsPath = "Account/StartTrial";
        /// <summary>
        /// Each path is appended directly to _apiUrl, which always ends in a slash, so a path must
        /// not begin with one or the final URL would contain a double slash.
        /// </summary>
        private const string SignUpPath = "Account/SignUp";
        private const string SignInPath = "Account/SignIn";
        private const string CreateAndAssignDrive365OrganizationFolderPath = "Account/CreateAndAssignDrive365OrganizationFolder";
        private const string SetMoreDetailsPath = "Account/SetMoreDetails";
        private const string StartBusinessTrialFromStandardTrialPath = "Account/StartBusinessTrialFromStandardTrial";
        private const string StartBusinessTrialPath = "Account/StartBusinessTrial";
        private const string CancelBusinessTrialPath = "Account/CancelBusinessTrial";
        /// <summary>
        /// The built-in base comes from UpsServiceUrls.Map. Only the constructor with a non-null
        /// apiUrl replaces it, and no method writes to it afterwards.
        /// </summary>
        private readonly string _apiUrl = UpsServiceUrls.Map("https://api.subscriptions.example/ups/api/");
        /// <summary>
        /// Zero means "use HttpClient's own default timeout". Every method checks for a value above
        /// zero before applying it.
        /// </summary>
        private int _timeOutInSeconds = 0;

        /// <summary>
        /// With this constructor the built-in base URL and the default HttpClient timeout apply.
        /// </summary>
        public AccountClient() { }

        /// <summary>
        /// A null apiUrl keeps the built-in base URL, and a missing trailing slash is added. A
        /// timeout of zero or less leaves HttpClient's default timeout in place.
        /// </summary>
        public AccountClient(string apiUrl = null, int timeOutInSeconds = 0)
        {
            // An empty string is not null, so it replaces the base URL and becomes "/", giving
            // relative request URLs such as "/Account/SignIn".
            if (apiUrl != null)
            {
                _apiUrl = apiUrl;
                if (!_apiUrl.EndsWith("/", StringComparison.Ordinal))
                    _apiUrl += "/";
            }
            // Negative values are stored unchanged but are ignored by the later checks, just as
            // zero is.
            _timeOutInSeconds = timeOutInSeconds;
        }

        /// <summary>
        /// Returns the deserialized response on success and null for every non-success status.
        /// </summary>
        public StartTrialResponse StartTrial(StartTrialRequest request)
        {
            // The client lives only for this call and is disposed when the using block ends. The
            // timeout is therefore applied to this instance alone.
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                // The body is sent as UTF-8 JSON with the application/json content type. Property
                // names are serialized as declared, because no serializer settings are passed.
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                // HttpClient only accepts a Timeout change before its first request, so this must
                // stay ahead of PostAsync. For example, 30 becomes a 30-second limit. Values above
                // 2147483 seconds exceed HttpClient's Int32.MaxValue-millisecond limit, and the
                // setter throws ArgumentOutOfRangeException.
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                // Blocking on .Result means a timeout or network failure surfaces as an exception
                // from this line, not as a null return.
                var response = httpClient.PostAsync(_apiUrl + GetSubscriptionDetailsPath, stringContent).Result;
                // Any 2xx status counts as success, not only 200.
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    var responseString = content.ReadAsStringAsync().Result;
                    // On success the body must be valid JSON for StartTrialResponse. Malformed
                    // JSON makes DeserializeObject throw instead of returning null. Fields missing
                    // from the JSON keep their default values.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<StartTrialResponse>(responseString);
                }
                // All cases only break, so every failed status falls through to the null return
                // alike.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                // Null here covers every non-2xx status, including statuses not named in the
                // switch, such as 404.
                return null;
            }
        }

        /// <summary>
        /// Returns null for every non-success status; the status code is not exposed to the caller.
        /// </summary>
        public SignUpResponse SignUp(SignUpRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                // A thrown exception means the request could not complete. A null result means the
                // server answered with a non-success status. Callers need to handle both outcomes.
                var response = httpClient.PostAsync(_apiUrl + SignUpPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    var responseString = content.ReadAsStringAsync().Result;
                    // Success therefore depends on the server's reply parsing as a SignUpResponse.
                    // An unparsable body throws from this line, even though the status was 2xx.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<SignUpResponse>(responseString);
                }
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null for every non-success status; the status code is not exposed to the caller.
        /// </summary>
        public SignInResponse SignIn(SignInRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                // SignIn follows the same sequence: serialize, apply the optional timeout, post,
                // then block until the reply arrives. A wrong base URL or an unreachable host
                // raises an exception here rather than returning null.
                var response = httpClient.PostAsync(_apiUrl + SignInPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    var responseString = content.ReadAsStringAsync().Result;
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<SignInResponse>(responseString);
                }
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the deserialized folder response on success, or null otherwise.
        /// </summary>
        public CreateDrive365FolderResponse CreateAndAssignDrive365OrganizationFolder(CreateDrive365FolderRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                // The request body is whatever CreateDrive365FolderRequest serializes to, and the
                // reply is read only when the status is 2xx.
                var response = httpClient.PostAsync(_apiUrl + CreateAndAssignDrive365OrganizationFolderPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    var responseString = content.ReadAsStringAsync().Result;
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<CreateDrive365FolderResponse>(responseString);
                }
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// The caller gets no result; success and failure statuses both return normally, and only a
        /// transport error throws.
        /// </summary>
        public void SetMoreDetails(SetMoreDetailsRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                // Because this method returns nothing, a caller cannot tell a rejected request
                // from an accepted one. Only an exception from this line signals a problem.
                var response = httpClient.PostAsync(_apiUrl + SetMoreDetailsPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    // The body is read but never used.
                    var responseString = content.ReadAsStringAsync().Result;
                    // Returning here ends the using block, which disposes the client exactly as
                    // the failure path does.
                    return;
                }
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
            }
        }

        /// <summary>
        /// The result depends only on the status code; the response body is never read.
        /// </summary>
        public bool StartBusinessTrialFromStandardTrial(StartBusinessTrialFromStandardTrialRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                var response = httpClient.PostAsync(_apiUrl + StartBusinessTrialFromStandardTrialPath, stringContent).Result;
                // Any 2xx status returns true at once. An empty or unexpected body does not change
                // the result.
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                // False means the server answered with a non-success status. A failure to reach
                // the server throws instead, so false never means "no answer".
                return false;
            }
        }

        /// <summary>
        /// True for any success status; the response body is not inspected.
        /// </summary>
        public bool StartBusinessTrial(BusinessTrialRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                // StartBusinessTrial and CancelBusinessTrial accept the same BusinessTrialRequest
                // type; only the posted path differs.
                var response = httpClient.PostAsync(_apiUrl + StartBusinessTrialPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// True for any success status; the response body is not inspected.
        /// </summary>
        public bool CancelBusinessTrial(BusinessTrialRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                // The cancel request goes to its own path, but the status handling is the same:
                // true for 2xx, false for any other status, and an exception for transport
                // failures.
                var response = httpClient.PostAsync(_apiUrl + CancelBusinessTrialPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        break;
                    case HttpStatusCode.Forbidden:
                        break;
                    case HttpStatusCode.Unauthorized:
                        break;
                    case HttpStatusCode.InternalServerError:
                        break;
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Serialized as the JSON body posted to the StartTrial endpoint.
    /// </summary>
    public class StartTrialRequest
    {
        /// <summary>
        /// The property names become the JSON keys in the posted body, because no serializer
        /// settings or attributes rename them.
        /// </summary>
        public string Email { get; set; }
        public string Token { get; set; }
        public string Product { get; set; }

    }

    /// <summary>
    /// Filled from the StartTrial response body. A field absent from the JSON keeps its default
    /// value: null for Message.
    /// </summary>
    public class StartTrialResponse
    {
        public string Message { get; set; }
        /// <summary>
        /// When the JSON omits Status, it keeps the zero value of StartTrialStatus rather than
        /// null, because the property is not nullable.
        /// </summary>
        public StartTrialStatus Status { get; set; }
    }

}
