/*
 * Sends subproject GUIDs with the time of the last update request, along with an email and a
 * token, for a refresh check.
 */
using System;
using System.Collections.Generic;

namespace UPSClient_PCL.src.Models.Subprojects
{
    public class SubprojectRefreshRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public List<string> SubprojectGuids { get; set; }
        public DateTime LastUpdateRequestTime { get; set; }
    }
}
