namespace UPSClient_PCL.Models.OnlineTemplates
{
    /// <summary>
    /// Search terms; both go into the query string as given.
    /// </summary>
    public class SearchRequestModel
    {
        public string Query { get; set; }
        public string Priority { get; set; }
    }
}
