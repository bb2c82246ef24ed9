namespace UPSClient_PCL.Models.Share
{
    /// <summary>
    /// Body of Share/IsFileSharedWith: whether FileId is shared with ToEmail.
    /// </summary>
    public class IsFileSharedWithRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public string FileId { get; set; }
        public string ToEmail { get; set; }
    }
}
