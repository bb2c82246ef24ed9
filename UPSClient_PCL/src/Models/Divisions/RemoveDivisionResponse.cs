namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Divisions/Remove; application errors come in Errors.
    /// </summary>
    public class RemoveDivisionResponse : BaseDivisionResponse
    {
    }
}
