namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of the Global/GetSettings call.
    /// </summary>
    public class SettingsResponse
    {
    }
}
