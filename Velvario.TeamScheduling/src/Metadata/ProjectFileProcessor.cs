/*
 * Turns an opened schedule file into a ProjectInfo that holds only the tasks and assignments of
 * the given team members. Assignments are kept only when they belong to a team email and a
 * top-level file. They are then dropped if they start more than three months ago or if their task
 * is missing, inactive or complete. Assignments on the same task share one TaskInfo, matched by
 * UniqueID. The project gets the placeholder id -1, and tasks and assignments get negative
 * placeholder ids, so they can be remapped later.
 */
using ValdeTra.Mpp;
using Velvario.TeamScheduling.API.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvario.TeamScheduling.Metadata
{
    public class ProjectFileProcessor
    {
        #region Static methods.

        public static ProjectInfo ExtractProjectMetadata(MPPFile projectFile, string[] teamMembersEmail, string drive365FileId)
        {
            if (projectFile == null) { throw new ArgumentNullException("projectFile"); }
            if (teamMembersEmail == null) { throw new ArgumentNullException("teamMembersEmail"); }

            // Id -1 is a placeholder, and each task created below copies it into TeamProjectId.
            var project = new ProjectInfo()
            {
                Id = -1,
                GUID = drive365FileId,
                Name = projectFile.ProjectHeader.ProjectTab,
                UpdatedAt = DateTime.UtcNow
            };
            if (string.IsNullOrEmpty(project.Name))
            {
                project.Name = projectFile.ProjectTask.Name;
            }

            var tasks = new List<TaskInfo>();
            var assignments = new List<AssignmentInfo>();

            // The cutoff is midnight UTC three months back; an assignment that starts the day
            // before the cutoff is skipped, and one that starts on it is kept.
            var min = DateTime.UtcNow.Date.AddMonths(-3);

            var teamMembersAssignments = GetAssignedTeamMembers(projectFile, teamMembersEmail);

            // Process each team member assignment.
            foreach (var assignment in teamMembersAssignments)
            {
                // Skip old or finished stuff.
                if (assignment.Start.Date < min)
                {
                    continue;
                }

                var assignmentTask = assignment.Task;
                if (assignmentTask == null) { continue; }
                if (!assignmentTask.IsActive) { continue; }
                if (assignmentTask.PercentComplete.IsCompleted) { continue; }

                // Find or create the tasks.
                var teamTaskInfo = tasks.FirstOrDefault(c => c.TaskUniqueId == assignmentTask.UniqueID);
                // This is a linear search, so a second assignment on the same task reuses the
                // first TaskInfo and each task appears only once.
                if (teamTaskInfo == null)
                {
                    // Ids run -1, -2, -3 in creation order, which fits the low 16 bits that
                    // SetProjectId keeps; a Percent of 40 becomes 0.4.
                    teamTaskInfo = new TaskInfo()
                    {
                        Id = (tasks.Count + 1) * -1,
                        TaskUniqueId = assignmentTask.UniqueID,
                        Name = assignmentTask.Name,
                        PercentComplete = ((double)assignmentTask.PercentComplete.Percent / 100.0),
                        TeamProjectId = project.Id
                    };
                    tasks.Add(teamTaskInfo);
                }

                // Add assignment in our structure.
                var teamAssignmentInfo = new AssignmentInfo()
                {
                    Id = (assignments.Count + 1) * -1,
                    Email = assignment.Resource.EmailAddress.ToLower(),
                    TeamTaskId = teamTaskInfo.Id,
                    StartDate = assignment.Start.Date,
                    FinishDate = assignment.Finish.Date,
                    Peak = (double)assignment.AssignmentPeakUnits,
                    IsPast = 0
                };
                assignments.Add(teamAssignmentInfo);
            }

            // Copy out result.
            project.Tasks = tasks.ToArray();
            project.Assignments = assignments.ToArray();

            return project;
        }

        #endregion

        #region Methods.

        private static ResourceAssignment[] GetAssignedTeamMembers(MPPFile projectFile, string[] teamMembersEmail)
        {
            return projectFile.GetAllAssignments().Where(ra =>
            {
                // A null ParentFile makes the ?. comparison false, so such assignments are
                // excluded too; list entries must be lowercase, because only the resource email is
                // lowercased.
                return ((ra.ParentFile?.IsSubProject == false) &&
                        !string.IsNullOrEmpty(ra.Resource?.EmailAddress) &&
                        teamMembersEmail.Contains(ra.Resource.EmailAddress.ToLower()));
            }).ToArray();
        }

        #endregion
    }
}
