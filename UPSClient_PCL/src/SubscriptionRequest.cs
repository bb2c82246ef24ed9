/*
 * Carries the email and token that are posted as JSON to fetch subscription details.
 */
namespace UPSClient_PCL
{
    public class SubscriptionRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
