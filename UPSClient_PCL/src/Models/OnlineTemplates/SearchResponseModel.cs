namespace UPSClient_PCL.Models.OnlineTemplates
{
    /// <summary>
    /// One template found by the search.
    /// </summary>
    public class SearchResponseModel
    {
    }
}
