/*
 * Pairs a project GUID with its project info text.
 */
namespace UPSClient_PCL.src.Models.Subprojects
{
    public class SubprojectInfoResponse
    {
        public string ProjectGuid { get; set; }
        public string ProjectInfo { get; set; }
    }
}
