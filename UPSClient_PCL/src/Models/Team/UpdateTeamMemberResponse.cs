namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Team/UpdateMember: the member as stored.
    /// </summary>
    public class UpdateTeamMemberResponse
    {
        public GetTeamMembersInfoResponse.TeamMemberInfo TeamMemberInfo { get; set; }
    }
}
