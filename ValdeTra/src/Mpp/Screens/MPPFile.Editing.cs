using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    public partial class MPPFile
    {
        /// <summary>
        /// Inserts a task at the position in AllTasks, at the outline level of the task it goes
        /// above (under the same summary); a blank task is an empty row. Tasks are numbered again
        /// and the project rescheduled. The insert is undone with the edits of the bulk operation.
        /// </summary>
        public Task InsertTask(int index, bool blank, Guid? bulkOperationGuid = null)
        {
            undoManager.RegisterStructure(bulkOperationGuid);
            index = Math.Max(ProjectTask != null ? AllTasks.IndexOf(ProjectTask) + 1 : 0, Math.Min(index, AllTasks.Count));
            Task task = new Task(this);
            task.IsNull = blank;
            task.UniqueID = AllTasks.Cast<Task>().Select(t => t.UniqueID).DefaultIfEmpty(0).Max() + 1;
            if (!blank)
                PlaceTask(task, index);
            AllTasks.Insert(index, task);
            RenumberTasks();
            if (!blank)
                CalculateProject();
            return task;
        }

        /// <summary>
        /// A new task (or a blank row that takes a value) at the position in AllTasks: the task
        /// below it, else the nearest task above it, sets its level and parent; it lasts a day
        /// from the project start.
        /// </summary>
        internal void PlaceTask(Task task, int index)
        {
            task.Name = task.Name ?? "";
            Task below = index < AllTasks.Count ? (Task)AllTasks[index] : null;
            Task reference = below != null && below != task && !below.IsNull ? below
                : AllTasks.Cast<Task>().Take(index).LastOrDefault(t => !t.IsNull && t != ProjectTask);
            Task parent = reference != null ? reference.ParentTask : ProjectTask;
            task.OutlineLevel = reference != null ? reference.OutlineLevel : 1;
            if (parent != null)
                parent.addChildTask(task);
            task.Start.Date = ProjectHeader.StartDate;
            task.Finish.Date = ProjectHeader.StartDate;
            task.Duration = new MPPDuration(this, "1d");
        }

        /// <summary>
        /// Deletes the tasks with their subtasks, their links and their assignments; tasks are
        /// numbered again and the project rescheduled.
        /// </summary>
        public void DeleteTasks(IEnumerable<Task> tasks, Guid? bulkOperationGuid = null)
        {
            undoManager.RegisterStructure(bulkOperationGuid);
            HashSet<Task> deleted = new HashSet<Task>();
            foreach (Task task in tasks)
                AddWithSubtasks(task, deleted);
            deleted.Remove(ProjectTask);
            foreach (Task task in deleted)
            {
                if (task.ParentTask != null && !deleted.Contains(task.ParentTask))
                    task.ParentTask.ChildTasks.Remove(task);
                foreach (ResourceAssignment assignment in task.ResourceAssignments.Cast<ResourceAssignment>().ToList())
                {
                    AllResourceAssignments.Remove(assignment);
                    if (assignment.Resource != null)
                        assignment.Resource.ResourceAssignments.Remove(assignment);
                }
                AllTasks.Remove(task);
                TasksUniqueIDs.Remove(task.UniqueID);
                allTasks.Remove(task.UniqueID);
            }
            foreach (Task task in AllTasks)
            {
                task.Predecessors.RemoveIf(r => deleted.Contains(r.RelTask));
                task.Successors.RemoveIf(r => deleted.Contains(r.RelTask));
                if (task.ChildTasks.Count == 0 && task.Summary.Bool && task != ProjectTask)
                    task.Summary.Bool = false;
            }
            RenumberTasks();
            CalculateProject();
        }

        static void AddWithSubtasks(Task task, HashSet<Task> set)
        {
            if (!set.Add(task))
                return;
            foreach (Task child in task.ChildTasks)
                AddWithSubtasks(child, set);
        }

        /// <summary>A task's ID is its row in the project; the unique ID tables follow.</summary>
        internal void RenumberTasks()
        {
            TasksIDs.Clear();
            for (int i = 0; i < AllTasks.Count; i++)
            {
                Task task = (Task)AllTasks[i];
                task.ID = i;
                TasksIDs[i] = task;
                if (!TasksUniqueIDs.ContainsKey(task.UniqueID))
                    TasksUniqueIDs.Add(task.UniqueID, task);
                allTasks[task.UniqueID] = task;
            }
        }

        /// <summary>Inserts a resource at the position in AllResources.</summary>
        public Resource InsertResource(int index, Guid? bulkOperationGuid = null)
        {
            undoManager.RegisterStructure(bulkOperationGuid);
            Resource resource = new Resource(this, false);
            resource.UniqueID = AllResources.Cast<Resource>().Select(r => r.UniqueID).DefaultIfEmpty(0).Max() + 1;
            resource.Name = "";
            AllResources.Insert(Math.Max(0, Math.Min(index, AllResources.Count)), resource);
            for (int i = 0; i < AllResources.Count; i++)
                ((Resource)AllResources[i]).ID = i + 1;
            return resource;
        }

        /// <summary>Deletes the resources with their assignments; the tasks' work and cost follow.</summary>
        public void DeleteResources(IEnumerable<Resource> resources)
        {
            undoManager.RegisterStructure();
            CutResources(resources.ToList());
            CutResourcesBuffer.Clear();
            for (int i = 0; i < AllResources.Count; i++)
                ((Resource)AllResources[i]).ID = i + 1;
            CalculateProject();
        }
    }
}
