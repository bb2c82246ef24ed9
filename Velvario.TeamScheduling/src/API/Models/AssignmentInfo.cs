/*
 * One person's assignment to a team task, with start and finish days, peak units and an integer
 * past flag.
 */
using System;

namespace Velvario.TeamScheduling.API.Models
{
    public class AssignmentInfo
    {
        public int Id { get; set; }

        public string Email { get; set; }

        public int TeamTaskId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime FinishDate { get; set; }

        public double Peak { get; set; }

        public int IsPast { get; set; }
    }
}
