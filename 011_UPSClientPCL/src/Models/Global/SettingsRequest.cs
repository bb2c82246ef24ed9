namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of the Global/GetSettings call.
    /// </summary>
    public class SettingsRequest
    {
    }
}
