namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of the Global/GetSettings call.
    /// </summary>
    public class SettingsRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
