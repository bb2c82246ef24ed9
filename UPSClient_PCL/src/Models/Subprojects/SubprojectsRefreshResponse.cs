/*
 * Response body that holds a list of per-subproject refresh flags.
 */
using System.Collections.Generic;

namespace UPSClient_PCL.src.Models.Subprojects
{
    public class SubprojectsRefreshResponse
    {
        public List<SubprojectsRefresh> SubprojectsRefreshList { get; set; }
    }
}
