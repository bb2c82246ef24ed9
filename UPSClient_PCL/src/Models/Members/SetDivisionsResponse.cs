namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Members/SetDivisions.
    /// </summary>
    public class SetDivisionsResponse
    {
    }
}
