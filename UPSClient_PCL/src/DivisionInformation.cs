namespace UPSClient_PCL
{
    /// <summary>
    /// One division of a business team, as listed in the subscription details; FolderId is null
    /// until the division's cloud folder is created.
    /// </summary>
    public class DivisionInformation
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FolderId { get; set; }
    }
}
