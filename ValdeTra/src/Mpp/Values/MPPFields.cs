using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Task fields by number (see FieldConstants). A field that Task has as a property is read and
    /// written through that property; the custom fields (Text1-30, Start1-10, Finish1-10,
    /// Date1-10, Duration1-10, Cost1-10, Flag1-20, Number1-20, Outline Code1-10) are kept in the
    /// task's table of custom values.
    /// </summary>
    public static class MPPFields
    {
        private static readonly Dictionary<int, string> TaskProperties = new Dictionary<int, string>
        {
            { 0, "Work" }, { 1, "BaselineWork" }, { 2, "ActualWork" }, { 3, "WorkVariance" }, { 4, "RemainingWork" },
            { 5, "Cost" }, { 6, "BaselineCost" }, { 7, "ActualCost" }, { 8, "FixedCost" }, { 9, "CostVariance" }, { 10, "RemainingCost" },
            { 14, "Name" }, { 16, "WBS" }, { 17, "ConstraintType" }, { 18, "ConstraintDate" }, { 19, "Critical" },
            { 20, "LevelingDelay" }, { 21, "FreeSlack" }, { 22, "TotalSlack" }, { 23, "ID" }, { 24, "Milestone" },
            { 25, "Priority" }, { 27, "BaselineDuration" }, { 28, "ActualDuration" }, { 29, "Duration" },
            { 31, "RemainingDuration" }, { 32, "PercentComplete" }, { 33, "PercentWorkComplete" },
            { 35, "Start" }, { 36, "Finish" }, { 37, "EarlyStart" }, { 38, "EarlyFinish" }, { 39, "LateStart" },
            { 40, "LateFinish" }, { 41, "ActualStart" }, { 42, "ActualFinish" }, { 43, "BaselineStart" },
            { 44, "BaselineFinish" }, { 47, "Predecessors" }, { 48, "Successors" }, { 49, "ResourceNames" },
            { 71, "Marked" }, { 82, "Rollup" }, { 85, "OutlineLevel" }, { 86, "UniqueID" }, { 92, "Summary" },
            { 94, "Notes" }, { 95, "UniqueIDPredecessors" }, { 96, "UniqueIDSuccessors" }, { 109, "HideBar" },
            { 128, "Type" }, { 217, "Hyperlink" }, { 218, "HyperlinkAddress" }, { 219, "HyperlinkSubAddress" },
            { 224, "Recurring" }, { 399, "IgnoreResourceCalendar" }, { 402, "TaskCalendar" }, { 437, "Deadline" },
            { 543, "Status" }, { 1279, "Active" }, { 1280, "TaskMode" }, { 1283, "ScheduledStart" },
            { 1284, "ScheduledFinish" }, { 1285, "ManualStartText" }, { 1286, "ManualFinishText" },
            { FieldConstants.TASK_PERCENT_PHYSICAL_COMPLETE, "PhysicalPercentComplete" },
            { FieldConstants.TASK_EARNED_VALUE_METHOD, "EarnedValueMethod" }
        };

        /// <summary>The custom fields and their value type.</summary>
        private static readonly Dictionary<int, MPPFieldType> CustomFields = BuildCustomFields();

        private static Dictionary<int, MPPFieldType> BuildCustomFields()
        {
            var fields = new Dictionary<int, MPPFieldType>();
            int[] text = { 51, 54, 57, 60, 63, 66, 67, 68, 69, 70 };
            int[] start = { 52, 55, 58, 61, 64 };
            int[] finish = { 53, 56, 59, 62, 65 };
            foreach (int f in text) fields[f] = MPPFieldType.STRING;
            for (int f = 317; f <= 336; f++) fields[f] = MPPFieldType.STRING;
            foreach (int f in start) fields[f] = MPPFieldType.DATE;
            foreach (int f in finish) fields[f] = MPPFieldType.DATE;
            for (int f = 265; f <= 291; f++) fields[f] = f <= 274 || f >= 282 ? MPPFieldType.DATE : MPPFieldType.DURATION;
            for (int f = 103; f <= 105; f++) fields[f] = MPPFieldType.DURATION;
            for (int f = 106; f <= 108; f++) fields[f] = MPPFieldType.CURRENCY;
            for (int f = 258; f <= 264; f++) fields[f] = MPPFieldType.CURRENCY;
            for (int f = 72; f <= 81; f++) fields[f] = MPPFieldType.BOOLEAN;
            for (int f = 292; f <= 301; f++) fields[f] = MPPFieldType.BOOLEAN;
            for (int f = 87; f <= 91; f++) fields[f] = MPPFieldType.NUMBER;
            for (int f = 302; f <= 316; f++) fields[f] = MPPFieldType.NUMBER;
            for (int f = 416; f <= 434; f += 2) fields[f] = MPPFieldType.STRING;
            return fields;
        }

        private static PropertyInfo Property(int field)
        {
            string name;
            return TaskProperties.TryGetValue(field, out name) ? typeof(Task).GetProperty(name) : null;
        }

        /// <summary>
        /// The value of the field on the task, or null when the task has none (or the number is
        /// not a task field).
        /// </summary>
        public static object GetTaskPropertyValue(int field, Task task)
        {
            PropertyInfo property = Property(field);
            if (property != null)
                return property.GetValue(task);
            object value;
            return CustomFields.ContainsKey(field) && task.m_CustomFields.TryGetValue(field, out value) ? value : null;
        }

        /// <summary>
        /// Sets the field on the task; a read-only field or a number that is not a task field is
        /// left as it is.
        /// </summary>
        public static void SetTaskPropertyValue(int field, Task task, object value)
        {
            PropertyInfo property = Property(field);
            if (property != null)
            {
                if (property.CanWrite && (value == null || property.PropertyType.IsInstanceOfType(value)))
                    property.SetValue(task, value);
            }
            else if (CustomFields.ContainsKey(field))
            {
                if (value == null) task.m_CustomFields.Remove(field);
                else task.m_CustomFields[field] = value;
            }
        }

        /// <summary>
        /// Whether the number is an enterprise custom field, which the task keeps in its ECF table.
        /// Enterprise fields are numbered from 0x8000 on.
        /// </summary>
        public static bool IsECF(int field)
        {
            return field >= 0x8000;
        }

        private static readonly Dictionary<int, string> ResourceProperties = new Dictionary<int, string>
        {
            { 0, "ID" }, { 1, "Name" }, { 2, "Initials" }, { 3, "Group" }, { 4, "MaxUnits" }, { 5, "BaseCalendar" },
            { 6, "StandardRate" }, { 7, "OvertimeRate" }, { 10, "Code" }, { 11, "ActualCost" }, { 12, "Cost" },
            { 13, "Work" }, { 14, "ActualWork" }, { 15, "BaselineWork" }, { 17, "BaselineCost" }, { 18, "CostPerUse" },
            { 24, "Cost" }, { 25, "Overallocated" }
        };

        /// <summary>
        /// The value type of a task or resource field (MPPDate, MPPCost, MPPBool, MPPTextList,
        /// string ...); string for a number that is no field.
        /// </summary>
        public static Type GetType(int field, ClassType type)
        {
            PropertyInfo property;
            if (type == ClassType.Resource)
            {
                string name;
                property = ResourceProperties.TryGetValue(field, out name) ? typeof(Resource).GetProperty(name) : null;
                return property != null ? property.PropertyType : typeof(string);
            }
            property = Property(field);
            if (property != null) return property.PropertyType;
            MPPFieldType custom;
            if (!CustomFields.TryGetValue(field, out custom)) return typeof(string);
            switch (custom)
            {
                case MPPFieldType.DATE: return typeof(MPPDate);
                case MPPFieldType.DURATION: return typeof(MPPDuration);
                case MPPFieldType.CURRENCY: return typeof(MPPCost);
                case MPPFieldType.BOOLEAN: return typeof(MPPBool);
                case MPPFieldType.NUMBER: return typeof(MPPNumber);
                default: return typeof(string);
            }
        }

        internal static MPPFieldType TaskFieldType(int field)
        {
            MPPFieldType type;
            if (CustomFields.TryGetValue(field, out type))
                return type;
            PropertyInfo property = Property(field);
            if (property == null) return MPPFieldType.STRING;
            Type t = property.PropertyType;
            if (t == typeof(MPPDate)) return MPPFieldType.DATE;
            if (t == typeof(MPPDuration)) return MPPFieldType.DURATION;
            if (t == typeof(MPPWork)) return MPPFieldType.WORK;
            if (t == typeof(MPPCost)) return MPPFieldType.CURRENCY;
            if (t == typeof(MPPBool)) return MPPFieldType.BOOLEAN;
            if (t == typeof(MPPPercent)) return MPPFieldType.PERCENTAGE;
            if (t == typeof(MPPUnits)) return MPPFieldType.UNITS;
            if (t == typeof(MPPNumber)) return MPPFieldType.NUMBER;
            if (t == typeof(MPPRelationList)) return MPPFieldType.RELATION_LIST;
            if (t == typeof(MPPTextList)) return MPPFieldType.TEXT_LIST;
            if (t == typeof(int)) return MPPFieldType.INTEGER;
            return MPPFieldType.STRING;
        }
    }

    /// <summary>The value type of a field, by field number.</summary>
    public static class GetFieldType
    {
        public static MPPFieldType Task(int field)
        {
            return MPPFields.TaskFieldType(field);
        }

        /// <summary>A resource field's value type (fields as in Resource.SetField): Max Units and the rates are checked, the rest are text.</summary>
        public static MPPFieldType Resource(int field)
        {
            if (field == FieldConstants.RESOURCE_MAX_UNITS) return MPPFieldType.UNITS;
            return field == FieldConstants.RESOURCE_STANDARD_RATE || field == FieldConstants.RESOURCE_OVERTIME_RATE || field == FieldConstants.RESOURCE_COST_PER_USE ? MPPFieldType.CURRENCY : MPPFieldType.STRING;
        }
    }
}
