namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Subscription/UpdateStoreSubscription.
    /// </summary>
    public class UpdateStoreSubscriptionRequest
    {
    }
}
