namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Reply of Divisions/GetDivisionsForTeam.
    /// </summary>
    public class GetDivisionsForTeamResponse : BaseDivisionResponse
    {
        public DivisionInformation[] Divisions { get; set; }
    }
}
