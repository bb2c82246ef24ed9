/*
 * Error payload whose defaults are no language key, an empty message and an empty details array.
 */
namespace UPSClient_PCL.src {
    public class UpsApiErrorResponse
    {
        public bool IsLangKey { get; set; } = false;
        public string Message { get; set; } = "";
        public string[] ErrorDetails { get; set; } = new string[0];
    }
}
