namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of the Global/SetSettings call.
    /// </summary>
    public class SettingsSetResponse
    {
    }
}
