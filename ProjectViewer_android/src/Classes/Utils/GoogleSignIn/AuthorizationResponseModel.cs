/*
 * Plain data holder for three settable strings: an authorization code, a code verifier and a
 * redirect URI.
 */
namespace ProjectViewer_android.Classes.Utils.GoogleSignIn
{
    public class AuthorizationResponseModel
    {
        public string Code
        {
            get; set;
        }

        public string CodeVerifier
        {
            get; set;
        }

        public string RedirectUri
        {
            get; set;
        }
    }
}
