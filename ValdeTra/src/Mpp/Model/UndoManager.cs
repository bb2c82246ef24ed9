using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Mpp.UndoRedo;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Undo and redo of task field edits and of structural edits (tasks and resources inserted,
    /// deleted or pasted). RegisterAction keeps the field's text before the edit; Undo writes it
    /// back through Task.SetField (as an undo edit) and keeps the replaced text for Redo.
    /// RegisterStructure (and an outline level edit) keeps where the tasks, resources and assignments are before the edit;
    /// Undo puts them back and reschedules. Actions registered with the same bulk operation id are
    /// undone together.
    /// </summary>
    public class UndoManager
    {
        private class Entry
        {
            public ActionType Type;
            public Task Task;
            public int Field;
            public string Text;
            public Guid? Bulk;
            public Structure Structure;
        }

        /// <summary>
        /// The lists a structural edit changes: the file's tasks, resources and assignments in
        /// their order, and each task's parent, subtasks, outline level, summary flag, duration,
        /// links, assignments and resource names, and each resource's assignments.
        /// </summary>
        private class Structure
        {
            private readonly List<object> m_tasks, m_resources, m_assignments;
            private readonly List<Action> m_restore = new List<Action>();

            public Structure(MPPFile file)
            {
                m_tasks = file.AllTasks.Cast<object>().ToList();
                m_resources = file.AllResources.Cast<object>().ToList();
                m_assignments = file.AllResourceAssignments.Cast<object>().ToList();
                foreach (Task task in m_tasks)
                {
                    Task t = task, parent = task.ParentTask;
                    var children = t.ChildTasks.ToList();
                    bool summary = t.Summary.Bool;
                    int level = t.OutlineLevel;
                    MPPDuration duration = t.Duration;
                    MPPRelationList predecessors = t.Predecessors, successors = t.Successors;
                    var links = new[] { predecessors.ToList(), successors.ToList() };
                    var assignments = t.ResourceAssignments.Cast<object>().ToList();
                    MPPTextList names = t.m_ResourceNames;
                    m_restore.Add(() =>
                    {
                        t.ParentTask = parent;
                        t.ChildTasks.Clear();
                        t.ChildTasks.AddRange(children);
                        t.Summary.Bool = summary;
                        t.OutlineLevel = t.OutlineLevelOriginal = level;
                        t.Duration = duration;
                        t.Predecessors = Refill(predecessors, links[0]);
                        t.Successors = Refill(successors, links[1]);
                        Refill(t.ResourceAssignments, assignments);
                        t.m_ResourceNames = names;
                    });
                }
                foreach (Resource resource in m_resources)
                {
                    Resource r = resource;
                    var assignments = r.ResourceAssignments.Cast<object>().ToList();
                    m_restore.Add(() => Refill(r.ResourceAssignments, assignments));
                }
            }

            public void Restore(MPPFile file)
            {
                Refill(file.AllTasks, m_tasks);
                Refill(file.AllResources, m_resources);
                Refill(file.AllResourceAssignments, m_assignments);
                m_restore.ForEach(restore => restore());
                file.TasksUniqueIDs.Clear();
                file.allTasks.Clear();
                file.RenumberTasks();
                for (int i = 0; i < file.AllResources.Count; i++)
                    ((Resource)file.AllResources[i]).ID = i + 1;
            }

            private static MPPRelationList Refill(MPPRelationList list, List<MPPRelation> items)
            {
                list.removeAll();
                items.ForEach(list.add);
                return list;
            }

            private static void Refill(System.Collections.ArrayList list, List<object> items)
            {
                list.Clear();
                list.AddRange(items);
            }
        }

        private readonly MPPFile m_file;
        private readonly Stack<Entry> m_undo = new Stack<Entry>();
        private readonly Stack<Entry> m_redo = new Stack<Entry>();

        /// <summary>While true, RegisterAction records nothing.</summary>
        public bool IsRegisteringPaused { get; set; }
        public bool CanUndo { get { return m_undo.Count > 0; } }
        public bool CanRedo { get { return m_redo.Count > 0; } }

        /// <summary>Told when an action is registered (the app updates its undo and redo buttons).</summary>
        public NotifyOnRegister notifyActionRegistered;

        public UndoManager(MPPFile file)
        {
            m_file = file;
        }

        public void RegisterAction(ActionType type, Task task, ClassType classType, int field, Guid? bulkOperationGuid = null)
        {
            if (IsRegisteringPaused || task == null) return;
            // Indent and outdent move tasks under other summaries: their undo puts the structure back.
            if (type == ActionType.TaskOutlineLevel)
            {
                RegisterStructure(bulkOperationGuid);
                return;
            }
            m_undo.Push(new Entry { Type = type, Task = task, Field = field, Text = Text(task, field), Bulk = bulkOperationGuid });
            m_redo.Clear();
            notifyActionRegistered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A structural edit is about to be made (tasks or resources inserted, deleted or pasted):
        /// its undo puts every task, resource and assignment back where it is now.
        /// </summary>
        public void RegisterStructure(Guid? bulkOperationGuid = null)
        {
            if (IsRegisteringPaused) return;
            m_undo.Push(new Entry { Structure = new Structure(m_file), Bulk = bulkOperationGuid });
            m_redo.Clear();
            notifyActionRegistered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>An action that changes no task field (as inserting a column): nothing to record without a task.</summary>
        public void RegisterAction(ActionType type, Task task)
        {
            RegisterAction(type, task, ClassType.Task, FieldConstants.TASK_NAME);
        }

        /// <summary>
        /// Runs an edit that returns false when its value is refused. A refused edit is taken back
        /// unrecorded: the plan, Undo and Redo are as they were before it, and no registration is told.
        /// </summary>
        public bool Try(Func<bool> edit)
        {
            int count = m_undo.Count;
            Entry[] redo = m_redo.ToArray();
            NotifyOnRegister notify = notifyActionRegistered;
            notifyActionRegistered = null;
            bool done;
            try { done = edit(); }
            finally { notifyActionRegistered = notify; }
            if (done)
            {
                if (m_undo.Count > count)
                    notify?.Invoke(this, EventArgs.Empty);
                return true;
            }
            while (m_undo.Count > count)
                Undo();
            m_redo.Clear();
            foreach (Entry e in redo.Reverse())
                m_redo.Push(e);
            return false;
        }

        public void Undo()
        {
            Move(m_undo, m_redo);
        }

        public void Redo()
        {
            Move(m_redo, m_undo);
        }

        private void Move(Stack<Entry> from, Stack<Entry> to)
        {
            if (from.Count == 0) return;
            var bulk = from.Peek().Bulk;
            bool paused = IsRegisteringPaused, structural = false;
            IsRegisteringPaused = true;
            try
            {
                do
                {
                    var e = from.Pop();
                    if (e.Structure != null)
                    {
                        to.Push(new Entry { Structure = new Structure(m_file), Bulk = e.Bulk });
                        e.Structure.Restore(m_file);
                        structural = true;
                        continue;
                    }
                    var current = Text(e.Task, e.Field);
                    e.Task.SetField(e.Field, e.Text, true, true, null, true);
                    to.Push(new Entry { Type = e.Type, Task = e.Task, Field = e.Field, Text = current, Bulk = e.Bulk });
                }
                while (bulk.HasValue && from.Count > 0 && from.Peek().Bulk == bulk);
                if (structural)
                {
                    m_file.CalculateProject();
                    // The view shown takes the tasks and resources again.
                    ViewData view = m_file.ActiveViewData;
                    if (view != null)
                    {
                        view.Fill(m_file, view.Name);
                        view.AllTasks = view.AllFiltredTasks;
                    }
                }
            }
            finally
            {
                IsRegisteringPaused = paused;
            }
        }

        private string Text(Task task, int field)
        {
            // -1 is no view date format: a date is kept with its full date and time.
            return task.GetTaskFieldText(field, -1, m_file.Lang);
        }
    }
}
