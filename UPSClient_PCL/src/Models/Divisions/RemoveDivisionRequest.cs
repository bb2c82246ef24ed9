namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Divisions/Remove: the division and what happens to its files.
    /// </summary>
    public class RemoveDivisionRequest : BaseDivisionRequest
    {
        public enum FilesActions
        {
        }

        public int DivisionId { get; set; }
        public FilesActions FilesAction { get; set; }
    }
}
