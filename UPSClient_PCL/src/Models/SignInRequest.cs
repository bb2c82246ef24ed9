/*
 * Sign-in data holder with email, password and ApplicationReferral; JsonProperty makes Json.NET
 * also write the private _appSecret field under the name AppSecret.
 */
using Newtonsoft.Json;

namespace UPSClient_PCL.src.Models
{
   public class SignInRequest
    {
        [JsonProperty(PropertyName = "AppSecret")]
        private string _appSecret = "YOUR_APP_SECRET";
        public string Email { get; set; }
        public string Password { get; set; }
        public string ApplicationReferral { get; set; }
    }
}
