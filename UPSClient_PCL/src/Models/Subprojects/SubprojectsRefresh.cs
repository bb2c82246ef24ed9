/*
 * Flags whether a single subproject, identified by its GUID, should be refreshed.
 */
namespace UPSClient_PCL.src.Models.Subprojects
{
    public class SubprojectsRefresh
    {
        public string SubprojectGuid { get; set; }
        public bool ShouldBeRefreshed { get; set; }
    }
}
