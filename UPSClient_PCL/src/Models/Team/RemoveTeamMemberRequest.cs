namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Team/RemoveTeamMember.
    /// </summary>
    public class RemoveTeamMemberRequest
    {
    }
}
