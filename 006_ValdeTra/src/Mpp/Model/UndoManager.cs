using System;
using System.Collections.Generic;
using ValdeTra.Mpp.UndoRedo;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Undo and redo of task field edits. RegisterAction keeps the field's text before the edit;
    /// Undo writes it back through Task.SetField (as an undo edit) and keeps the replaced text
    /// for Redo. Actions registered with the same bulk operation id are undone together.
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
            m_undo.Push(new Entry { Type = type, Task = task, Field = field, Text = Text(task, field), Bulk = bulkOperationGuid });
            m_redo.Clear();
            notifyActionRegistered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>An action that changes no task field (as inserting a column): nothing to record without a task.</summary>
        public void RegisterAction(ActionType type, Task task)
        {
            RegisterAction(type, task, ClassType.Task, FieldConstants.TASK_NAME);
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
            bool paused = IsRegisteringPaused;
            IsRegisteringPaused = true;
            try
            {
                do
                {
                    var e = from.Pop();
                    var current = Text(e.Task, e.Field);
                    e.Task.SetField(e.Field, e.Text, true, true, null, true);
                    to.Push(new Entry { Type = e.Type, Task = e.Task, Field = e.Field, Text = current, Bulk = e.Bulk });
                }
                while (bulk.HasValue && from.Count > 0 && from.Peek().Bulk == bulk);
            }
            finally
            {
                IsRegisteringPaused = paused;
            }
        }

        private string Text(Task task, int field)
        {
            return task.GetTaskFieldText(field, m_file.OptionsViewDate != null ? m_file.OptionsViewDate.Default : 0, m_file.Lang);
        }
    }
}
