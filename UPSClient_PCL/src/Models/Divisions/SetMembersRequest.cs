namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Divisions/SetMembers: the division and the emails of its members.
    /// </summary>
    public class SetMembersRequest : BaseDivisionRequest
    {
        public int DivisionId { get; set; }
        public string[] MemberEmails { get; set; }
    }
}
