namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of the Global/Migrate call: the app secret and the team to migrate.
    /// </summary>
    public class MigrateRequest
    {
        public string AppSecret { get; set; }
        public int TeamId { get; set; }
    }
}
