/*
 * The body the client serializes to JSON and posts to ask which known project files changed since
 * LastUpdate.
 */
using System;

namespace Velvario.TeamScheduling.API.Models
{
    public class GetUpdatesRequest
    {
        #region Properties.

        public string Email { get; set; }

        public string Token { get; set; }

        public DateTime LastUpdate { get; set; }

        public string[] CurrentFileIds { get; set; }

        #endregion
    }
}
