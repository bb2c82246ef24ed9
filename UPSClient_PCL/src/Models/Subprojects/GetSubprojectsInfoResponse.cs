/*
 * Response body that holds a list of subproject info entries.
 */
using System.Collections.Generic;

namespace UPSClient_PCL.src.Models.Subprojects
{
    public class GetSubprojectsInfoResponse
    {
        public List<SubprojectInfoResponse> SubprojectsInfo { get; set; }
    }
}
