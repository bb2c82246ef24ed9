/*
 * Wraps the service's division operations as JSON POST calls over one HttpClient per instance,
 * with a 15-second timeout, against a base address that the constructor can replace. Creating,
 * removing, listing for the team and setting members each build a request model with the email and
 * token returned by the caller-supplied delegates. Each request is serialized with Json.NET,
 * posted to a path from Endpoints resolved by GetUriForEndpoint, and answered by a response model
 * whose Errors list decides whether to throw. The asynchronous methods have blocking wrappers that
 * run them through Task.Run, while SetMembers and CreateDivisionFolder block on the HTTP call
 * themselves.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UPSClient_PCL.Models;
using UPSClient_PCL.src.Models.Divisions;

namespace UPSClient_PCL.src
{
    public class DivisionsClient
    {
        /// <summary>
        /// Relative paths of the service operations; each starts with '/', which GetUriForEndpoint
        /// strips before appending the path to the base address.
        /// </summary>
        public static class Endpoints
        {
            public const string CreateDivision = "/Divisions/Create";
            public const string RemoveDivision = "/Divisions/Remove";
            public const string UpdateDivision = "/Divisions/Update";
            public const string GetDivision = "/Divisions/Get";
            public const string GetDivisionsForTeam = "/Divisions/GetDivisionsForTeam";
            public const string SetMembers = "/Divisions/SetMembers";
            public const string CreateDivisionFolder = "/Divisions/CreateDivisionFolder";
            
        }

        public delegate string GetAuthEmailDelegate();
        public delegate string GetAuthTokenDelegate();

        /// <summary>
        /// Both delegates are invoked again on every request, so a changed email or token is picked
        /// up by the next call; invoking one that was never assigned throws NullReferenceException.
        /// </summary>
        public GetAuthEmailDelegate GetAuthEmail;
        public GetAuthTokenDelegate GetAuthToken;

        /// <summary>
        /// Used unless the constructor gets a non-empty apiUrl; whichever base is used must end
        /// with '/', because GetUriForEndpoint adds no separator between base and path.
        /// </summary>
        private readonly Uri m_ApiUrl = new Uri(UpsServiceUrls.Map("https://api.service.example/ups/api/"));
        /// <summary>
        /// Shared by all calls of this instance, and its Timeout is set once in the constructor,
        /// because HttpClient refuses changes to its properties after its first request.
        /// </summary>
        private HttpClient m_HttpClient;
        private TimeSpan m_Timeout = TimeSpan.FromSeconds(15);

        private Uri GetUriForEndpoint(string endpoint)
        {
            // The base is turned into text and the path, minus its leading '/', is appended: a
            // base ending in ".../api/" and "/Divisions/Create" give ".../api/Divisions/Create".
            return new Uri(m_ApiUrl + endpoint.TrimStart('/'));
        }

        /// <summary>
        /// A null or empty apiUrl keeps the default base; any other value must be an absolute URI,
        /// since new Uri throws on a relative string.
        /// </summary>
        public DivisionsClient(string apiUrl = null)
        {
            m_HttpClient = new HttpClient();
            // m_Timeout is 15 seconds from its initializer, so this replaces the client's built-in
            // default of 100 seconds.
            if (m_Timeout.TotalMilliseconds > 0)
            {
                m_HttpClient.Timeout = m_Timeout;
            }

            if (!string.IsNullOrEmpty(apiUrl))
            {
                m_ApiUrl = new Uri(apiUrl);
            }
        }

        private void CheckCredentials()
        {
            if (GetAuthEmail == null)
            {
            }

            if (GetAuthToken == null)
            {
            }
        }


        /// <summary>
        /// A success status with an empty Errors list returns the parsed response, a success with
        /// errors throws DivisionApiException carrying them, and any other status leads to the null
        /// return after the switch.
        /// </summary>
        public async Task<CreateDivisionResponse> CreateDivisionAsync(string name)
        {
            CheckCredentials();

            var requestModel = new CreateDivisionRequest
            {
                Email = GetAuthEmail(),
                Token = GetAuthToken(),
                AppSecret = "YOUR_APP_SECRET",
                Name = name
            };

            var json = JsonConvert.SerializeObject(requestModel);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await m_HttpClient.PostAsync(GetUriForEndpoint(Endpoints.CreateDivision), content);

            if (response.IsSuccessStatusCode)
            {
                // Parse the response body.
                var resultContent = response.Content.ReadAsStringAsync().Result;
                var resultParsed = JsonConvert.DeserializeObject<CreateDivisionResponse>(resultContent);

                if (resultParsed.Errors.Count > 0)
                {
                    throw new DivisionApiException(resultParsed.Errors);
                }

                return resultParsed;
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

            // Reached only for non-success statuses, so callers must treat null as a failed
            // request.
            return null;
        }

        /// <summary>
        /// Blocking form of CreateDivisionAsync: a failed status still yields null, and
        /// DivisionApiException reaches the caller inside AggregateException.
        /// </summary>
        public CreateDivisionResponse CreateDivision(string name)
        {
            return Task.Run<CreateDivisionResponse>(() => CreateDivisionAsync(name)).Result;
        }

        public async Task RemoveDivisionAsync(int divisionId, RemoveDivisionRequest.FilesActions filesAction)
        {
            CheckCredentials();

            var requestModel = new RemoveDivisionRequest
            {
                Email = GetAuthEmail(),
                Token = GetAuthToken(),
                AppSecret = "YOUR_APP_SECRET",
                DivisionId = divisionId,
                FilesAction = filesAction
            };

            var json = JsonConvert.SerializeObject(requestModel);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await m_HttpClient.PostAsync(GetUriForEndpoint(Endpoints.RemoveDivision), content);

            // Success with no body errors falls through the switch below and returns normally;
            // failure statuses raise HttpRequestException.
            if (response.IsSuccessStatusCode)
            {
                // Parse the response body.
                var resultContent = response.Content.ReadAsStringAsync().Result;
                var resultParsed = JsonConvert.DeserializeObject<RemoveDivisionResponse>(resultContent);

                if (resultParsed.Errors.Count > 0)
                {
                    // Errors reported in the body throw a plain Exception with a fixed message
                    // rather than DivisionApiException, so the server's error list does not reach
                    // the caller.
                    throw new Exception("Error while deleting division!");
                }
            }

            response.EnsureSuccessStatusCode();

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
        }

        public void RemoveDivision(int divisionId, RemoveDivisionRequest.FilesActions filesAction)
        {
            // Runs the async version on the thread pool, like CreateDivision, so waiting does not
            // try to resume on the caller's synchronization context. Errors arrive wrapped in
            // AggregateException.
            Task.Run(() => RemoveDivisionAsync(divisionId, filesAction)).Wait();
        }
        
        public void UpdateDivision()
        {
            
        }
        
        public void AssignMemberToDivision()
        {
            
        }

        public void UnassignMemberFromDivision(string userEmail, int divisionId)
        {
        }

        public void GetDivision(int divisionId)
        {
        }

        

		/// <summary>
		/// The request carries only the credential fields; a success returns the parsed Divisions
		/// array, body errors throw an Exception with no message, and a failed status returns null.
		/// </summary>
		public async Task<DivisionInformation[]> GetDivisionsForTeamAsync()
        {
            CheckCredentials();

            var request = new BaseDivisionRequest
            {
                Email = GetAuthEmail(),
                Token = GetAuthToken(),
                AppSecret = "YOUR_APP_SECRET"
            };

            var serialized = JsonConvert.SerializeObject(request);

            var content = new StringContent(serialized, Encoding.UTF8, "application/json");

            var response = await m_HttpClient.PostAsync(GetUriForEndpoint(Endpoints.GetDivisionsForTeam), content);

            if (response.IsSuccessStatusCode)
            {
                var resultContent = response.Content.ReadAsStringAsync().Result;
                var resultParsed = JsonConvert.DeserializeObject<GetDivisionsForTeamResponse>(resultContent);

                if (resultParsed.Errors.Count > 0)
                {
                    throw new Exception();
                }

                return resultParsed.Divisions;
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

        /// <summary>
        /// Blocking form of GetDivisionsForTeamAsync, where null still means a failed status.
        /// </summary>
        public DivisionInformation[] GetDivisionsForTeam()
        {
            return Task.Run<DivisionInformation[]>(() => GetDivisionsForTeamAsync()).Result;
        }
        
        /// <summary>
        /// An error status throws HttpRequestException, and errors reported in the body throw
        /// DivisionApiException.
        /// </summary>
        public void SetMembers(int divisionId, string[] emails)
        {
            CheckCredentials();

            var request = new SetMembersRequest
            {
                Email = GetAuthEmail(),
                Token = GetAuthToken(),
                AppSecret = "YOUR_APP_SECRET",
                DivisionId = divisionId,
                MemberEmails = emails
            };

            var serialized = JsonConvert.SerializeObject(request);

            var content = new StringContent(serialized, Encoding.UTF8, "application/json");

            // Blocks on the post directly on the calling thread rather than through Task.Run, so a
            // transport failure or timeout arrives as AggregateException, not as
            // HttpRequestException.
            var response = m_HttpClient.PostAsync(GetUriForEndpoint(Endpoints.SetMembers), content).Result;

            if (response.IsSuccessStatusCode)
            {
                var resultContent = response.Content.ReadAsStringAsync().Result;
                // Only the shared Errors list is read, because nothing else in the reply is used
                // here.
                var resultParsed = JsonConvert.DeserializeObject<BaseDivisionResponse>(resultContent);

                // Errors reported in the body are raised as DivisionApiException, as
                // CreateDivisionAsync does.
                if (resultParsed.Errors.Count > 0)
                {
                    throw new DivisionApiException(resultParsed.Errors);
                }
            }
            else
            {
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

                // In this branch the status is already known to be unsuccessful, so the call
                // always throws HttpRequestException.
                response.EnsureSuccessStatusCode();
            }
        }
        
        /// <summary>
        /// Takes the email and token as arguments instead of using the credential delegates, so it
        /// works even when GetAuthEmail and GetAuthToken were never assigned.
        /// </summary>
        public string CreateDivisionFolder(string email, string token, int divisionId)
        {
            var request = new CreateDivisionFolderRequest
            {
                Email = email,
                Token = token,
                DivisionId = divisionId
            };

            var serialized = JsonConvert.SerializeObject(request);

            var content = new StringContent(serialized, Encoding.UTF8, "application/json");

            var response = m_HttpClient.PostAsync(GetUriForEndpoint(Endpoints.CreateDivisionFolder), content).Result;

            if (response.IsSuccessStatusCode)
            {
                var resultContent = response.Content.ReadAsStringAsync().Result;
                var parsed = JsonConvert.DeserializeObject<CreateDivisionFolderResponse>(resultContent);
                // A success returns FolderId as parsed, without looking at the body's error list;
                // a failed status returns null after the switch.
                return parsed.FolderId;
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
