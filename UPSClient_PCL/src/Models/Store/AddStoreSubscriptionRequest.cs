namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Subscription/AddStoreSubscription.
    /// </summary>
    public class AddStoreSubscriptionRequest
    {
    }
}
