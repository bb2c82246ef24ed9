namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Body of Divisions/Create.
    /// </summary>
    public class CreateDivisionRequest : BaseDivisionRequest
    {
        public string Name { get; set; }
    }
}
