/*
 * Plain data holder that carries one file identifier and has no behaviour.
 */
namespace UPSClient_PCL.src.Models.CustomProtocol
{
    public class OpenProjectProtocolDataModel
    {
        public string FileId { get; set; }
    }
}
