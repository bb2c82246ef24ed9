namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Team/GetTeamMembersInfo.
    /// </summary>
    public class GetTeamMembersInfoRequest
    {
    }
}
