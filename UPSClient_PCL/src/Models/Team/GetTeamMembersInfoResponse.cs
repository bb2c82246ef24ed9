namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Team/GetTeamMembersInfo.
    /// </summary>
    public class GetTeamMembersInfoResponse
    {
        public class TeamMemberInfo
        {
        }
    }
}
