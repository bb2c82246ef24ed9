/*
 * Runs Google OAuth 2.0 authorization-code sign-in with PKCE. MakeAuthorizationRequest stores a
 * fresh state, code verifier and scope in static fields and opens the authorization URL in a
 * browser. The redirect URI reaches OnAuthorizationResponse, which completes the task awaited by
 * MakeAuthorizationRequestAsync. HandleResponseAsync then checks the returned state against the
 * stored one, and PerformCodeExchange posts the code and verifier to the token endpoint. Because
 * the state is static, a new request replaces the stored state, verifier and completion source of
 * any earlier one. Most failures, including cancellation and a state mismatch, come back as a null
 * result rather than an exception.
 */
using Android.App;
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Android.Content.PM;
using Android.Content;
using Uri = Android.Net.Uri;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android.Widget;

namespace ProjectViewer_android.Classes.Utils.GoogleSignIn
{
    public class SignInWithGoogleUtils
    {
        /// <summary>
        /// Both client id and redirect URI are chosen by IsProjectPlan365, so the two always come
        /// from the same branch.
        /// </summary>
        public static string CLIENT_ID
        {
            get
            {
                if (AppActivity.IsProjectPlan365)
                {
                    return "PROJECTPLAN365_CLIENT_ID_PLACEHOLDER.apps.googleusercontent.com";
                }

                return "CLIENT_ID_PLACEHOLDER.apps.googleusercontent.com";
            }
        }

        public static string REDIRECT_URI
        {
            get
            {
                if (AppActivity.IsProjectPlan365)
                {
                    return "com.googleusercontent.apps.PROJECTPLAN365_CLIENT_ID_PLACEHOLDER:/oauth2redirect";
                }

                return "com.googleusercontent.apps.CLIENT_ID_PLACEHOLDER:/oauth2redirect";
            }
        }

        /// <summary>
        /// Written by MakeAuthorizationRequest and read back by HandleResponseAsync, so the
        /// redirect must belong to the most recent request.
        /// </summary>
        private static string _codeVerifier = string.Empty;
        private static string _state = string.Empty;

        private static string _scope = string.Empty;


        private const string AUTHORIZATION_ENDPOINT = "https://accounts.google.com/o/oauth2/v2/auth";
        private const string TOKEN_ENDPOINT = "https://www.googleapis.com/oauth2/v4/token";

        public const string EMAIL_SCOPE = "email";
        public const string DRIVE_SCOPE = "https://www.googleapis.com/auth/drive";

        public static void MakeAuthorizationRequest(string scopes)
        {
            _scope = scopes;
            // 32 random bytes encode to 43 base64url characters, because the one padding character
            // is stripped.
            _state = RandomDataBase64Url(32);
            _codeVerifier = RandomDataBase64Url(32);
            // PKCE S256: the challenge is the base64url SHA-256 of the verifier; only the verifier
            // itself is sent later, in the token exchange.
            var codeChallenge = Base64UrlEncodeNoPadding(Sha256(_codeVerifier));

            var authorizationRequest = string.Format("{0}?response_type=code&scope={1}&redirect_uri={2}&client_id={3}&state={4}&code_challenge={5}&code_challenge_method=S256", AUTHORIZATION_ENDPOINT, _scope, System.Uri.EscapeDataString(REDIRECT_URI), CLIENT_ID, _state, codeChallenge);
            NavigateTo(authorizationRequest);
        }

        /// <summary>
        /// Null while no request is awaited; MakeAuthorizationRequestAsync creates it and resets it
        /// after handling the redirect.
        /// </summary>
        private static TaskCompletionSource<Uri> _authorizationRequestCompletionSource = null;

        public static async Task<AuthorizationTokensModel> MakeAuthorizationRequestAsync(string scopes)
        {
            MakeAuthorizationRequest(scopes);
            // The browser is launched before this source exists; OnAuthorizationResponse completes
            // it only once it is set.
            _authorizationRequestCompletionSource = new TaskCompletionSource<Uri>();
            AuthorizationTokensModel result = null;

            // Resolves with the redirect URI, or with null after CancelPendingRequest, which makes
            // HandleResponseAsync return null.
            Uri resultUri = await _authorizationRequestCompletionSource.Task;
            result = await HandleResponseAsync(resultUri);
            _authorizationRequestCompletionSource = null;

            return result;
        }

        /// <summary>
        /// Called with the redirect URI. A redirect that arrives after the task has already
        /// completed, for example after CancelPendingRequest, is ignored.
        /// </summary>
        public static void OnAuthorizationResponse(Uri uri)
        {
            if (_authorizationRequestCompletionSource != null)
            {
                _authorizationRequestCompletionSource.TrySetResult(uri);
            }
        }

