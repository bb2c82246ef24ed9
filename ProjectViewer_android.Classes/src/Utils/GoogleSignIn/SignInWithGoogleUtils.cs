using System;
using System.Text;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Android.Widget;
using Android.Content;
using Android.OS;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using Android.Net;
using Newtonsoft.Json;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;

namespace ProjectViewer_android.Classes.Utils.GoogleSignIn
{
    public class SignInWithGoogleUtils
    {
        #region private params

        /// <summary>
        /// Google's OAuth 2.0 authorization endpoint.
        /// </summary>
        private static readonly string AUTHORIZATION_ENDPOINT = PrinoZa.CloudServiceUrls.Map("https://accounts.google.com/o/oauth2/v2/auth");

        /// <summary>
        /// Google's OAuth 2.0 token endpoint.
        /// </summary>
        private static readonly string TOKEN_ENDPOINT = PrinoZa.CloudServiceUrls.Map("https://www.googleapis.com/oauth2/v4/token");

        /// <summary>
        /// The OAuth client id sent in the authorization request.
        /// </summary>

        public static string CLIENT_ID
        {
            get
            {
                if (AppActivity.IsProjectPlan365)
                {
                    return "<GOOGLE_CLIENT_ID_PLAN>";
                }
                return "<GOOGLE_CLIENT_ID_VIEWER>";
            }
        }

        /// <summary>
        /// The redirect URI sent in the authorization request.
        /// </summary>

        public static string REDIRECT_URI
        {
            get
            {
                if (AppActivity.IsProjectPlan365)
                {
                    return "<GOOGLE_REDIRECT_URI_PLAN>";
                }
                return "<GOOGLE_REDIRECT_URI_VIEWER>";
            }
        }

        public const string EMAIL_SCOPE = "email";
        public const string DRIVE_SCOPE = "https://www.googleapis.com/auth/drive";

        /// <summary>
        /// The PKCE code verifier of the pending request.
        /// </summary>
        private static string _codeVerifier = string.Empty;

        /// <summary>
        /// The state sent with the pending request; the redirect must bring it back.
        /// </summary>
        private static string _state = string.Empty;

        private static string _scope = string.Empty;

        /// <summary>
        /// Non-null only while MakeAuthorizationRequestAsync is waiting. It is the link between the
        /// browser redirect and the awaiting task.
        /// </summary>
        private static System.Threading.Tasks.TaskCompletionSource<Android.Net.Uri> _authorizationRequestCompletionSource = null;

        #endregion

        /// <summary>
        /// Makes an authorization request for the given scopes.
        /// </summary>
        public static void MakeAuthorizationRequest(string scopes)
        {
            // A fresh state and code verifier are made per request, replacing any from an earlier
            // attempt. The code challenge is the SHA-256 of the verifier, and the verifier is sent
            // later during the code exchange.
            _scope = scopes;

            // A random state ties the redirect to this request.
            _state = RandomDataBase64Url(32);

            // PKCE: a random code verifier and its SHA-256 challenge.
            _codeVerifier = RandomDataBase64Url(32);
            string codeChallenge = Base64UrlEncodeNoPadding(Sha256(_codeVerifier));
            const string codeChallengeMethod = "S256";

            // The authorization request.
            string authorizationRequest = $"{AUTHORIZATION_ENDPOINT}?response_type=code&scope={_scope}&redirect_uri={System.Uri.EscapeDataString(REDIRECT_URI)}&client_id={CLIENT_ID}&state={_state}&code_challenge={codeChallenge}&code_challenge_method={codeChallengeMethod}";

            // Opens the request in the browser.
            NavigateTo(authorizationRequest);


        }

        /// <summary>
        /// The completion source is created after the browser is opened; a redirect that arrives
        /// before then is dropped by OnAuthorizationResponse.
        /// </summary>
        public static async Task<AuthorizationTokensModel> MakeAuthorizationRequestAsync(string scopes)
        {
            MakeAuthorizationRequest(scopes);

            //define the task for response.
            _authorizationRequestCompletionSource = new TaskCompletionSource<Android.Net.Uri>();
            AuthorizationTokensModel tokens = await HandleResponseAsync(await _authorizationRequestCompletionSource.Task);
            _authorizationRequestCompletionSource = null;
            return tokens;

        }


        /// <summary>
        /// Called with the redirect URI. With no request waiting it does nothing. A second call for
        /// the same request is ignored.
        /// </summary>
        public static void OnAuthorizationResponse(Android.Net.Uri uri)
        {
            if (_authorizationRequestCompletionSource != null)
                _authorizationRequestCompletionSource.TrySetResult(uri);
        }

        #region private methods

        /// <summary>
        /// Performs the redirect by opening the request in the browser.
        /// </summary>
        /// <param name="authorizationRequest"></param>
        private static void NavigateTo(string authorizationRequest)
        {
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(authorizationRequest));
            AppActivity.appActivity.StartActivity(intent);
        }

