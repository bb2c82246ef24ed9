namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Team/AddMember: the member as stored.
    /// </summary>
    public class AddMemberResponse
    {
        public GetTeamMembersInfoResponse.TeamMemberInfo MemberInfo { get; set; }
    }
}
