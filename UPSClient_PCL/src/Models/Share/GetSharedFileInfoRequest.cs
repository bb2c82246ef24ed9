/*
 * Requests shared file details by external id, sent with an email and a token.
 */
namespace UPSClient_PCL.src.Models.Share
{
    public class GetSharedFileInfoRequest
    {
        public string ExternalId { get; set; }
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
