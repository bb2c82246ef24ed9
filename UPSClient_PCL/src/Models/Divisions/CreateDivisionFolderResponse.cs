namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Divisions/CreateDivisionFolder: the id of the new folder.
    /// </summary>
    public class CreateDivisionFolderResponse
    {
        public string FolderId { get; set; }
    }
}
