/*
 * Returns a shared file's sender email, recipient email and Drive365 file id.
 */
namespace UPSClient_PCL.src.Models.Share
{
    public class GetSharedFileInfoResponse
    {
        public string FromEmail { get; set; }
        public string ToEmail { get; set; }
        public string Drive365FileId { get; set; }
    }
}
