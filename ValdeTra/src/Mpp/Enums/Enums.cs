namespace ValdeTra.Mpp
{
    /// <summary>The kind of project item a field or a screen belongs to.</summary>
    public enum ClassType
    {
        NONE = 0,
        // TASK comes first: it is the name ToString gives (the usage report tests it)
        TASK = 1,
        Task = TASK,
        MPPTask = Task,
        Resource = 2,
        MPPResource = Resource,
        TYPE_RESOURCE = Resource,
        Assignment = 3
    }

    /// <summary>The screens a view can show.</summary>
    public enum ScreenTypes
    {
        NONE = 0,
        GANTT_CHART,
        TASK_SHEET,
        RESOURCE_SHEET,
        TIMELINE,
        // Print settings of the reports
        Report,
        All,
        // The screens of the app's views (alternative names are the same screen).
        GanttChart = GANTT_CHART,
        Gantt = GANTT_CHART,
        Sheet = TASK_SHEET,
        ResourceSheet = RESOURCE_SHEET,
        Resource_Sheet = RESOURCE_SHEET,
        TaskUsage = 7,
        Task_Usage = TaskUsage,
        ResourceUsage = 8,
        Resource_Usage = ResourceUsage,
        Calendar = 9,
        ResourceCalendar = 10,
        ResourceGraph = 11,
        NetworkDiagram = 12,
        ToDoList = 13,
        TaskScheduler = 14,
        ResourceAllocation = 15,
        ResourceAssignment = 16,
        GraphTable = 17,
        VBSheet = 18,
        ResourceForm = 19,
        Box = 20,
        ResultsChart = 21,
        ResultsGraph = 22,
        Tasks = 23,
        Resources = 24,
        // The app's names of the same screens: the views that the app shows keep their screen
        // (see Velvario.Web.Utils.RemoveUnknownViews); the phone's portrait screens are the
        // sheets, the usage sheet and the network diagram.
        GanttView = GANTT_CHART,
        TaskView = TASK_SHEET,
        PortraitTask = TASK_SHEET,
        PortraitResource = RESOURCE_SHEET,
        PortraitUsageSheet = TaskUsage,
        Network = NetworkDiagram,
        SubprojectView = 25,
        DetailGantt = 26,
        PortfolioAnalyzer = 27,
        PortraitGantt = 28,
        PortraitNetwork = 29,
        PortraitPlanning = 30,
        PortraitRWG = 31,
        PortraitTrackingGantt = 32,
        RWG = 33,
        TeamPlanner = 34,
        None = NONE,
        Null = -1
    }

    /// <summary>
    /// Units of a duration or of work, in the order the app lists them: minutes 0 to years 5, then
    /// percent. An elapsed unit is its plain unit plus 7, an estimated unit the plain one plus 32.
    /// The files keep Microsoft Project's duration formats instead (MPPUtility.ToFileUnits).
    /// </summary>
    public enum TimeUnitsEnum
    {
        MINUTES = 0,
        HOURS = 1,
        DAYS = 2,
        WEEKS = 3,
        MONTHS = 4,
        YEARS = 5,
        PERCENT = 6,
        ELAPSED_MINUTES = 7,
        ELAPSED_HOURS = 8,
        ELAPSED_DAYS = 9,
        ELAPSED_WEEKS = 10,
        ELAPSED_MONTHS = 11,
        ELAPSED_YEARS = 12,
        ELAPSED_PERCENT = 13,
        NULL = 14,
        MINUTES_ESTIMATED = 32,
        HOURS_ESTIMATED = 33,
        DAYS_ESTIMATED = 34,
        WEEKS_ESTIMATED = 35,
        MONTHS_ESTIMATED = 36,
        YEARS_ESTIMATED = 37,
        PERCENT_ESTIMATED = 38,
        ELAPSED_MINUTES_ESTIMATED = 39,
        ELAPSED_HOURS_ESTIMATED = 40,
        ELAPSED_DAYS_ESTIMATED = 41,
        ELAPSED_WEEKS_ESTIMATED = 42,
        ELAPSED_MONTHS_ESTIMATED = 43,
        ELAPSED_YEARS_ESTIMATED = 44,
        ELAPSED_PERCENT_ESTIMATED = 45,

        Minutes = MINUTES,
        Hours = HOURS,
        Days = DAYS,
        eTimeUnitHours = HOURS,
        eTimeUnitDays = DAYS,
        units_Minutes = MINUTES,
        units_Hours = HOURS,
        units_Days = DAYS,
        units_Weeks = WEEKS,
        units_Months = MONTHS,
        units_Years = YEARS,
        units_Percentage = PERCENT
    }

    /// <summary>Task scheduling mode.</summary>
    public enum MPPTaskModeEnum
    {
        Automatic = 0,
        Manual = 1,
        MPP_AUTO = Automatic,
        AUTO_SCHEDULED = Automatic,
        eTaskModeAutomaticaly = Automatic,
        MPP_MANUAL = Manual,
        MANUALLY_SCHEDULED = Manual
    }

    /// <summary>Task type (MSPDI Type).</summary>
    public enum MPPTaskTypeEnum
    {
        FIXED_UNITS = 0,
        FIXED_DURATION = 1,
        FIXED_WORK = 2
    }

    /// <summary>Resource type (MSPDI Type).</summary>
    public enum MPPResourceTypeEnum
    {
        Material = 0,
        MATERIAL = Material,
        Work = 1,
        WORK = Work,
        Cost = 2,
        COST = Cost
    }

    /// <summary>Resource booking type (MSPDI BookingType).</summary>
    public enum MPPBookingTypeEnum
    {
        eDefaultBookingType = 0,
        eCommitted = 1,
        eProposed = 2
    }

    /// <summary>Resource workgroup (MSPDI WorkGroup).</summary>
    public enum MPPWorkgroupEnum
    {
        Default = 0,
        None = 1,
        Email = 2,
        Web = 3
    }

    /// <summary>How earned value is measured (MSPDI EarnedValueMethod).</summary>
    public enum MPPEarnedValueMethodEnum
    {
        PERCENT_COMPLETE = 0,
        PHYSICAL_PERCENT_COMPLETE = 1
    }

    /// <summary>Task constraint (MSPDI ConstraintType).</summary>
    public enum ConstraintTypeEnum
    {
        AS_SOON_AS_POSSIBLE = 0,
        AS_LATE_AS_POSSIBLE = 1,
        MUST_START_ON = 2,
        MUST_FINISH_ON = 3,
        START_NO_EARLIER_THAN = 4,
        START_NO_LATER_THAN = 5,
        FINISH_NO_EARLIER_THAN = 6,
        FINISH_NO_LATER_THAN = 7
    }

    /// <summary>
    /// The constraints' short names (ConstraintTypeEnum.ASAP ...). They are not members of the
    /// enum, so that its values list each constraint once (the Task Information dialog lists them).
    /// </summary>
    public static class ConstraintTypeShortNames
    {
        extension(ConstraintTypeEnum)
        {
            public static ConstraintTypeEnum ASAP => ConstraintTypeEnum.AS_SOON_AS_POSSIBLE;
            public static ConstraintTypeEnum ALAP => ConstraintTypeEnum.AS_LATE_AS_POSSIBLE;
            public static ConstraintTypeEnum MFO => ConstraintTypeEnum.MUST_FINISH_ON;
            public static ConstraintTypeEnum FNET => ConstraintTypeEnum.FINISH_NO_EARLIER_THAN;
            public static ConstraintTypeEnum FNLT => ConstraintTypeEnum.FINISH_NO_LATER_THAN;
        }
    }

    /// <summary>Link type (MSPDI PredecessorLink Type).</summary>
    public enum RelationEnum
    {
        FINISH_FINISH = 0,
        FINISH_START = 1,
        START_FINISH = 2,
        START_START = 3
    }

    /// <summary>The value type of a field.</summary>
    public enum MPPFieldType
    {
        STRING,
        NUMBER,
        INTEGER,
        PERCENTAGE,
        UNITS,
        CURRENCY,
        DURATION,
        WORK,
        DATE,
        BOOLEAN,
        RELATION_LIST,
        TEXT_LIST
    }

    /// <summary>Whether an interval point opens or closes an interval.</summary>
    public enum IntervalItemTypes
    {
        Start,
        Finish
    }

    /// <summary>Task values that can be read per time period.</summary>
    public enum TaskTimephasedFields
    {
        Work,
        ActualWork,
        Cost,
        ActualCost
    }
}

namespace ValdeTra.Mpp
{
    /// <summary>Task fields by name, as field numbers for Task.SetField.</summary>
    public enum TaskFieldType
    {
        Name = FieldConstants.TASK_NAME,
        Calendar = FieldConstants.TASK_CALENDARGUID
    }

    /// <summary>Task field numbers by name.</summary>
    public static class FieldTypes
    {
        public const int Deadline = FieldConstants.TASK_DEADLINE;
    }
}

namespace ValdeTra.Mpp.UndoRedo
{
    /// <summary>Called after an undo step is registered.</summary>
    public delegate void NotifyOnRegister(object sender, System.EventArgs e);

    /// <summary>What an undo step restores.</summary>
    public enum ActionType
    {
        Cell,
        TaskOutlineLevel,
        Field_Changed,
        InsertColumn
    }
}
