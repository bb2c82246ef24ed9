/*
 * Links a master project GUID to a list of subproject GUIDs and sends the email and token
 * alongside them.
 */
using System.Collections.Generic;

namespace UPSClient_PCL.src.Models.Subprojects
{
    public class SaveSubprojectsInfoRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }

        public string MasterProjectGuid { get; set; }
        public List<string> SubprojectGuids { get; set; }
    }
}
