/*
 * Posts JSON requests to a few fixed relative paths under one base API URL and turns the replies
 * into simple results. Each public call creates its own HttpClient, serializes a request object,
 * applies the optional timeout, blocks on the POST and on the body read, and deserializes the body
 * only when the status is a success. A failed call, a non-success status or an unreadable body all
 * become false or null, not an exception. The base URL and timeout are fixed in the constructor
 * and shared by every call.
 */
namespace UPSClient_PCL.src
{
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Text;
    using UPSClient_PCL.Models;
    using UPSClient_PCL.Models.Share;
    using UPSClient_PCL.src.Models.Share;

    public class ShareClient
    {
        private const string SharePath = "Share/SendEmail";
        private const string IsFileSharedWithPath = "Share/IsFileSharedWith";
        private const string GetSharedFileInfoPath = "Share/GetSharedFileInfo";
        private const string OpenSharePath = "Share/OpenShare";

        /// <summary>
        /// Default base URL, used unless the constructor is given one; the literal goes through
        /// UpsServiceUrls.Map first.
        /// </summary>
        private readonly string _apiUrl = UpsServiceUrls.Map("https://www.portal.example/ups/api/");
        /// <summary>
        /// Zero or negative leaves HttpClient's default timeout in place, because each call sets
        /// Timeout only when this is positive.
        /// </summary>
        private int _timeOutInSeconds = 0;

        public ShareClient(string apiUrl = null, int timeOutInSeconds = 0)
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

        /// <summary>
        /// Returns the bool from the response body on success and false when the call throws or
        /// the server answers with a non-success status.
        /// </summary>
        public bool Share(ShareRequest request)
        {
            using (HttpClient client = new HttpClient())
            {
                var requestSerialized = JsonConvert.SerializeObject(request);

                var httpContent = new StringContent(requestSerialized, Encoding.UTF8, "application/json");
                // HttpClient needs Timeout set before its first request is sent; new TimeSpan(0,
                // 0, 30) means thirty seconds.
                if (_timeOutInSeconds > 0)
                    client.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);

                try
                {
                    // Blocks until the POST completes; a timeout or network failure throws and
                    // lands in the catch below.
                    HttpResponseMessage response =
                        client.PostAsync(_apiUrl + SharePath, httpContent).GetAwaiter().GetResult();

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResponse = response.Content.ReadAsStringAsync().Result;
                        // The body must be a bare JSON boolean such as true; any other body throws
                        // inside the try and yields false.
                        return JsonConvert.DeserializeObject<bool>(jsonResponse);
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                // Reached when the status code is not a success.
                return false;
            }
        }

        /// <summary>
        /// Checks whether fileId is shared with toEmail using the same flow as Share, building the
        /// request from separate arguments; because errors also return false, false does not tell
        /// "not shared" apart from a failed call.
        /// </summary>
        public bool IsFileSharedWith(string email, string token, string fileId, string toEmail)
        {
            using (HttpClient client = new HttpClient())
            {
                string request = JsonConvert.SerializeObject(new IsFileSharedWithRequest
                {
                    Email = email,
                    Token = token,
                    FileId = fileId,
                    ToEmail = toEmail
                });

                var httpContent = new StringContent(request, Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                {
                    client.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                }

                try
                {
                    HttpResponseMessage response =
                        client.PostAsync(_apiUrl + IsFileSharedWithPath, httpContent).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResponse = response.Content.ReadAsStringAsync().Result;
                        return JsonConvert.DeserializeObject<bool>(jsonResponse);
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the file details mapped to SharedFileInfoModel, or null on a failed call, a
        /// non-success status or a body that cannot be read.
        /// </summary>
        public SharedFileInfoModel GetSharedFileInfo(string externalId, string email, string token)
        {
            using (HttpClient client = new HttpClient())
            {
                string request = JsonConvert.SerializeObject(new GetSharedFileInfoRequest
                {
                    ExternalId = externalId,
                    Email = email,
                    Token = token,
                });

                var httpContent = new StringContent(request, Encoding.UTF8, "application/json");
                if (_timeOutInSeconds > 0)
                {
                    client.Timeout = new TimeSpan(0, 0, _timeOutInSeconds);
                }

                try
                {
                    HttpResponseMessage response =
                        client.PostAsync(_apiUrl + GetSharedFileInfoPath, httpContent).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResponse = response.Content.ReadAsStringAsync().Result;
                        // If the body deserializes to null, Convert throws on the member access;
                        // the catch turns that into a null result.
                        return Convert(JsonConvert.DeserializeObject<GetSharedFileInfoResponse>(jsonResponse));
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns only the relative path without the base URL, so the caller must join the two.
        /// </summary>
        public string GetOpenShareUrlPath()
        {
            return OpenSharePath;
        }

        /// <summary>
        /// Copies ToEmail, FromEmail and Drive365FileId from the service reply into a new model.
        /// </summary>
        private SharedFileInfoModel Convert(GetSharedFileInfoResponse response)
        {
            return new SharedFileInfoModel
            {
                ToEmail = response.ToEmail,
                FromEmail = response.FromEmail,
                Drive365FileId = response.Drive365FileId,
            };
        }
    }
}
