using System;

namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Team template options.
    /// </summary>
    public class TemplateOptions
    {
        /// <summary>
        /// A time off (non-working period) of a team member.
        /// </summary>
        public class Holiday
        {
            public DateTime StartDate { get; set; }
            public DateTime FinishDate { get; set; }
        }
    }
}
