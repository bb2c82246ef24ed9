/*
 * Carries the email and token for a business trial request.
 */
namespace UPSClient_PCL.src.Models
{
    public class StartBusinessTrialFromStandardTrialRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
