namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Team/ResetTeamMemberPassword.
    /// </summary>
    public class ResetMemberPasswordRequest
    {
    }
}
