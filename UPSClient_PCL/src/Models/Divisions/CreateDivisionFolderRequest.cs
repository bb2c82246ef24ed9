namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Divisions/CreateDivisionFolder; it carries no app secret.
    /// </summary>
    public class CreateDivisionFolderRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public int DivisionId { get; set; }
    }
}
