/*
 * Holds one task's values (name, dates, durations, work, outline position, link strings, bar and
 * text styles, resource names, recurrence and status) as settable members with no behaviour,
 * alongside a static set of integer field-type codes. Most value-type members are nullable, so an
 * instance can leave any of them without a value instead of carrying a default.
 */
using ValdeTra.Mpp;
using ValdeTra.support;
using SharedMPPFieldTypes = ValdeTra.support.SharedMPPFieldTypes;
using System;
using System.Collections.Generic;


namespace CollaborationService.Shared.Models
{
    public class TaskModel
    {
        /// <summary>
        /// Static, so one set is shared by every TaskModel and any change to it is seen everywhere;
        /// because it is a HashSet, the order listed here has no effect, and adding a code that is
        /// already present changes nothing.
        /// </summary>
        public static HashSet<int> FieldTypes = new HashSet<int>
        {
            14,
            29,
            32,
            33,
            23,
            0,
            85,
            35,
            36,
            37,
            38,
            92,
            41,
            42,
            86,
            47,
            48,
            95,
            96,
            24,
            49,
            128,
            18,
            17,
            129,
            94,
            16,
            543,
            1280,
            205,
            22,
            109,
            82,
            402,
            224,
            19,
            217,
            437,
            399,
            1279,
        };

        public string Name { get; set; }
        public DateTime? EarlyFinish { get; set; }
        public bool? Summary { get; set; }
        public DateTime? ActualStart { get; set; }
        public DateTime? ActualFinish { get; set; }
        /// <summary>
        /// Type, ConstraintDate and ConstraintType are public fields rather than properties, so
        /// code that enumerates only properties will not see them.
        /// </summary>
        public MPPTaskTypeEnum? Type;
        public DateTime? ConstraintDate;
        public ConstraintTypeEnum? ConstraintType;
        public SharedMPPFieldTypes.SDuration Duration { get; set; }
        public SharedMPPFieldTypes.SDuration ScheduledDuration { get; set; }
        public string PercentComplete { get; set; }
        public string PercentWorkComplete { get; set; }
        public int ID { get; set; }
        public SharedMPPFieldTypes.SWork Work { get; set; }
        public int OutlineLevel { get; set; }
        public int OutlineLevelOriginal { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? Finish { get; set; }
        public DateTime? EarlyStart { get; set; }
        public int UniqueID { get; set; }
        public int VisibleID { get; set; }
        /// <summary>
        /// Links are carried as plain strings in two forms, by ID and by unique ID; nothing in this
        /// class keeps the two forms in step with each other or with Children.
        /// </summary>
        public string Predecessors { get; set; }
        public string Successors { get; set; }
        public string UniqueIDPredecessors { get; set; }
        public string UniqueIDSuccessors { get; set; }
        public bool Milestone { get; set; }
        public List<BarStyleGanttChartEx> BarStyleGanttChartExs { get; set; }
        public Dictionary<int, TextStyleEx> TextStyleExs { get; set; }
        public string ResourceNames { get; set; }
        public List<int> Children { get; set; }
        public List<TimeSpan> Splits { get; set; }
        /// <summary>
        /// Indicates that this a placeholder object indicating no task
        /// </summary>
        public bool IsNull { get; set; }
        public RecurringTask RecurringTask { get; set; }
        public bool? Recurring { get; set; }
        public string Notes { get; set; }
        public string WBS { get; set; }
        public string CustomWBS { get; set; }
        public MPPStatusTypeEnum? StatusType { get; set; }
        public MPPTaskModeEnum? Mode { get; set; }
        /// <summary>
        /// ManualDuration, ManualStart and ManualFinish are strings, unlike the typed Duration,
        /// Start and Finish above.
        /// </summary>
        public string ManualDuration { get; set; }
        public string ManualStart { get; set; }
        public string ManualFinish { get; set; }
        public int? ParentTaskUniqueId { get; set; }
        public SharedMPPFieldTypes.SDuration TotalSlack { get; set; }
        public bool HideBar { get; set; }
        public bool RollUp { get; set; }
        public int? CalendarId { get; set; }
        public bool? Assignment { get; set; }
        public bool? Critical { get; set; }
        public string Hypelink { get; set; }
        public DateTime? Deadline { get; set; }
        public bool? IgnoreResourceCalendar { get; set; }
        public bool? Active { get; set; }
    }
}
