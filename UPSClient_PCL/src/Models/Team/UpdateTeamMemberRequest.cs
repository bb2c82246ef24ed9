namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Team/UpdateMember.
    /// </summary>
    public class UpdateTeamMemberRequest
    {
    }
}
