/*
 * Holds the access, ID and refresh tokens read from a token response.
 */
namespace ProjectViewer_android.Classes.Utils.GoogleSignIn
{
    public class AuthorizationTokensModel
    {
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
