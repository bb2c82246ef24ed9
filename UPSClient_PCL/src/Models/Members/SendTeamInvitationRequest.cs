/*
 * Carries the invited and inviting emails, plus a token, for sending a team invitation.
 */
namespace UPSClient_PCL.src.Models.Members
{
    public class SendTeamInvitationRequest
    {
        public string InvitedUserEmail { get; set; }
        public string InvitingUserEmail { get; set; }
        public string Token { get; set; }
    }
}
