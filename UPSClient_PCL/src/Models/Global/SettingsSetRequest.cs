namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of the Global/SetSettings call.
    /// </summary>
    public class SettingsSetRequest
    {
    }
}
