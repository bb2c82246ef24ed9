/*
 * Posts JSON requests to a subscription web service and maps the replies to objects, booleans or
 * strings. The constructor fixes a base URL and a default timeout. Every method creates its own
 * HttpClient, serializes its request with Newtonsoft.Json, appends one fixed relative path to the
 * base URL and posts the request. The first three methods block on the request with Result, while
 * the two store-related methods are awaited and catch every exception. No state changes after
 * construction, so the methods can be called in any order.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UPSClient_PCL
{
    public class SubscriptionClient
    {
        private const string GetSubscriptionDetailsPath = "Subscription/GetSubscriptionDetailsV2";
        private const string AddStoreSubscriptionPath = "Subscription/AddStoreSubscription";
        private const string UpdateStoreSubscriptionPath = "Subscription/UpdateStoreSubscription";
        private const string GetMicrosoftStoreTokenPath = "Subscription/GetMsToken";
        private const string SetMicrosoftStoreIdPath = "Subscription/SetMsId";
        /// <summary>
        /// Readonly, so it can only be replaced in the constructor; the default is whatever
        /// UpsServiceUrls.Map returns for the built-in address.
        /// </summary>
        private readonly string _apiUrl = UpsServiceUrls.Map("https://api.subscriptions.example/ups/api/");
        /// <summary>
        /// The timeout in seconds applied to each request when it is above zero; a value of zero or
        /// below keeps HttpClient's own default timeout.
        /// </summary>
        private int _timeOutInSeconds = 0;

        public SubscriptionClient(string apiUrl = null, int timeOutInSeconds = 0)
        {
            if (apiUrl != null)
            {
                _apiUrl = apiUrl;
                // Paths are joined to the base by plain string concatenation, so the base needs a
                // trailing slash: a base ending in api becomes api/, which gives
                // api/Subscription/SetMsId rather than apiSubscription/SetMsId.
                if (!_apiUrl.EndsWith("/", StringComparison.Ordinal))
                    _apiUrl += "/";
            }
            // Stored even when apiUrl is null, so a custom timeout also works with the default
            // base.
            _timeOutInSeconds = timeOutInSeconds;
        }

        /// <summary>
        /// Returns the deserialized subscription details, or null on any non-success status;
        /// transport exceptions surface wrapped in AggregateException because the call blocks with
        /// Result.
        /// </summary>
        public SubscriptionResponse GetSubscriptionInfo(SubscriptionRequest request, int timeOutInSeconds = 0)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                // A per-call timeout above zero wins over the constructor's value: with 30 in the
                // constructor and 10 here the limit is 10 seconds, with 0 here it falls back to
                // 30, and with both at 0 HttpClient's default stays.
                if (timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, timeOutInSeconds);
                else if (_timeOutInSeconds > 0)
                    httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                var response = httpClient.PostAsync(_apiUrl + GetSubscriptionDetailsPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    var responseString = content.ReadAsStringAsync().Result;
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<SubscriptionResponse>(responseString);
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
        /// Posts the add request and returns the server's boolean reply, or false on any
        /// non-success status; only the constructor timeout applies here.
        /// </summary>
        public bool AddStoreSubscription(Models.AddStoreSubscriptionRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0) httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                var response = httpClient.PostAsync(_apiUrl + AddStoreSubscriptionPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    var result = content.ReadAsStringAsync().Result;
                    // Convert.ToBoolean accepts only true or false, ignoring case and surrounding
                    // whitespace; any other body throws FormatException, which this method does
                    // not catch.
                    return Convert.ToBoolean(result);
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
        /// Follows the same flow as AddStoreSubscription against the update path: it returns true
        /// or false from the body on success and false on any error status.
        /// </summary>
        public bool UpdateStoreSubscription(Models.UpdateStoreSubscriptionRequest request)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0) httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                var response = httpClient.PostAsync(_apiUrl + UpdateStoreSubscriptionPath, stringContent).Result;
                if (response.IsSuccessStatusCode)
                {
                    var content = response.Content;
                    var result = content.ReadAsStringAsync().Result;
                    return Convert.ToBoolean(result);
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
        /// Exchanges the email and token for a store token string; returns null on a non-success
        /// status or on any exception, including timeouts and network failures.
        /// </summary>
        public async Task<string> GetMicrosoftStoreTokenFromUps(string upsEmail, string upsToken)
        {
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(new src.Models.MicrosoftStore.GetMicrosoftStoreTokenRequest()
                    {
                        Email = upsEmail,
                        Token = upsToken
                    });
                    var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    if (_timeOutInSeconds > 0)
                    {
                        httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                    }
                    var response = await httpClient.PostAsync(_apiUrl + GetMicrosoftStoreTokenPath, stringContent);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = response.Content;
                        var result = await content.ReadAsStringAsync();
                        if (!string.IsNullOrEmpty(result))
                        {
                            // Removes every double quote, not only the outer pair, so a JSON
                            // string body "abc" comes back as abc; an empty body is returned
                            // unchanged.
                            result = result.Replace("\"", "");
                        }
                        return result;
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the email, token and store id; the returned task completes the same way whether
        /// the server accepted the request, answered with an error status or the call threw, so
        /// callers learn nothing of the outcome.
        /// </summary>
        public async Task SetMicrosoftStoreId(string upsEmail, string upsToken, string microsoftStoreId)
        {
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(new src.Models.MicrosoftStore.SetMicrosoftStoreIdRequest()
                    {
                        Email = upsEmail,
                        Token = upsToken,
                        MicrosoftStoreId = microsoftStoreId
                    });
                    var stringContent = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    if (_timeOutInSeconds > 0)
                    {
                        httpClient.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                    }
                    var response = await httpClient.PostAsync(_apiUrl + SetMicrosoftStoreIdPath, stringContent);
                    if (response.IsSuccessStatusCode)
                    {
                        return;
                    }
                    return;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