        private static void NavigateTo(string authorizationRequest)
        {
            var uri = Uri.Parse(authorizationRequest);
            var intent = new Intent(Intent.ActionView, uri);
            // Opens the URL through an ACTION_VIEW intent; the result comes back only when the
            // redirect URI is passed to OnAuthorizationResponse.
            AppActivity.appActivity.StartActivity(intent);
        }

        public static async Task<AuthorizationTokensModel> PerformCodeExchange(string code, string codeVerifier, string redirectUri, string scopes)
        {
            var tokenRequestBody = "code=" + code +
                "&redirect_uri=" + System.Uri.EscapeDataString(redirectUri) +
                "&client_id=" + CLIENT_ID +
                "&code_verifier=" + codeVerifier +
                "&scope=" + scopes +
                "&grant_type=authorization_code";

            // sends the request
            var tokenRequest = (HttpWebRequest)WebRequest.Create(TOKEN_ENDPOINT);
            tokenRequest.Method = "POST";
            tokenRequest.ContentType = "application/x-www-form-urlencoded";
            tokenRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

            // The body is sent as ASCII bytes, and ContentLength must match that byte count.
            var encodedRequest = Encoding.ASCII.GetBytes(tokenRequestBody);
            tokenRequest.ContentLength = encodedRequest.Length;

            try
            {
                using (var tokenRequestStream = tokenRequest.GetRequestStream())
                {
                    await tokenRequestStream.WriteAsync(encodedRequest, 0, encodedRequest.Length);
                    tokenRequestStream.Close();
                }

                var tokenResponse = await tokenRequest.GetResponseAsync();
                using (var reader = new StreamReader(tokenResponse.GetResponseStream()))
                {
                    var tokenEndpointDecoded = await reader.ReadToEndAsync();
                    var tokenResponseDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(tokenEndpointDecoded);

                    // A response without access_token throws KeyNotFoundException, which the
                    // general catch turns into null.
                    var result = new AuthorizationTokensModel
                    {
                        AccessToken = tokenResponseDecoded["access_token"],
                        IdToken = tokenResponseDecoded.ContainsKey("id_token") ? tokenResponseDecoded["id_token"] : null,
                        RefreshToken = tokenResponseDecoded.ContainsKey("refresh_token") ? tokenResponseDecoded["refresh_token"] : null,
                    };

                    return result;
                }
            }
            catch (WebException ex)
            {
                // Error statuses arrive as a ProtocolError WebException; the body is read, and the
                // method then returns null like any other failure.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            var text = await reader.ReadToEndAsync();
                        }
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<AuthorizationTokensModel> HandleResponseAsync(Uri uri)
        {
            AuthorizationTokensModel result = null;

            if (uri == null)
                return result;

            // Error redirects fall through; without a code the method returns null.
            if (uri.ToString().Contains("error"))
            {
                var error = uri.GetQueryParameter("error");
            }

            if (uri.ToString().Contains("code"))
            {
                var code = uri.GetQueryParameter("code");
                var incomingState = uri.GetQueryParameter("state");
                if (code != null)
                {
                }

                // A state that differs from the one stored for the latest request rejects the
                // redirect before any code exchange.
                if (_state != incomingState)
                {
                    return result;
                }

                // Runs the exchange on a thread-pool task and uses the stored verifier and scope
                // from the request.
                result = await Task<AuthorizationTokensModel>.Run(async () =>
                {
                    return await PerformCodeExchange(code, _codeVerifier, REDIRECT_URI, _scope);
                });
            }

            return result;
        }

        public static void CancelPendingRequest()
        {
            try
            {
                // Does nothing when no request is pending or it has already completed, so the
                // toast appears only for a real cancellation.
                if (_authorizationRequestCompletionSource == null || _authorizationRequestCompletionSource.Task.IsCompleted)
                {
                    return;
                }

                // Completing with null resumes MakeAuthorizationRequestAsync, whose
                // HandleResponseAsync call then returns null.
                _authorizationRequestCompletionSource.SetResult(null);

                Toast.MakeText(AppActivity.appActivity, "Sign In with Google canceled!", ToastLength.Short).Show();
            }
            catch
            {
            }
        }

        private static string Base64UrlEncodeNoPadding(byte[] buffer)
        {
            // Example of length: 32 bytes give 44 base64 characters with one padding character,
            // which leaves 43 after stripping.
            var base64 = Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");

            return base64;
        }

        private static string RandomDataBase64Url(uint length)
        {
            var rng = new RNGCryptoServiceProvider();
            var bytes = new byte[length];
            rng.GetBytes(bytes);
            return Base64UrlEncodeNoPadding(bytes);
        }

        public static byte[] Sha256(string input)
        {
            // The verifier holds only base64url characters, so ASCII encoding preserves it
            // exactly.
            var bytes = Encoding.ASCII.GetBytes(input);
            var hash = new SHA256Managed();
            return hash.ComputeHash(bytes);
        }
    }
}
