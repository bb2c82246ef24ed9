namespace UPSClient_PCL.Models.Share
{
    /// <summary>
    /// Body of Share/SendEmail.
    /// </summary>
    public class ShareRequest
    {
    }
}
