namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Divisions/Create; application errors come in Errors.
    /// </summary>
    public class CreateDivisionResponse : BaseDivisionResponse
    {
    }
}
