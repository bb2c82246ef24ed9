namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of the Global/Migrate call.
    /// </summary>
    public class MigrateResponse
    {
    }
}
