namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Team/ResetTeamMemberPassword: the member whose password was reset.
    /// </summary>
    public class ResetMemberPasswordResponse
    {
        public GetTeamMembersInfoResponse.TeamMemberInfo TeamMemberInfo { get; set; }
    }
}
