/*
 * Carries the invited user's and the inviting user's emails for an invitation check.
 */
namespace UPSClient_PCL.src.Models.Members
{
    public class CanBeInvitedRequest
    {
        public string InvitedUserEmail { get; set; }
        public string InvitingUserEmail { get; set; }
    }
}
