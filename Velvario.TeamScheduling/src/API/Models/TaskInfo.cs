/*
 * One task that has team member assignments, keyed by its schedule UniqueID, with completion
 * stored as a fraction from 0 to 1.
 */
namespace Velvario.TeamScheduling.API.Models
{
    public class TaskInfo
    {
        #region Properties.

        public int Id { get; set; }

        public int TaskUniqueId { get; set; }

        public string Name { get; set; }

        public int TeamProjectId { get; set; }

        public double PercentComplete { get; set; }

        #endregion
    }
}
