/*
 * Copies a published project from the server into an MPPFile, one kind of data after another.
 * Tasks come first, because links and assignments find their ends in a Guid-keyed task map, and
 * resources come before assignments for the same reason. Tasks are created in one loop and given
 * their parents in a second loop, so a row whose parent comes later in the list still finds it.
 * Links and assignments whose ends are not in the maps are skipped. The last loop registers the
 * tasks in the file's ID tables.
 */
using System;
using System.Collections.Generic;
using ValdeTra.Mpp;
using Task = ValdeTra.Mpp.Task;

namespace PrinoZa
{
    public partial class ProjectConsumer : SharepointConsumer
    {
        /// <summary>
        /// Fills the new file with the project read from the server. The project summary task
        /// becomes the file's project task; every other task follows in the server's order, with
        /// IDs and unique IDs by position, under its parent. Then the links (Start is the
        /// predecessor, End the successor), the resources and their assignments.
        /// </summary>
        private void ProjectGetData(PublishedProject project, MPPFile file)
        {
            if (project.Name != null) file.ProjectHeader.ProjectTab = project.Name;
            if (project.StartDate != DateTime.MinValue) file.ProjectHeader.StartDate = project.StartDate;

            // tasks
            var taskMap = new Dictionary<Guid, Task>();
            // With no summary task the Id is Guid.Empty, and the next line then maps Guid.Empty to
            // the project task.
            project.SummaryTaskId = project.ProjectSummaryTask?.Id ?? Guid.Empty;
            // Mapping the summary Id to file.ProjectTask lets rows whose parent is the summary row
            // attach to the project task.
            taskMap[project.SummaryTaskId] = file.ProjectTask;
            if (project.SummaryTaskId != Guid.Empty) TaskGetData(file.ProjectTask, project.ProjectSummaryTask);

            var rows = project.Tasks?.Items ?? new List<PublishedTask>();
            // IDs count only the kept rows, so a skipped summary row leaves no gap: rows A,
            // Summary, B get 1 and 2.
            int id = 1;
            foreach (PublishedTask row in rows)
            {
                if (row.Id == project.SummaryTaskId) continue;
                Task task = file.addTask();
                task.ID = task.UniqueID = task.VisibleID = id++;
                TaskGetData(task, row);
                taskMap[row.Id] = task;
            }
            // Every kept row is in taskMap by now, so taskMap[row.Id] below always resolves, and a
            // parent listed after its child is found.
            foreach (PublishedTask row in rows)
            {
                if (row.Id == project.SummaryTaskId) continue;
                // A row without a parent passes Guid.Empty, the key that the summary Id or the
                // project task holds.
                TaskGetParent(row.Parent?.Id ?? Guid.Empty, taskMap).addChildTask(taskMap[row.Id]);
            }
            // The project task is a summary only when at least one task was placed under it.
            file.ProjectTask.Summary = new MPPBool(file, file.ProjectTask.ChildTasks.Count > 0);

            // links
            foreach (PublishedLink link in project.TaskLinks?.Items ?? new List<PublishedLink>())
            {
                // A link is dropped when either end is null or is not among the tasks read above.
                if (link.Start == null || link.End == null || !taskMap.ContainsKey(link.Start.Id) || !taskMap.ContainsKey(link.End.Id)) continue;
                Task predecessor = taskMap[link.Start.Id];
                Task successor = taskMap[link.End.Id];
                // The server's dependency type is carried over by its integer value, so both enums
                // must number their members alike.
                successor.addPredecessor(predecessor, file).Type = (RelationEnum)(int)link.DependencyType;
                // The link is recorded on both tasks; the successor's entry on the predecessor
                // also gets its parent task and type.
                var back = predecessor.addSuccessor(successor, file);
                back.ParentTask = predecessor;
                back.Type = (RelationEnum)(int)link.DependencyType;
            }

            // resources
            var resourceMap = new Dictionary<Guid, Resource>();
            // Resource IDs restart at 1, separately from task IDs.
            id = 1;
            foreach (PublishedResource row in project.ProjectResources?.Items ?? new List<PublishedResource>())
            {
                Resource res = file.addResource();
                res.ID = res.UniqueID = id++;
                // Missing text fields become empty strings rather than null.
                res.Name = row.Name ?? "";
                res.Initials = row.Initials ?? "";
                res.Group = row.Group ?? "";
                res.EmailAddress = row.Email ?? "";
                res.MaterialLabel = row.MaterialLabel ?? "";
                res.CostPerUse = new MPPCost(file, (decimal)row.CostPerUse);
                resourceMap[row.Id] = res;
            }

            // assignments
            foreach (PublishedAssignment row in project.Assignments?.Items ?? new List<PublishedAssignment>())
            {
                // As with links, an assignment is skipped unless both its task and its resource
                // were read.
                if (row.Task == null || row.Resource == null || !taskMap.ContainsKey(row.Task.Id) || !resourceMap.ContainsKey(row.Resource.Id)) continue;
                var assign = taskMap[row.Task.Id].addResourceAssignment(resourceMap[row.Resource.Id]);
                // The capacity is sent as a fraction only when it is not 100%.
                if (row.ResourceCapacity != 0) assign.Units = new MPPPercent(file, row.ResourceCapacity * 100);
            }

            // If TasksUniqueIDs or TasksIDs already holds a key, its first task stays, while
            // allTasks is overwritten so the last task with that UniqueID wins.
            foreach (Task t in file.AllTasks)
            {
                if (!file.TasksUniqueIDs.ContainsKey(t.UniqueID)) file.TasksUniqueIDs.Add(t.UniqueID, t);
                if (!file.TasksIDs.ContainsKey(t.ID)) file.TasksIDs.Add(t.ID, t);
                file.allTasks[t.UniqueID] = t;
            }
        }
    }
}
