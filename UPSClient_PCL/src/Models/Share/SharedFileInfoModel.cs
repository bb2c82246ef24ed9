/*
 * Has the same three fields as GetSharedFileInfoResponse: sender email, recipient email and
 * Drive365 file id.
 */
namespace UPSClient_PCL.src.Models.Share
{
    public class SharedFileInfoModel
    {
        public string FromEmail { get; set; }
        public string ToEmail { get; set; }
        public string Drive365FileId { get; set; }
    }
}
