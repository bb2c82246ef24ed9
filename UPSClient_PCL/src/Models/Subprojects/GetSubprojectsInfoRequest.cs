/*
 * Asks for information about a list of subproject GUIDs and sends an email and a token with the
 * request.
 */
using System.Collections.Generic;

namespace UPSClient_PCL.src.Models.Subprojects
{
    public class GetSubprojectsInfoRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public List<string> SubprojectGuids { get; set; }
    }
}
