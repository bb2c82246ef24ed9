namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Team/AddMember.
    /// </summary>
    public class AddMemberRequest
    {
    }
}
