/*
 * Carries the result of PerformCodeExchange; IdToken and RefreshToken stay null when the token
 * response omits them.
 */
namespace ProjectViewer_android.Classes.Utils.GoogleSignIn
{
    public class AuthorizationTokensModel
    {
        public string AccessToken
        {
            get;set;
        }

        public string IdToken
        {
            get; set;
        }

        public string RefreshToken
        {
            get; set;
        }
    }
}
