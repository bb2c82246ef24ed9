/*
 * Data holder pairing an email with a token, with no logic of its own.
 */
namespace UPSClient_PCL.src.Models
{    
    public class BusinessTrialRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
