namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Members/SetDivisions.
    /// </summary>
    public class SetDivisionsRequest
    {
    }
}
