/*
 * Holds an authorization code, a code verifier and a redirect URI as settable strings.
 */
namespace ProjectViewer_android.Classes.Utils.GoogleSignIn
{
    public class AuthorizationResponseModel
    {
        public string Code { get; set; }

        public string CodeVerifier { get; set; }

        public string RedirectUri { get; set; }
    }
}
