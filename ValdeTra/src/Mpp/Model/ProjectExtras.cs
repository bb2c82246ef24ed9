using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>A sprint of an agile project; Sprints[0] is the "unassigned" sprint.</summary>
    public class Sprint
    {
        public int UniqueId { get; set; }
        public string Title { get; set; }
    }

    /// <summary>A column of the task board.</summary>
    public class BoardColumn
    {
        public int UniqueId { get; set; }
        public string Title { get; set; }
    }

    /// <summary>The board columns of a project, in board order.</summary>
    public class BoardColumnList : List<BoardColumn>
    {
        public BoardColumn GetByUniqueId(int uniqueId)
        {
            return this.FirstOrDefault(c => c.UniqueId == uniqueId);
        }
    }

    /// <summary>Whether risks are tracked, and in which task outline code field.</summary>
    public class RiskManagement
    {
        public bool Enabled { get; set; }
        public int RiskFieldId { get; set; } = -1;
    }

    /// <summary>The values defined for the outline code fields (by field id).</summary>
    public class OutlineCodes
    {
        public Dictionary<int, List<string>> Values { get; } = new Dictionary<int, List<string>>();

        /// <summary>The definition of the value in the field, or null when it is not defined.</summary>
        public string GetDefByValue(int fieldId, string value)
        {
            List<string> list;
            return Values.TryGetValue(fieldId, out list) ? list.FirstOrDefault(v => v == value) : null;
        }
    }

    /// <summary>How the status of tasks is worked out.</summary>
    public class ProjectTaskStatusMethod
    {
        /// <summary>When true, a task's status also depends on its deadline and maximum cost.</summary>
        public bool IsDeadlineAndMaxCostAsTaskMethod { get; set; }
    }

    /// <summary>An enterprise custom field: its type and, when it has a lookup table, its values.</summary>
    public partial class CustomField
    {
        public enum FieldType { Text, Number, Cost, Date, Start, Finish, Duration, Flag }

        public string Name { get; set; }
        public FieldType Type { get; set; }
        public List<string> LookupValues { get; } = new List<string>();
        /// <summary>The field's id on Project Server (Custom_ followed by its GUID).</summary>
        public string EnterpriseId { get; set; }

        /// <summary>A value is in range when the field has no lookup table or the table holds its text.</summary>
        public bool InRange(object value)
        {
            return LookupValues.Count == 0 || LookupValues.Contains(value?.ToString());
        }
    }

    /// <summary>What the current user may do with a field.</summary>
    public enum AccessType
    {
        Allowed,
        ReadOnly,
        Hidden
    }

    /// <summary>
    /// Per-user restrictions on task fields, by user email and field; a file has none unless a
    /// shared project's owner sets them.
    /// </summary>
    public class RestrictionManager
    {
        private readonly Dictionary<Tuple<string, int>, AccessType> m_fieldAccess = new Dictionary<Tuple<string, int>, AccessType>();

        public bool AreAnyRestriction { get { return m_fieldAccess.Count > 0; } }

        public AccessType GetAccessTypeForTaskField(string email, int field, int taskUniqueID)
        {
            AccessType access;
            return m_fieldAccess.TryGetValue(Tuple.Create((email ?? "").ToLowerInvariant(), field), out access) ? access : AccessType.Allowed;
        }
    }

    /// <summary>
    /// A log of the user's edits to tasks, kept while Enable is true.
    /// </summary>
    public partial class UserActivityHistory
    {
        public class Activity
        {
            public DateTime Time { get; set; }
            public int TaskUniqueID { get; set; }
            public string Kind { get; set; }
            public int Field { get; set; } = -1;
            public string OldValue { get; set; }
            public string NewValue { get; set; }
        }

        public bool Enable { get; set; }
        public List<Activity> Activities { get; } = new List<Activity>();

        public void AddSetTaskFieldActivity(int taskUniqueID, int field, string oldValue, string newValue)
        {
            Add(new Activity { TaskUniqueID = taskUniqueID, Kind = "SetField", Field = field, OldValue = oldValue, NewValue = newValue });
        }

        public void AddSplitTaskActivity(int taskUniqueID)
        {
            Add(new Activity { TaskUniqueID = taskUniqueID, Kind = "Split" });
        }

        private void Add(Activity activity)
        {
            if (!Enable) return;
            activity.Time = DateTime.Now;
            Activities.Add(activity);
        }
    }
}
