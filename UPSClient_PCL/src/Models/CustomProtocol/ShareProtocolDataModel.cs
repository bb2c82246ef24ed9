/*
 * Plain data holder that pairs a file identifier with an external identifier.
 */
namespace UPSClient_PCL.src.Models.CustomProtocol
{
    public class ShareProtocolDataModel
    {
        public string FileId { get; set; }
        public string ExternalId { get; set; }
    }
}