        /// <summary>
        /// Returns null on any failure, including HTTP error responses, whose body is read and
        /// discarded. A success response without access_token throws KeyNotFoundException, which
        /// the general catch also turns into null.
        /// </summary>
        public static async Task<AuthorizationTokensModel> PerformCodeExchange(string code, string codeVerifier, string redirectUri, string scopes)
        {
            // Builds the Token request
            string tokenRequestBody = $"code={code}&redirect_uri={System.Uri.EscapeDataString(redirectUri)}&client_id={CLIENT_ID}&code_verifier={codeVerifier}&scope={scopes}&grant_type=authorization_code";

            HttpWebRequest tokenRequest = (HttpWebRequest)WebRequest.Create(TOKEN_ENDPOINT);
            tokenRequest.Method = "POST";
            tokenRequest.ContentType = "application/x-www-form-urlencoded";
            tokenRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            byte[] _byteVersion = System.Text.Encoding.ASCII.GetBytes(tokenRequestBody);
            tokenRequest.ContentLength = _byteVersion.Length;
            try
            {
                using (Stream stream = tokenRequest.GetRequestStream())
                {
                    await stream.WriteAsync(_byteVersion, 0, _byteVersion.Length);
                }

                // gets the response
                WebResponse tokenResponse = await tokenRequest.GetResponseAsync();
                using (StreamReader reader = new StreamReader(tokenResponse.GetResponseStream()))
                {
                    // reads response body
                    string responseText = await reader.ReadToEndAsync();

                    Dictionary<string, string> tokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);

                    AuthorizationTokensModel tokens = new AuthorizationTokensModel()
                    {
                        AccessToken = tokenEndpointDecoded["access_token"],
                        IdToken = tokenEndpointDecoded.ContainsKey("id_token") ? tokenEndpointDecoded["id_token"] : null,
                        RefreshToken = tokenEndpointDecoded.ContainsKey("refresh_token") ? tokenEndpointDecoded["refresh_token"] : null
                    };

                    return tokens;

                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            string responseText = await reader.ReadToEndAsync();
                        }
                    }
                }
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// If we receive an authorization response from Google.
        /// </summary>
        /// <param name="uri">Redirect URI received from the browser.</param>
        public static async Task<AuthorizationTokensModel> HandleResponseAsync(Android.Net.Uri uri)
        {
            AuthorizationTokensModel token = null;
            
            // A null URI means the request was cancelled.
            if(uri==null)
            {
                return token;
            }

            //check if the uri is esquals to error. and the successfull response for the user.
            if (uri.ToString().Contains("error"))
            {
                string errorMessage = uri.GetQueryParameter("error");
            }

            if (uri.ToString().Contains("code"))
            {
                string code = uri.GetQueryParameter("code");
                string state = uri.GetQueryParameter("state");

                // The response must carry the state sent with the request.
                if (string.IsNullOrEmpty(_state) || !string.Equals(state, _state, StringComparison.Ordinal))
                {
                    return token;
                }

                // Start the code exchange at the Token Endpoint.
                token = await Task.Run(async () => {
                        return await PerformCodeExchange(code, _codeVerifier, REDIRECT_URI, _scope);
                        }
                    );

            }
            return token;

        }

        /// <summary>
        /// Cancels an authentication in process.
        /// To be used on the native side in the event that the web browser is dismissed or times out.
        /// </summary>
        public static void CancelPendingRequest()
        {
            try
            {

                // Gets the current in-process authentication.
                if (_authorizationRequestCompletionSource != null && !_authorizationRequestCompletionSource.Task.IsCompleted)
                {
                    // Cancels the authentication, released the await for the task.
                    _authorizationRequestCompletionSource.SetResult(null);
                    Toast.MakeText(AppActivity.appActivity, "Sign In with Google canceled!", ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                
            }
            
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Base64urlencodes the specified buffer without padding characters.
        /// 
        /// See https://tools.ietf.org/html/rfc7636#appendix-A
        /// </summary>
        /// <param name="buffer">buffer to encode</param>
        /// <returns>base64urlencoded representation</returns>
        private static string Base64UrlEncodeNoPadding(byte[] buffer)
        {
            // 32 random bytes encode to 44 Base64 characters with one "=", giving a 43-character
            // URL-safe string after padding is removed.
            return Convert.ToBase64String(buffer).Replace("+", "-").Replace("/", "_").Replace("=", "");
        }

        /// <summary>
        /// Random bytes, base64url-encoded: the state and the code verifier.
        /// </summary>
        private static string RandomDataBase64Url(uint length)
        {
            System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            byte[] bytes = new byte[length];
            rng.GetBytes(bytes);
            return Base64UrlEncodeNoPadding(bytes);
        }


        /// <summary>
        /// Return SHA-256 hash in Byte.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] Sha256(string input)
        {
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            System.Security.Cryptography.SHA256Managed sha256 = new System.Security.Cryptography.SHA256Managed();
            return sha256.ComputeHash(inputBytes);
        }

        #endregion

    }
}
