/*
 * Holds a project's extracted tasks and assignments; SetProjectId moves locally numbered task ids
 * into a shared id space and keeps assignments pointing at them.
 */
using System;

namespace Velvario.TeamScheduling.API.Models
{
    public class ProjectInfo
    {
        #region Properties.

        public int Id { get; set; }

        public string GUID { get; set; }

        public string Name { get; set; }

        public DateTime UpdatedAt { get; set; }

        public TaskInfo[] Tasks { get; set; }

        public AssignmentInfo[] Assignments { get; set; }

        #endregion

        #region Static methods.

        public static void SetProjectId(ProjectInfo project, int projectId)
        {
            project.Id = projectId;
            foreach (var task in project.Tasks)
            {
                // Map shifted task id in global key space.
                task.TeamProjectId = projectId;
                // The sign bit is set, bits 16-30 come from the low 15 bits of projectId and the
                // low 16 bits come from task.Id, so project 3 with task -1 gives 0x8003FFFF.
                var shiftedTeamTaskId = int.MinValue | ((projectId << 16) & 0X7FFF0000) | (task.Id & 0XFFFF);
                // And fix all assignments.
                foreach (var assignment in project.Assignments)
                {
                    // This compares against the old task.Id, so task.Id is replaced only after
                    // this loop has finished.
                    if (assignment.TeamTaskId == task.Id)
                    {
                        assignment.TeamTaskId = shiftedTeamTaskId;
                    }
                }
                task.Id = shiftedTeamTaskId;
            }
        }

        #endregion
    }
}
