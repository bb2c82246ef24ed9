/*
 * Holds the state of one schedule row and the small rules that keep it consistent. InitFields
 * gives every value field a fresh wrapper bound to the owning file. The property block exposes
 * those fields. The helpers walk the parent chain (stopping at a task that is its own parent) to
 * find summaries, inherited links and relatives. Split pairs kept in working time become dates
 * through the task's calendar. The private SetField methods parse typed text, refuse bad input
 * before changing anything, then update the field and call SetFinish or SetDuration,
 * SetAssignments and SetWorkCost in that order. Earned value is cached until InvalidateEvFields
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The fields and the small members of Task that its other parts (Task.cs, .2, .3, .4 and
    /// TaskTasks.cs) and the callers of 001/002 use.
    /// </summary>
    public partial class Task : Support.Collections.ICloneable, IDisposable
    {
        internal const int TASK_RTF_NOTES = 15;

        /// <summary>
        /// The file the task belongs to; InitFields passes it to every value wrapper it builds, and
        /// GetCalendar, SetNull and CreateResource call into it.
        /// </summary>
        internal MPPFile m_parentfile;
        /// <summary>
        /// The summary above the task. The upward loops in this class stop at null or at a task
        /// that is its own parent, so either ends the chain.
        /// </summary>
        internal Task m_parent;
        /// <summary>
        /// Direct subtasks only; ChildTasks hands out this same list, not a copy, so Dispose
        /// clearing it empties what callers hold too.
        /// </summary>
        internal List<Task> m_children = new List<Task>();
        /// <summary>
        /// Holds ResourceAssignment objects: every reader here goes through
        /// Cast&lt;ResourceAssignment&gt;, which throws InvalidCastException on any other item.
        /// </summary>
        internal ArrayList m_assignments = new ArrayList();
        internal RecurringTask m_recurring;
        /// <summary>
        /// True for a blank row; SetNull turns a blank row into a real task when it takes a value.
        /// </summary>
        internal bool m_isnull;
        internal bool m_collapsed;
        /// <summary>Values of the custom fields (Text1, Date1, Flag1 ...), by field number; see MPPFields.</summary>
        internal readonly Dictionary<int, object> m_CustomFields = new Dictionary<int, object>();

        internal int m_UniqueID;
        internal int m_ID;
        internal int m_VisibleID;
        internal string m_Name;
        internal int m_OutlineLevel;
        internal int m_OutlineLevelOriginal;
        /// <summary>
        /// A new task starts at priority 500; InitFields does not touch this, so a reset keeps the
        /// priority.
        /// </summary>
        internal int m_Priority = 500;
        internal string m_Notes;
        internal string m_notestext;
        internal string m_WBS;
        internal string m_ManualStartText;
        internal string m_ManualFinishText;
        internal string m_ManualDurationText;

        internal MPPDate m_Start;
        internal MPPDate m_Finish;
        internal MPPDate m_EarlyStart;
        internal MPPDate m_EarlyFinish;
        internal MPPDate m_LateStart;
        internal MPPDate m_LateFinish;
        internal MPPDate m_ActualStart;
        internal MPPDate m_ActualFinish;
        internal MPPDate m_ConstraintDate;
        internal MPPDate m_Deadline;
        internal MPPDate m_BaselineStart;
        internal MPPDate m_BaselineFinish;
        internal MPPDate m_Stop;
        internal MPPDate m_Resume;
        internal MPPDate m_ScheduledStart;
        internal MPPDate m_ScheduledFinish;

        internal MPPDuration m_Duration;
        internal MPPDuration m_ScheduledDuration;
        internal MPPDuration m_ActualDuration;
        internal MPPDuration m_RemainingDuration;
        internal MPPDuration m_BaselineDuration;
        internal MPPDuration m_LevelingDelay;
        internal MPPDuration m_TotalSlack;

        internal MPPWork m_Work;
        internal MPPWork m_ActualWork;
        internal MPPWork m_RemainingWork;
        internal MPPWork m_BaselineWork;

        internal MPPCost m_Cost;
        internal MPPCost m_ActualCost;
        internal MPPCost m_RemainingCost;
        internal MPPCost m_FixedCost;
        internal MPPCost m_BaselineCost;

        internal MPPBool m_Summary;
        internal MPPBool m_Milestone;
        internal MPPBool m_Critical;
        internal MPPBool m_Estimated;
        internal MPPBool m_Active;
        internal MPPBool m_HideBar;
        internal MPPBool m_Rollup;

        internal MPPPercent m_PercentComplete;
        internal MPPPercent m_PercentWorkComplete;
        internal MPPPercent m_PhysicalPercentComplete;

        internal MPPConstraintType m_ConstraintType;
        internal MPPTaskType m_Type;
        internal MPPTaskMode m_TaskMode;
        internal MPPEarnedValueMethod m_EarnedValueMethod;
        internal MPXCalendar m_TaskCalendar;

        internal MPPRelationList m_Predecessors;
        internal MPPRelationList m_Successors;
        internal MPPTextList m_ResourceNames;
        internal MPPTextList m_ResourceInitials;
        internal MPPTextList m_ResourceGroup;

        // The Enterprise fields of Task.cs.
        internal string m_EnterpriseTaskOutlineCode20;
        internal string m_EnterpriseTaskOutlineCode21;
        internal string m_EnterpriseTaskOutlineCode22;
        internal string m_EnterpriseTaskOutlineCode23;
        internal string m_EnterpriseTaskOutlineCode24;
        internal string m_EnterpriseTaskOutlineCode25;
        internal string m_EnterpriseTaskOutlineCode26;
        internal string m_EnterpriseTaskOutlineCode27;
        internal string m_EnterpriseTaskOutlineCode28;
        internal string m_EnterpriseTaskOutlineCode29;
        internal string m_EnterpriseTaskOutlineCode30;
        internal string m_EnterpriseText1;
        internal string m_EnterpriseText2;
        internal string m_EnterpriseText3;
        internal string m_EnterpriseText4;
        internal string m_EnterpriseText5;
        internal string m_EnterpriseText6;
        internal string m_EnterpriseText7;
        internal string m_EnterpriseText8;
        internal string m_EnterpriseText9;
        internal string m_EnterpriseText10;
        internal string m_EnterpriseText11;
        internal string m_EnterpriseText12;
        internal string m_EnterpriseText13;
        internal string m_EnterpriseText14;
        internal string m_EnterpriseText15;
        internal string m_EnterpriseText16;
        internal string m_EnterpriseText17;
        internal string m_EnterpriseText18;
        internal string m_EnterpriseText19;
        internal string m_EnterpriseText20;
        internal string m_EnterpriseText21;
        internal string m_EnterpriseText22;
        internal string m_EnterpriseText23;
        internal string m_EnterpriseText24;
        internal string m_EnterpriseText25;
        internal string m_EnterpriseText26;
        internal string m_EnterpriseText27;
        internal string m_EnterpriseText28;
        internal string m_EnterpriseText29;
        internal string m_EnterpriseText30;
        internal string m_EnterpriseText31;
        internal string m_EnterpriseText32;
        internal string m_EnterpriseText33;
        internal string m_EnterpriseText34;
        internal string m_EnterpriseText35;
        internal string m_EnterpriseText36;
        internal string m_EnterpriseText37;
        internal string m_EnterpriseText38;
        internal string m_EnterpriseText39;
        internal string m_EnterpriseText40;
        internal MPPCost m_EnterpriseProjectCost1;
        internal MPPCost m_EnterpriseProjectCost2;
        internal MPPCost m_EnterpriseProjectCost3;
        internal MPPCost m_EnterpriseProjectCost4;
        internal MPPCost m_EnterpriseProjectCost5;
        internal MPPCost m_EnterpriseProjectCost6;
        internal MPPCost m_EnterpriseProjectCost7;
        internal MPPCost m_EnterpriseProjectCost8;
        internal MPPCost m_EnterpriseProjectCost9;
        internal MPPCost m_EnterpriseProjectCost10;
        internal MPPDate m_EnterpriseProjectDate1;
        internal MPPDate m_EnterpriseProjectDate2;
        internal MPPDate m_EnterpriseProjectDate3;
        internal MPPDate m_EnterpriseProjectDate4;
        internal MPPDate m_EnterpriseProjectDate5;
        internal MPPDate m_EnterpriseProjectDate6;
        internal MPPDate m_EnterpriseProjectDate7;
        internal MPPDate m_EnterpriseProjectDate8;
        internal MPPDate m_EnterpriseProjectDate9;
        internal MPPDate m_EnterpriseProjectDate10;
        internal MPPDate m_EnterpriseProjectDate11;
        internal MPPDate m_EnterpriseProjectDate12;
        internal MPPDate m_EnterpriseProjectDate13;
        internal MPPDate m_EnterpriseProjectDate14;
        internal MPPDate m_EnterpriseProjectDate15;
        internal MPPDate m_EnterpriseProjectDate16;
        internal MPPDate m_EnterpriseProjectDate17;
        internal MPPDate m_EnterpriseProjectDate18;
        internal MPPDate m_EnterpriseProjectDate19;
        internal MPPDate m_EnterpriseProjectDate20;
        internal MPPDate m_EnterpriseProjectDate21;
        internal MPPDate m_EnterpriseProjectDate22;
        internal MPPDate m_EnterpriseProjectDate23;
        internal MPPDate m_EnterpriseProjectDate24;
        internal MPPDate m_EnterpriseProjectDate25;
        internal MPPDate m_EnterpriseProjectDate26;
        internal MPPDate m_EnterpriseProjectDate27;
        internal MPPDate m_EnterpriseProjectDate28;
        internal MPPDate m_EnterpriseProjectDate29;
        internal MPPDate m_EnterpriseProjectDate30;
        internal MPPDuration m_EnterpriseProjectDuration1;
        internal MPPDuration m_EnterpriseProjectDuration2;
        internal MPPDuration m_EnterpriseProjectDuration3;
        internal MPPDuration m_EnterpriseProjectDuration4;
        internal MPPDuration m_EnterpriseProjectDuration5;
        internal MPPDuration m_EnterpriseProjectDuration6;
        internal MPPDuration m_EnterpriseProjectDuration7;
        internal MPPDuration m_EnterpriseProjectDuration8;
        internal MPPDuration m_EnterpriseProjectDuration9;
        internal MPPDuration m_EnterpriseProjectDuration10;
        internal MPPBool m_EnterpriseProjectFlag1;
        internal MPPBool m_EnterpriseProjectFlag2;
        internal MPPBool m_EnterpriseProjectFlag3;
        internal MPPBool m_EnterpriseProjectFlag4;
        internal MPPBool m_EnterpriseProjectFlag5;
        internal MPPBool m_EnterpriseProjectFlag6;
        internal MPPBool m_EnterpriseProjectFlag7;
        internal MPPBool m_EnterpriseProjectFlag8;
        internal MPPBool m_EnterpriseProjectFlag9;
        internal MPPBool m_EnterpriseProjectFlag10;
        internal MPPBool m_EnterpriseProjectFlag11;
        internal MPPBool m_EnterpriseProjectFlag12;
        internal MPPBool m_EnterpriseProjectFlag13;
        internal MPPBool m_EnterpriseProjectFlag14;
        internal MPPBool m_EnterpriseProjectFlag15;
        internal MPPBool m_EnterpriseProjectFlag16;
        internal MPPBool m_EnterpriseProjectFlag17;
        internal MPPBool m_EnterpriseProjectFlag18;
        internal MPPBool m_EnterpriseProjectFlag19;
        internal MPPBool m_EnterpriseProjectFlag20;
        internal MPPNumber m_EnterpriseProjectNumber1;
        internal MPPNumber m_EnterpriseProjectNumber2;
        internal MPPNumber m_EnterpriseProjectNumber3;
        internal MPPNumber m_EnterpriseProjectNumber4;
        internal MPPNumber m_EnterpriseProjectNumber5;
        internal MPPNumber m_EnterpriseProjectNumber6;
        internal MPPNumber m_EnterpriseProjectNumber7;
        internal MPPNumber m_EnterpriseProjectNumber8;
        internal MPPNumber m_EnterpriseProjectNumber9;
        internal MPPNumber m_EnterpriseProjectNumber10;
        internal MPPNumber m_EnterpriseProjectNumber11;
        internal MPPNumber m_EnterpriseProjectNumber12;
        internal MPPNumber m_EnterpriseProjectNumber13;
        internal MPPNumber m_EnterpriseProjectNumber14;
        internal MPPNumber m_EnterpriseProjectNumber15;
        internal MPPNumber m_EnterpriseProjectNumber16;
        internal MPPNumber m_EnterpriseProjectNumber17;
        internal MPPNumber m_EnterpriseProjectNumber18;
        internal MPPNumber m_EnterpriseProjectNumber19;
        internal MPPNumber m_EnterpriseProjectNumber20;
        internal MPPNumber m_EnterpriseProjectNumber21;
        internal MPPNumber m_EnterpriseProjectNumber22;
        internal MPPNumber m_EnterpriseProjectNumber23;
        internal MPPNumber m_EnterpriseProjectNumber24;
        internal MPPNumber m_EnterpriseProjectNumber25;
        internal MPPNumber m_EnterpriseProjectNumber26;
        internal MPPNumber m_EnterpriseProjectNumber27;
        internal MPPNumber m_EnterpriseProjectNumber28;
        internal MPPNumber m_EnterpriseProjectNumber29;
        internal MPPNumber m_EnterpriseProjectNumber30;
        internal MPPNumber m_EnterpriseProjectNumber31;
        internal MPPNumber m_EnterpriseProjectNumber32;
        internal MPPNumber m_EnterpriseProjectNumber33;
        internal MPPNumber m_EnterpriseProjectNumber34;
        internal MPPNumber m_EnterpriseProjectNumber35;
        internal MPPNumber m_EnterpriseProjectNumber36;
        internal MPPNumber m_EnterpriseProjectNumber37;
        internal MPPNumber m_EnterpriseProjectNumber38;
        internal MPPNumber m_EnterpriseProjectNumber39;
        internal MPPNumber m_EnterpriseProjectNumber40;
        internal string m_EnterpriseProjectOutlineCode1;
        internal string m_EnterpriseProjectOutlineCode2;
        internal string m_EnterpriseProjectOutlineCode3;
        internal string m_EnterpriseProjectOutlineCode4;
        internal string m_EnterpriseProjectOutlineCode5;
        internal string m_EnterpriseProjectOutlineCode6;
        internal string m_EnterpriseProjectOutlineCode7;
        internal string m_EnterpriseProjectOutlineCode8;
        internal string m_EnterpriseProjectOutlineCode9;
        internal string m_EnterpriseProjectOutlineCode10;
        internal string m_EnterpriseProjectOutlineCode11;
        internal string m_EnterpriseProjectOutlineCode12;
        internal string m_EnterpriseProjectOutlineCode13;

        /// <summary>Splits as pairs of working time: the offset of a split from the start, then its length.</summary>
        internal List<TimeSpan> m_splits = new List<TimeSpan>();

        /// <summary>
        /// Keyed by timephased field. Each entry is a function of the task and a from/to date pair
        /// that returns a float.
        /// </summary>
        internal Dictionary<TaskTimephasedFields, Func<Task, DateTime, DateTime, float>> m_TimephasedFloatValues =
            new Dictionary<TaskTimephasedFields, Func<Task, DateTime, DateTime, float>>();

        // The start of a split entered through TASK_SPLIT_START_SPLIT_DATE, kept for the finish call.
        private DateTime splitStart;
        private DateTime splitFinish;

        /// <summary>
        /// Leaves the file and every value field null. IsManual, IsSummary, IsActive and the other
        /// state properties allow for that, but SetEV, SetStatus and the SetField methods
        /// dereference the fields directly, so InitFields must run first.
        /// </summary>
        public Task()
        {
        }

        /// <summary>
        /// The file is stored before InitFields, because InitFields reads m_parentfile to bind each
        /// wrapper and to take the default task type and mode.
        /// </summary>
        public Task(MPPFile file)
        {
            m_parentfile = file;
            InitFields(false);
        }

        /// <summary>
        /// Gives every field its empty value; a null task is a blank row.
        /// </summary>
        public void InitFields(bool isNull)
        {
            // The file may be null here, as after the parameterless constructor. The wrappers take
            // it as given, and only the task type and mode fall back to Fixed Units and Auto
            // Scheduled. Name, IDs, links to parent and children, custom fields, the task calendar
            // and the manual texts are not reset.
            var file = m_parentfile;
            m_isnull = isNull;
            // Each date starts at DateTime.MinValue, which the rest of this class reads as "no
            // date" (see hasSuccessorDeadline, SetSplitDates, SetStatus).
            m_Start = new MPPDate(file, DateTime.MinValue);
            m_Finish = new MPPDate(file, DateTime.MinValue);
            m_EarlyStart = new MPPDate(file, DateTime.MinValue);
            m_EarlyFinish = new MPPDate(file, DateTime.MinValue);
            m_LateStart = new MPPDate(file, DateTime.MinValue);
            m_LateFinish = new MPPDate(file, DateTime.MinValue);
            m_ActualStart = new MPPDate(file, DateTime.MinValue);
            m_ActualFinish = new MPPDate(file, DateTime.MinValue);
            m_ConstraintDate = new MPPDate(file, DateTime.MinValue);
            m_Deadline = new MPPDate(file, DateTime.MinValue);
            m_BaselineStart = new MPPDate(file, DateTime.MinValue);
            m_BaselineFinish = new MPPDate(file, DateTime.MinValue);
            m_Stop = new MPPDate(file, DateTime.MinValue);
            m_Resume = new MPPDate(file, DateTime.MinValue);
            m_ScheduledStart = new MPPDate(file, DateTime.MinValue);
            m_ScheduledFinish = new MPPDate(file, DateTime.MinValue);

            // Each duration, work, cost and percent gets its own instance, so no two tasks or
            // fields share one wrapper, and editing one never changes another.
            m_Duration = new MPPDuration(file, TimeSpan.Zero);
            m_ScheduledDuration = new MPPDuration(file, TimeSpan.Zero);
            m_ActualDuration = new MPPDuration(file, TimeSpan.Zero);
            m_RemainingDuration = new MPPDuration(file, TimeSpan.Zero);
            m_BaselineDuration = new MPPDuration(file, TimeSpan.Zero);
            m_LevelingDelay = new MPPDuration(file, TimeSpan.Zero);
            m_TotalSlack = new MPPDuration(file, TimeSpan.Zero);
            StartSlack = new MPPDuration(file, TimeSpan.Zero);
            FinishSlack = new MPPDuration(file, TimeSpan.Zero);
            FreeSlack = new MPPDuration(file, TimeSpan.Zero);

            m_Work = new MPPWork(file, 0);
            m_ActualWork = new MPPWork(file, 0);
            m_RemainingWork = new MPPWork(file, 0);
            m_BaselineWork = new MPPWork(file, 0);

            m_Cost = new MPPCost(file, 0m);
            m_ActualCost = new MPPCost(file, 0m);
            m_RemainingCost = new MPPCost(file, 0m);
            m_FixedCost = new MPPCost(file, 0m);
            m_BaselineCost = new MPPCost(file, 0m);

            m_Summary = new MPPBool(file, false);
            m_Milestone = new MPPBool(file, false);
            m_Critical = new MPPBool(file, false);
            m_Estimated = new MPPBool(file, false);
            // Active is the only flag that starts true; IsActive also counts a null flag as
            // active.
            m_Active = new MPPBool(file, true);
            m_HideBar = new MPPBool(file, false);
            m_Rollup = new MPPBool(file, false);
            Recurring = new MPPBool(file, false);
            Marked = new MPPBool(file, false);
            ExternalTask = new MPPBool(file, false);
            IgnoreResourceCalendar = new MPPBool(file, false);
            Agile = new MPPBool(file, false);
            Assignment = new MPPBool(file, false);

            m_PercentComplete = new MPPPercent(file, 0.0);
            m_PercentWorkComplete = new MPPPercent(file, 0.0);
            m_PhysicalPercentComplete = new MPPPercent(file, 0.0);

            // A new task starts As Soon As Possible; SetFieldStart, SetFieldFinish and
            // SetFieldActualStart later replace this with a dated constraint.
            m_ConstraintType = new MPPConstraintType(file, (int)ConstraintTypeEnum.AS_SOON_AS_POSSIBLE);
            m_Type = new MPPTaskType(file, (int)(file != null ? file.DefaultSettings.DefaultTaskType : MPPTaskTypeEnum.FIXED_UNITS));
            m_TaskMode = new MPPTaskMode(file, file != null ? file.DefaultSettings.DefaultTaskMode : MPPTaskModeEnum.AUTO_SCHEDULED);
            m_EarnedValueMethod = new MPPEarnedValueMethod(file, MPPEarnedValueMethodEnum.PERCENT_COMPLETE);
            Status = new MPPStatus();

            m_Predecessors = new MPPRelationList();
            m_Successors = new MPPRelationList();
            UniqueIDPredecessors = new MPPRelationList();
            UniqueIDSuccessors = new MPPRelationList();
            m_ResourceNames = new MPPTextList(file, "");
            m_ResourceInitials = new MPPTextList(file, "");
            m_ResourceGroup = new MPPTextList(file, "");
        }

        /// <summary>
        /// Only detaches the task: it clears its child and assignment lists and its parent link. It
        /// disposes nothing else, and the file's own lists still hold the task.
        /// </summary>
        public void Dispose()
        {
            m_children.Clear();
            m_assignments.Clear();
            m_parent = null;
        }

        #region identity and structure

        public MPPFile ParentFile { get { return m_parentfile; } set { m_parentfile = value; } }

        /// <summary>The file whose views show this task: the master file of a subproject.</summary>
        public MPPFile VisibleParentFile => m_parentfile?.MasterFile ?? m_parentfile;

        public Task ParentTask { get { return m_parent; } set { m_parent = value; } }
        /// <summary>
        /// The live child list; compare GetSplitsArray, which returns a copy.
        /// </summary>
        public List<Task> ChildTasks => m_children;
        public List<Task> RollupTasks { get; } = new List<Task>();

        public int UniqueID { get { return m_UniqueID; } set { m_UniqueID = value; } }
        public int ID { get { return m_ID; } set { m_ID = value; } }
        public int VisibleID { get { return m_VisibleID; } set { m_VisibleID = value; } }
        public string Name { get { return m_Name; } set { m_Name = value; } }
        public int OutlineLevel { get { return m_OutlineLevel; } set { m_OutlineLevel = value; } }
        public int OutlineLevelOriginal { get { return m_OutlineLevelOriginal; } set { m_OutlineLevelOriginal = value; } }
        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
        public bool IsNull { get { return m_isnull; } set { m_isnull = value; } }
        public bool Collapsed { get { return m_collapsed; } set { m_collapsed = value; } }
        public string Notes { get { return m_Notes; } set { m_Notes = value; } }
        public string NotesText { get { return m_notestext; } set { m_notestext = value; } }
        /// <summary>
        /// Read-only here; SetWBSCode and SetComputedWBS are the only writers of m_WBS shown.
        /// </summary>
        public string WBS => m_WBS;
        public string CustomWBS { get; set; }
        public RecurringTask RecurringTask { get { return m_recurring; } set { m_recurring = value; } }
        /// <summary>
        /// The live assignment list, so an assignment added through it shows up at once in
        /// ResourceNames and GetCalendar.
        /// </summary>
        public ArrayList ResourceAssignments => m_assignments;

        /// <summary>Formats per view name (Format objects).</summary>
        public Hashtable Styles { get; } = new Hashtable();
        /// <summary>Names of the views in which the task is highlighted.</summary>
        public List<string> Highlighted { get; } = new List<string>();
        public TaskMetrics Metrics { get; } = new TaskMetrics();
        public SortedList ECF { get; set; }

        public string Hyperlink { get; set; }
        public string HyperlinkAddress { get; set; }
        public string HyperlinkSubAddress { get; set; }
        public string HyperlinkHref { get; set; }
        internal bool isHyperlinkHrefDangerous;
        public string TooltipText { get; set; }
        public string BaselineTooltipText { get; set; }
        internal bool hasPredecessorALAP;

        public Sprint Sprint { get; set; }
        public BoardColumn BoardStatus { get; set; }
        public int SprintColumnOrderingId { get; set; }
        public int NextAvailableSprintColumnOrderingId { get; set; }
        public int BoardStatusColumnOrderingId { get; set; }
        public int NextAvailableBoardStatusColumnOrderingId { get; set; }

        /// <summary>Whether the task is the row of an inserted subproject.</summary>
        public bool IsSubproject { get; set; }
        /// <summary>Whether the task belongs to an inserted subproject.</summary>
        public bool IsSubprojectTask { get; set; }

        #endregion

        #region values

        public MPPDate Start { get { return m_Start; } set { m_Start = value; } }
        public MPPDate Finish { get { return m_Finish; } set { m_Finish = value; } }
        public MPPDate EarlyStart { get { return m_EarlyStart; } set { m_EarlyStart = value; } }
        public MPPDate EarlyFinish { get { return m_EarlyFinish; } set { m_EarlyFinish = value; } }
        public MPPDate LateStart { get { return m_LateStart; } set { m_LateStart = value; } }
        public MPPDate LateFinish { get { return m_LateFinish; } set { m_LateFinish = value; } }
        public MPPDate ActualStart { get { return m_ActualStart; } set { m_ActualStart = value; } }
        public MPPDate ActualFinish { get { return m_ActualFinish; } set { m_ActualFinish = value; } }
        public MPPDate ConstraintDate { get { return m_ConstraintDate; } set { m_ConstraintDate = value; } }
        public MPPDate Deadline { get { return m_Deadline; } set { m_Deadline = value; } }
        public MPPDate BaselineStart { get { return m_BaselineStart; } set { m_BaselineStart = value; } }
        public MPPDate BaselineFinish { get { return m_BaselineFinish; } set { m_BaselineFinish = value; } }
        public MPPDate Stop { get { return m_Stop; } set { m_Stop = value; } }
        public MPPDate Resume { get { return m_Resume; } set { m_Resume = value; } }
        public MPPDate ScheduledStart { get { return m_ScheduledStart; } set { m_ScheduledStart = value; } }
        public MPPDate ScheduledFinish { get { return m_ScheduledFinish; } set { m_ScheduledFinish = value; } }

        public MPPDuration Duration { get { return m_Duration; } set { m_Duration = value; } }
        public MPPDuration ScheduledDuration { get { return m_ScheduledDuration; } set { m_ScheduledDuration = value; } }
        public MPPDuration ActualDuration { get { return m_ActualDuration; } set { m_ActualDuration = value; } }
        public MPPDuration RemainingDuration { get { return m_RemainingDuration; } set { m_RemainingDuration = value; } }
        public MPPDuration BaselineDuration { get { return m_BaselineDuration; } set { m_BaselineDuration = value; } }
        public MPPDuration LevelingDelay { get { return m_LevelingDelay; } set { m_LevelingDelay = value; } }
        public MPPDuration TotalSlack { get { return m_TotalSlack; } set { m_TotalSlack = value; } }
        public MPPDuration StartSlack { get; set; }
        public MPPDuration FinishSlack { get; set; }
        public MPPDuration FreeSlack { get; set; }

        public MPPWork Work { get { return m_Work; } set { m_Work = value; } }
        public MPPWork ActualWork { get { return m_ActualWork; } set { m_ActualWork = value; } }
        public MPPWork RemainingWork { get { return m_RemainingWork; } set { m_RemainingWork = value; } }
        public MPPWork BaselineWork { get { return m_BaselineWork; } set { m_BaselineWork = value; } }

        public MPPCost Cost { get { return m_Cost; } set { m_Cost = value; } }
        public MPPCost ActualCost { get { return m_ActualCost; } set { m_ActualCost = value; } }
        public MPPCost RemainingCost { get { return m_RemainingCost; } set { m_RemainingCost = value; } }
        public MPPCost FixedCost { get { return m_FixedCost; } set { m_FixedCost = value; } }
        public MPPCost BaselineCost { get { return m_BaselineCost; } set { m_BaselineCost = value; } }

        public MPPBool Summary { get { return m_Summary; } set { m_Summary = value; } }
        public MPPBool Milestone { get { return m_Milestone; } set { m_Milestone = value; } }
        public MPPBool Critical { get { return m_Critical; } set { m_Critical = value; } }
        public MPPBool Estimated { get { return m_Estimated; } set { m_Estimated = value; } }
        public MPPBool Active { get { return m_Active; } set { m_Active = value; } }
        public MPPBool HideBar { get { return m_HideBar; } set { m_HideBar = value; } }
        public MPPBool Rollup { get { return m_Rollup; } set { m_Rollup = value; } }
        public MPPBool Recurring { get; set; }
        public MPPBool Marked { get; set; }
        public MPPBool ExternalTask { get; set; }
        public MPPBool IgnoreResourceCalendar { get; set; }
        public MPPBool Agile { get; set; }
        public MPPBool Assignment { get; set; }

        public MPPPercent PercentComplete { get { return m_PercentComplete; } set { m_PercentComplete = value; } }
        public MPPPercent PercentWorkComplete { get { return m_PercentWorkComplete; } set { m_PercentWorkComplete = value; } }
        public MPPPercent PhysicalPercentComplete { get { return m_PhysicalPercentComplete; } set { m_PhysicalPercentComplete = value; } }

        public MPPConstraintType ConstraintType { get { return m_ConstraintType; } set { m_ConstraintType = value; } }
        public MPPTaskType Type { get { return m_Type; } set { m_Type = value; } }
        public MPPTaskMode TaskMode { get { return m_TaskMode; } set { m_TaskMode = value; } }
        public MPPEarnedValueMethod EarnedValueMethod { get { return m_EarnedValueMethod; } set { m_EarnedValueMethod = value; } }
        public MPPStatus Status { get; set; }
        public MPXCalendar TaskCalendar { get { return m_TaskCalendar; } set { m_TaskCalendar = value; } }

        public MPPRelationList Predecessors { get { return m_Predecessors; } set { m_Predecessors = value; } }
        public MPPRelationList Successors { get { return m_Successors; } set { m_Successors = value; } }
        public MPPRelationList UniqueIDPredecessors { get; set; }
        public MPPRelationList UniqueIDSuccessors { get; set; }
        /// <summary>
        /// The resources of the task's assignments, as the Resource Names column shows them
        /// ("Anna Berg,Ben Carter[50.00 %]"); a list set here (as a file gives it) is kept as given.
        /// </summary>
        public string ResourceNames
        {
            // Rebuilt from the assignments on every read, in list order, skipping any without a
            // Resource, and joined by a bare comma. An assignment at 100 % adds just the name; one
            // at 50 % adds the name followed by its units in brackets.
            get { return string.Join(",", m_assignments.Cast<ResourceAssignment>().Where(ra => ra.Resource != null).Select(AssignedName)); }
            set { m_ResourceNames = new MPPTextList(m_parentfile, value); }
        }

        /// <summary>
        /// An assigned resource's name, with units other than 100 % in brackets (a material's
        /// amount with its label).
        /// </summary>
        private static string AssignedName(ResourceAssignment ra)
        {
            // The brackets are left out when the units are missing, exactly 100 %, or the resource
            // is a cost resource.
            if (ra.Units == null || ra.Units.Percent == 100 || ra.Resource.IsCost()) return ra.ResourceName;
            // A material shows its MaterialAmount in the brackets; other resources show
            // Units.ToString().
            return ra.ResourceName + "[" + (ra.Resource.IsMaterial() ? ra.MaterialAmount : ra.Units.ToString()) + "]";
        }

        public string ManualStartText { get { return m_ManualStartText; } set { m_ManualStartText = value; } }
        public string ManualFinishText { get { return m_ManualFinishText; } set { m_ManualFinishText = value; } }
        public string ManualDurationText { get { return m_ManualDurationText; } set { m_ManualDurationText = value; } }

        /// <summary>Split dates as pairs: where each split starts and where work resumes.</summary>
        public List<DateTime> Splits { get; private set; } = new List<DateTime>();

        #endregion

        #region state

        /// <summary>
        /// Each state property tests its wrapper for null first; all of them give false on null,
        /// except IsActive.
        /// </summary>
        public bool IsManual => m_TaskMode != null && m_TaskMode.TaskMode == MPPTaskModeEnum.MANUALLY_SCHEDULED;
        public bool IsSummary => m_Summary != null && m_Summary.Bool;
        /// <summary>
        /// A missing Active flag counts as active, so only an explicit false makes the task
        /// inactive.
        /// </summary>
        public bool IsActive => m_Active == null || m_Active.Bool;
        public bool IsFixedDuration => m_Type != null && m_Type.TaskType == MPPTaskTypeEnum.FIXED_DURATION;
        public bool IsFixedWork => m_Type != null && m_Type.TaskType == MPPTaskTypeEnum.FIXED_WORK;
        public bool IsFixedUnits => m_Type != null && m_Type.TaskType == MPPTaskTypeEnum.FIXED_UNITS;

        /// <summary>A manual task whose start or finish is text, not a date.</summary>
        public bool PlaceholderStart => IsManual && m_ManualStartText != null;
        /// <summary>
        /// Both placeholders need the task to be manual: an automatic task with leftover text is
        /// not a placeholder.
        /// </summary>
        public bool PlaceholderFinish => IsManual && m_ManualFinishText != null;
        public bool HasPlaceholder => PlaceholderStart || PlaceholderFinish;

        /// <summary>
        /// Counts split entries, not pairs, so a single stray entry still reports a split.
        /// </summary>
        internal bool hasSplit => m_splits.Count > 0;
        /// <summary>
        /// Needs a strictly positive delay; a zero or negative delay reads as none.
        /// </summary>
        internal bool hasLevelingDelay => m_LevelingDelay != null && m_LevelingDelay.Duration > 0;

        internal bool hasSuccessorDeadline
        {
            get
            {
                // Looks at direct successors only, not their successors in turn.
                foreach (MPPRelation r in m_Successors)
                {
                    if (r.RelTask == null) continue;
                    // A deadline still at DateTime.MinValue counts as unset.
                    if (r.RelTask.Deadline != null && r.RelTask.Deadline.Date != DateTime.MinValue) return true;
                }
                return false;
            }
        }

        #endregion

        #region structure and calendar

        /// <summary>
        /// The calendar that schedules the task: its own calendar, else the calendar of its one
        /// work resource (unless resource calendars are ignored or only the task's own counts),
        /// else the project calendar.
        /// </summary>
        public MPXCalendar GetCalendar(bool taskOnly = false)
        {
            // A calendar set on the task wins over everything else, even when taskOnly is false.
            if (m_TaskCalendar != null) return m_TaskCalendar;
            // Resource calendars are considered unless taskOnly is set or IgnoreResourceCalendar
            // is explicitly true; a null flag lets them count.
            if (!taskOnly && (IgnoreResourceCalendar == null || !IgnoreResourceCalendar.Bool))
            {
                // Collects the calendars of the work resources only; material and cost resources
                // and resources without a calendar are skipped. Distinct folds resources that
                // share a calendar into one entry.
                var calendars = m_assignments.Cast<ResourceAssignment>()
                    .Where(ra => ra.Resource != null && ra.Resource.IsWork() && ra.Resource.ResourceCalendar != null)
                    .Select(ra => ra.Resource.ResourceCalendar).Distinct().ToList();
                // Exactly one distinct calendar is used. With two different ones (or none) the
                // task falls back to the project calendar, so two people on different calendars do
                // not pick either.
                if (calendars.Count == 1) return calendars[0];
            }
            // Assumes a parent file; a task built with the parameterless constructor and no
            // calendar throws here.
            return m_parentfile.GetProjectCalendar();
        }

        /// <summary>The nearest manually scheduled summary above the task, or null.</summary>
        internal Task GetManualParent()
        {
            // The `p != p.m_parent` guard ends the walk at a self-parented root, so the loop
            // cannot spin forever.
            for (var p = m_parent; p != null && p != p.m_parent; p = p.m_parent)
                if (p.IsManual) return p;
            return null;
        }

        internal List<Task> GetAllSubtasksPDMTest()
        {
            // Direct children only, with blank rows left out; grandchildren are not included.
            return m_children.Where(t => !t.IsNull).ToList();
        }

        /// <summary>The task's links from its predecessors and those of its summaries, which hold for it too.</summary>
        internal List<MPPRelation> GetAllPredecessors2PDM()
        {
            var list = new List<MPPRelation>();
            // Starts at the task itself and climbs to each summary above it. The result has the
            // task's own predecessors first, then its parent's, and so on. Links whose RelTask is
            // null are dropped.
            for (var t = this; t != null && t != t.m_parent; t = t.m_parent)
                if (t.m_Predecessors != null)
                    foreach (MPPRelation r in t.m_Predecessors)
                        if (r.RelTask != null) list.Add(r);
            return list;
        }

        /// <summary>
        /// Removes the links that the task may no longer have after a move: links to itself, to
        /// its summaries and to its own subtasks.
        /// </summary>
        public void CheckPredecessors()
        {
            // Each list is copied with ToList before the loop, because entries are removed from it
            // while it is walked.
            if (m_Predecessors != null)
                foreach (MPPRelation rel in m_Predecessors.Cast<MPPRelation>().ToList())
                    if (rel.RelTask != null && IsRelative(rel.RelTask))
                    {
                        // Both ends of a link are kept in step: the entry is removed here and its
                        // mirror from the other task's list.
                        m_Predecessors.remove(rel);
                        // If the other task's list is null, the `?.` skips the whole call,
                        // including the RelationForTask lookup in the argument.
                        rel.RelTask.Successors?.remove(rel.RelTask.Successors.RelationForTask(this));
                    }
            if (m_Successors != null)
                foreach (MPPRelation rel in m_Successors.Cast<MPPRelation>().ToList())
                    if (rel.RelTask != null && IsRelative(rel.RelTask))
                    {
                        m_Successors.remove(rel);
                        rel.RelTask.Predecessors?.remove(rel.RelTask.Predecessors.RelationForTask(this));
                    }
        }

        private bool IsRelative(Task other)
        {
            // A task is related to itself, to every summary above it, and to every task below it.
            // Siblings and cousins are not related, so links between them survive
            // CheckPredecessors.
            if (other == this) return true;
            // This loop checks whether other is one of this task's summaries.
            for (var p = m_parent; p != null && p != p.m_parent; p = p.m_parent)
                if (p == other) return true;
            // This loop checks whether this task is one of other's summaries, that is, whether
            // other lies somewhere below this task.
            for (var p = other.m_parent; p != null && p != p.m_parent; p = p.m_parent)
                if (p == this) return true;
            return false;
        }

        /// <summary>
        /// A custom code goes to CustomWBS and leaves the computed WBS alone; otherwise it replaces
        /// the computed one.
        /// </summary>
        public void SetWBSCode(string value, bool custom)
        {
            if (custom) CustomWBS = value;
            else m_WBS = value;
        }

        /// <summary>
        /// Always writes the computed WBS, whatever CustomWBS holds.
        /// </summary>
        public void SetComputedWBS(string value)
        {
            m_WBS = value;
        }

        /// <summary>
        /// The task's links in the Gantt view take the colour that the bar style drawing its bar
        /// (the last one from its start to its finish that fits the task) has now.
        /// </summary>
        public void SetLinksColor(MPPFile file, string viewName)
        {
            // The first view with that exact name is used; with no such view, style stays null and
            // nothing changes.
            ViewData view = file.Views.Values.FirstOrDefault(v => v.Name == viewName);
            BarStyleGanttChart style = view?.BarStyles.OfType<BarStyleGanttChart>().LastOrDefault(b => b.Style_From == FieldConstants.TASK_START
                && b.Style_To == FieldConstants.TASK_FINISH && CheckStyleGantt(this, b.Style_ShowForTasks, b.Style_HideForTasks));
            // A colour stored earlier for the view is kept when no style matches now; it is only
            // ever replaced, never cleared here.
            if (style != null)
                m_linksColor[viewName] = MPPColors.GetColor(style.Middle_Color, style.Color_RGB);
        }

        /// <summary>The colour of the task's links in the view, or null for the chart's own.</summary>
        public MPPColor? GetLinksColor(string viewName)
        {
            // Returns null when SetLinksColor never stored a colour for that view name.
            return m_linksColor.ContainsKey(viewName) ? (MPPColor?)m_linksColor[viewName] : null;
        }

        private readonly Hashtable m_linksColor = new Hashtable();

        /// <summary>
        /// PlaceTask runs while m_isnull is still true, before the flag is cleared; it gets the
        /// index after the task's own in AllTasks (0 if the task is not in that list). Going from
        /// real back to blank only sets the flag.
        /// </summary>
        internal void SetNull(bool isNull)
        {
            // a blank row that takes a value becomes a task at its place, as an inserted one
            if (m_isnull && !isNull)
                m_parentfile.PlaceTask(this, m_parentfile.AllTasks.IndexOf(this) + 1);
            m_isnull = isNull;
        }

        internal void ClearLevelingDelay()
        {
            // Swaps in a new zero wrapper instead of changing the old one, so hasLevelingDelay
            // reads false afterwards.
            m_LevelingDelay = new MPPDuration(m_parentfile, TimeSpan.Zero);
        }

        /// <summary>A task that becomes a summary drops its manual texts: its dates come from its subtasks.</summary>
        internal void SetMode()
        {
            // Clears all three manual texts, the duration's included.
            m_ManualStartText = m_ManualFinishText = m_ManualDurationText = null;
        }

        /// <summary>After its dates were set, a manual task's start and finish are real dates, not placeholders.</summary>
        internal void SetRelMode()
        {
            // Unlike SetMode, this keeps ManualDurationText, so a text duration survives once the
            // dates become real.
            m_ManualStartText = m_ManualFinishText = null;
        }

        #endregion

        #region splits

        public List<TimeSpan> GetSplitsArray()
        {
            // A copy: changing the returned list does not change the task's splits.
            return new List<TimeSpan>(m_splits);
        }

        public void SetSplitsArray(List<TimeSpan> splits)
        {
            // Also stores a copy, and null becomes an empty list. Splits (the dates) is not
            // rebuilt here, so SetSplitDates or UpdateSplits must follow.
            m_splits = splits != null ? new List<TimeSpan>(splits) : new List<TimeSpan>();
        }

        /// <summary>Turns the split pairs (working offset from the start, working length) into dates.</summary>
        internal void SetSplitDates()
        {
            // Splits is replaced first, so any early return leaves it empty rather than stale.
            Splits = new List<DateTime>();
            // With no split, or a start still at DateTime.MinValue, no dates are produced.
            if (!hasSplit || m_Start == null || m_Start.Date == DateTime.MinValue) return;
            var calendar = GetCalendar();
            // Steps in pairs; a trailing unpaired entry is ignored.
            for (int i = 0; i + 1 < m_splits.Count; i += 2)
            {
                // The offset is working time from the start, so the calendar skips non-working
                // hours. For the pair (8 h, 16 h), Splits gets the date 8 working hours after
                // Start, then the date 16 working hours after that one.
                var from = calendar.getDate(m_Start.Date, m_splits[i]);
                Splits.Add(from);
                // The resume date is measured from the split's own start, not from the task's
                // start.
                Splits.Add(calendar.getDate(from, m_splits[i + 1]));
            }
        }

        /// <summary>Drops the splits that no longer fall inside the task's working time.</summary>
        internal void UpdateSplits()
        {
            // Splits are tested against the duration's span. For a 16 h task with pairs (4 h, 2 h)
            // and (20 h, 1 h), the second pair goes because 20 h ≥ 16 h.
            var work = m_Duration.Span();
            // The walk runs backwards so that RemoveRange does not shift pairs not yet checked; an
            // offset of zero or less is also dropped.
            for (int i = m_splits.Count - 2; i >= 0; i -= 2)
                if (m_splits[i] <= TimeSpan.Zero || m_splits[i] >= work)
                    m_splits.RemoveRange(i, 2);
            SetSplitDates();
        }

        /// <summary>
        /// Adds a split from the given start to the given finish; returns the working time it adds,
        /// or zero when the split is outside the task.
        /// </summary>
        internal TimeSpan AddSplit(DateTime from, DateTime to)
        {
            // The split must start strictly inside the task, after Start and before Finish, and
            // end after it starts; anything else adds nothing and changes nothing.
            if (to <= from || from <= m_Start.Date || from >= m_Finish.Date) return TimeSpan.Zero;
            var calendar = GetCalendar();
            // The existing splits are passed in when measuring the working offset from the start
            // to the split.
            var offset = calendar.getDuration(m_Start.Date, from, m_splits);
            // The length is the working time between from and to, so a split covering only
            // non-working hours has zero length and is refused below.
            var length = calendar.getTimeSpan(from, to, true);
            if (length <= TimeSpan.Zero) return TimeSpan.Zero;
            // The new pair is appended at the end; the list is not sorted by offset.
            m_splits.Add(offset);
            m_splits.Add(length);
            SetSplitDates();
            return length;
        }

        #endregion

        #region progress, cost and status

        internal void SetActualAndRemainingDuration()
        {
            var percent = m_PercentComplete != null ? (double)m_PercentComplete.Percent : 0;
            // Actual = Duration × percent / 100 in the duration's own units, rounded and cast to
            // int. With MppValue 80 and 25 %, actual is 20. The duration's unit type carries over.
            m_ActualDuration = new MPPDuration(m_parentfile, (int)Math.Round(m_Duration.MppValue * percent / 100.0, 2), m_Duration.TypeAsInt);
            // Remaining is what is left of the duration, 80 − 20 = 60 in the example, through the
            // MPPDuration subtraction operator.
            m_RemainingDuration = m_Duration - m_ActualDuration;
        }

        /// <summary>
        /// Earned value: budgeted and actual cost of the work performed. A change of work or cost
        /// invalidates them; they are worked out again when next read.
        /// </summary>
        public MPPCost BCWP
        {
            // The first read, and the first read after InvalidateEvFields, recompute through
            // SetEV.
            get { if (!m_evValid) SetEV(); return m_BCWP; }
            // A value set here stands only while the cache is valid; the next read after an
            // invalidation replaces it with a computed one.
            set { m_BCWP = value; }
        }

        public MPPCost ACWP
        {
            get { if (!m_evValid) SetEV(); return m_ACWP; }
            set { m_ACWP = value; }
        }

        private MPPCost m_BCWP;
        private MPPCost m_ACWP;
        /// <summary>
        /// Starts false, so the first read of BCWP or ACWP always computes.
        /// </summary>
        private bool m_evValid;

        internal void InvalidateEvFields()
        {
            m_evValid = false;
        }

        internal void SetEV()
        {
            // Uses Physical % Complete only when that is the chosen method; otherwise (including a
            // null method) it uses % Complete.
            var percent = m_EarnedValueMethod != null && m_EarnedValueMethod.EarnedValueMethod == MPPEarnedValueMethodEnum.PHYSICAL_PERCENT_COMPLETE
                ? m_PhysicalPercentComplete.Percent : m_PercentComplete.Percent;
            // BCWP = baseline cost × percent / 100; a baseline cost of 2000 at 40 % gives 800.
            m_BCWP = new MPPCost(m_parentfile, m_BaselineCost.Cost * percent / 100);
            m_ACWP = new MPPCost(m_parentfile, m_ActualCost.Cost);
            // The cache is marked valid only after both values are set.
            m_evValid = true;
        }

        /// <summary>Status against today: complete, future, on schedule or late.</summary>
        internal void SetStatus()
        {
            var now = DateTime.Now;
            // The tests run in order and the first match wins. A task that has started, is not
            // finished, has no stop date and is at 0 % is Late even if its finish is still ahead.
            // A stop date at or after now makes an unfinished, started task On Schedule.
            if (m_PercentComplete.IsCompleted) Status.StatusType = MPPStatusTypeEnum.COMPLETE;
            else if (m_Start.Date > now) Status.StatusType = MPPStatusTypeEnum.FUTURE_TASK;
            else if (m_Stop.Date != DateTime.MinValue && m_Stop.Date >= now) Status.StatusType = MPPStatusTypeEnum.ON_SCHEDULE;
            else if (m_Finish.Date < now || m_PercentComplete.Percent == 0) Status.StatusType = MPPStatusTypeEnum.LATE;
            else Status.StatusType = MPPStatusTypeEnum.ON_SCHEDULE;
        }

        internal ResourceAssignment CreateAssignment(Resource resource, double units)
        {
            ResourceAssignment assignment;
            // Without a resource, the assignment gets unique ID -1 and takes the task's own work,
            // calendar and dates.
            if (resource == null)
            {
                assignment = addResourceAssignment();
                assignment.ResourceUniqueID = -1;
                assignment.Work = m_Work;
                assignment.Calendar = GetCalendar();
                assignment.Start = m_Start;
                assignment.Finish = m_Finish;
            }
            else
            {
                assignment = addResourceAssignment(resource);
                // A negative units value leaves the units that addResourceAssignment gave.
                if (units >= 0) assignment.Units = new MPPPercent(m_parentfile, units);
            }
            return assignment;
        }

        internal Resource CreateResource(string name, bool isWork, string unitName)
        {
            // The resource is added to the file before its name and type are set, so it exists
            // even if a caller drops the result.
            var resource = m_parentfile.addResource();
            resource.Name = name;
            // Only two kinds come out of here, work or material; the unit name is kept only for
            // material.
            resource.Type = new MPPResourceType(m_parentfile, isWork ? MPPResourceTypeEnum.Work : MPPResourceTypeEnum.MATERIAL);
            if (!isWork) resource.MaterialLabel = unitName;
            return resource;
        }

        #endregion

        #region scheduling

        /// <summary>An automatic task takes its early dates as its start and finish.</summary>
        internal void SetScheduledDatesPDM()
        {
            // Blank rows and subproject rows keep their dates.
            if (m_isnull || IsSubproject) return;
            // Manual tasks keep the dates the user gave; only automatic ones take the early dates.
            // The dates are written into the existing wrappers, not into new ones.
            if (!IsManual)
            {
                m_Start.Date = m_EarlyStart.Date;
                m_Finish.Date = m_EarlyFinish.Date;
                m_ScheduledStart.Date = m_Start.Date;
                m_ScheduledFinish.Date = m_Finish.Date;
            }
        }

        #endregion

        #region field editing

        private static readonly DateTime FirstProjectDate = new DateTime(1984, 1, 1);
        private static readonly DateTime LastProjectDate = new DateTime(2149, 12, 31);

        /// <summary>Dates must lie in the range a project file can hold.</summary>
        internal bool CheckDate(DateTime date, bool isStart)
        {
            // A finish may lie one day past the last start date. A value at 2150-01-01 00:00
            // passes as a finish but fails as a start.
            return date >= FirstProjectDate && date <= (isStart ? LastProjectDate : LastProjectDate.AddDays(1));
        }

        /// <summary>
        /// Reads a date typed by the user. A date without a time takes the default start time, or
        /// the default end time for a finish date.
        /// </summary>
        internal bool ParseDate(string value, out DateTime date, bool isFinish)
        {
            // Parses with the current culture. The out date is set even when the range check below
            // fails.
            if (!DateTime.TryParse(value, out date)) return false;
            // Only text without a colon and with a midnight result gets the default time. A typed
            // "0:00" keeps midnight, and a date alone gets DefaultStartTime (for a start) or
            // DefaultEndTime (for a finish).
            if (date.TimeOfDay == TimeSpan.Zero && value.IndexOf(':') < 0)
            {
                var settings = m_parentfile.DateTimeSettings;
                date = date.Add(isFinish ? settings.DefaultEndTime : settings.DefaultStartTime);
            }
            // A finish is checked against the finish limit, anything else against the start limit.
            return CheckDate(date, !isFinish);
        }

        /// <summary>A manual task takes text in its start, finish and duration, so they are checked as text.</summary>
        internal int SwitchManual(int field)
        {
            // Start, finish and duration of a manual task are mapped to the name field's number so
            // that callers check them as free text; other fields, and every field of an automatic
            // task, come back unchanged.
            if (IsManual && (field == FieldConstants.TASK_START || field == FieldConstants.TASK_FINISH || field == FieldConstants.TASK_DURATION))
                return FieldConstants.TASK_NAME;
            return field;
        }

        /// <summary>The text of the field; a date in the date format (see MPPDate.ToString(int)).</summary>
        public string GetTaskFieldText(int field, int dateFormat, Lang lang)
        {
            // The value comes from MPPFields by field number; only dates get the requested format,
            // and the lang argument is not read.
            var value = MPPFields.GetTaskPropertyValue(field, this);
            if (value is MPPDate date)
                return date.ToString(dateFormat);
            // A null value shows as an empty string, never as null.
            return value == null ? string.Empty : value.ToString();
        }

        private bool SetFieldDuration(string value)
        {
            // A summary's duration cannot be typed.
            if (IsSummary) return false;
            var duration = new MPPDuration(m_parentfile, value);
            // Text that is not a valid duration is kept as text on a manual task and refused on an
            // automatic one.
            if (!duration.correct)
            {
                if (!IsManual) return false;
                m_ManualDurationText = value;
                return true;
            }
            // A negative duration is refused; zero is allowed and makes the task a milestone
            // below.
            if (duration.Duration < 0) return false;
            m_Duration = duration;
            m_ManualDurationText = null;
            // The milestone flag follows the duration both ways: zero sets it, and any other value
            // clears it.
            m_Milestone.Bool = duration.Duration == 0;
            // The order matters: the new duration is in place before SetFinish and
            // SetActualAndRemainingDuration read it, and the assignments are brought up to date
            // before the work and cost.
            SetFinish();
            SetActualAndRemainingDuration();
            SetAssignments();
            SetWorkCost(true);
            return true;
        }

        private bool SetFieldWork(string value)
        {
            // Summaries refuse typed work, as they do a typed duration.
            if (IsSummary) return false;
            var work = new MPPWork(m_parentfile, value);
            if (!work.correct || work.Work < 0) return false;
            m_Work = work;
            // The finish moves only when the task is not fixed duration and has at least one work
            // resource. Otherwise the work changes but the dates stay.
            if (!IsFixedDuration && m_assignments.Cast<ResourceAssignment>().Any(ra => ra.Resource != null && ra.Resource.IsWork()))
            {
                // The new finish comes from getFinishWork over the full work span from the current
                // start; SetDuration then follows the new finish.
                m_Finish.Date = getFinishWork(m_Start.Date, work.Span());
                SetDuration();
            }
            SetAssignments();
            SetWorkCost(true);
            return true;
        }

        private bool SetFieldStart(string value)
        {
            // An unreadable or out-of-range date is kept as text on a manual task and refused on
            // an automatic one.
            if (!ParseDate(value, out DateTime date, false))
            {
                if (!IsManual) return false;
                m_ManualStartText = value;
                return true;
            }
            // An automatic, non-summary task is pinned with Start No Earlier Than at the typed
            // date. Manual tasks and summaries get no constraint.
            if (!IsManual && !IsSummary)
            {
                m_ConstraintType.Type = ConstraintTypeEnum.START_NO_EARLIER_THAN;
                m_ConstraintDate.Date = date;
            }
            m_ManualStartText = null;
            m_Start.Date = date;
            // The start moves first and SetFinish then works from it.
            SetFinish();
            SetAssignments();
            return true;
        }

        private bool SetFieldFinish(string value)
        {
            if (!ParseDate(value, out DateTime date, true))
            {
                if (!IsManual) return false;
                m_ManualFinishText = value;
                return true;
            }
            // A finish before the start is refused before anything changes.
            if (date < m_Start.Date) return false;
            // The duration held before the edit is kept so that
            // UpdatePercentCompleteAfterEditingFinishDate can compare it with the one SetDuration
            // gives.
            var oldDuration = m_Duration;
            if (!IsManual && !IsSummary)
            {
                m_ConstraintType.Type = ConstraintTypeEnum.FINISH_NO_EARLIER_THAN;
                m_ConstraintDate.Date = date;
            }
            m_ManualFinishText = null;
            m_Finish.Date = date;
            SetDuration();
            // Runs after SetDuration, so it sees both the old and the new duration.
            UpdatePercentCompleteAfterEditingFinishDate(oldDuration);
            SetAssignments();
            SetWorkCost(true);
            return true;
        }

        /// <summary>
        /// Moves the finish to the given day, keeping its time of day, through a Finish No
        /// Earlier Than constraint (left as restored during undo).
        /// </summary>
        private bool SetFieldScheduledFinish(string value, bool isUndoEditAction)
        {
            // Only the day of the typed value is used.
            if (!DateTime.TryParse(value, out DateTime date)) return false;
            // The current finish's time of day is kept; typing a day with a finish at 17:00 gives
            // that day at 17:00.
            var newDate = date.Date.Add(m_Finish.Date.TimeOfDay);
            if (!CheckDate(newDate, false)) return false;
            // Picking the same finish again counts as no change and returns false.
            if (newDate == m_Finish.Date) return false;
            // During undo the constraint type is left as it is, but the constraint date is still
            // set. m_Finish itself is not changed here.
            if (!isUndoEditAction) m_ConstraintType.Type = ConstraintTypeEnum.FINISH_NO_EARLIER_THAN;
            m_ConstraintDate.Date = newDate;
            return true;
        }

        /// <summary>A link list that left out an item it could not read is refused.</summary>
        private static int CountListItems(string value)
        {
            // Counts the non-blank comma-separated items; "3,5FS+2d, " gives 2.
            return string.IsNullOrWhiteSpace(value) ? 0 : value.Split(',').Count(p => p.Trim().Length > 0);
        }

        private bool SetFieldTaskPredecessors(string value)
        {
            // The list is parsed from the typed text.
            var list = new MPPRelationList(m_parentfile, value, null);
            // If the parser kept fewer links than the text has items, some item could not be read,
            // and the whole list is refused.
            if (list.Count != CountListItems(value)) return false;
            // Every link is checked before any change, so a refused list leaves the task's links
            // exactly as they were. A link is refused when its task is unknown, either end is a
            // summary, the tasks are related, or CheckForCicles reports a cycle.
            foreach (MPPRelation rel in list)
                if (rel.RelTask == null || rel.RelTask.IsSummary || IsSummary || IsRelative(rel.RelTask)
                    || m_parentfile.CheckForCicles(rel.RelTask, this))
                    return false;
            // The old links are removed from each predecessor's successor list before the list is
            // replaced, keeping both sides in step.
            foreach (MPPRelation rel in m_Predecessors.Cast<MPPRelation>().ToList())
                rel.RelTask?.Successors?.remove(rel.RelTask.Successors.RelationForTask(this));
            // The parsed list becomes the task's list as a whole; links not in the text are gone.
            m_Predecessors = list;
            foreach (MPPRelation rel in list)
            {
                // Each link is tied to this task, and its task gets the mirrored entry from
                // GetAsSuccessor.
                rel.ParentTask = this;
                rel.RelTask.Successors.add(rel.GetAsSuccessor());
            }
            return true;
        }

        private bool SetFieldTaskSuccessors(string value)
        {
            var list = new MPPRelationList(m_parentfile, value, null);
            // The same all-or-nothing checks as for predecessors, with CheckForCicles given the
            // two tasks the other way round.
            if (list.Count != CountListItems(value)) return false;
            // A successor that is a summary, a relative or part of a cycle refuses the whole list.
            foreach (MPPRelation rel in list)
                if (rel.RelTask == null || rel.RelTask.IsSummary || IsSummary || IsRelative(rel.RelTask)
                    || m_parentfile.CheckForCicles(this, rel.RelTask))
                    return false;
            // Old successors lose the entries that point back to this task before the list is
            // replaced.
            foreach (MPPRelation rel in m_Successors.Cast<MPPRelation>().ToList())
                rel.RelTask?.Predecessors?.remove(rel.RelTask.Predecessors.RelationForTask(this));
            m_Successors = list;
            foreach (MPPRelation rel in list)
            {
                rel.ParentTask = this;
                // Each successor gets the entry that rel.GetAsSuccessor builds.
                rel.RelTask.Predecessors.add(rel.GetAsSuccessor());
            }
            return true;
        }

        private bool SetFieldPercentComplete(string value)
        {
            var percent = new MPPPercent(m_parentfile, value);
            // Text that does not parse, or a percent out of range, is refused.
            if (!percent.correct || !percent.inrange) return false;
            if (IsSummary)
            {
                // A summary passes the percent to each task from GetAllChildren, each with its own
                // new wrapper; the summary's own percent is not set here.
                foreach (var t in GetAllChildren())
                    t.SetPercent(new MPPPercent(m_parentfile, (double)percent.Percent));
            }
            else
            {
                SetPercent(percent);
            }
            // Work and cost are brought up to date once, after all percents are set.
            SetWorkCost(true);
            return true;
        }

        private bool SetFieldActualStart(string value)
        {
            // Empty text or "NA" in any case clears the actual start and sets the percent back to
            // 0.
            if (string.IsNullOrEmpty(value) || value.ToUpperInvariant() == "NA")
            {
                m_ActualStart.Date = DateTime.MinValue;
                // The 0 % goes through SetPercent like any other percent.
                SetPercent(new MPPPercent(m_parentfile, 0.0));
                return true;
            }
            if (!ParseDate(value, out DateTime date, false)) return false;
            m_ActualStart.Date = date;
            m_Start.Date = date;
            // Unlike SetFieldStart, this pins automatic summaries too, since only IsManual is
            // tested.
            if (!IsManual)
            {
                m_ConstraintType.Type = ConstraintTypeEnum.START_NO_EARLIER_THAN;
                m_ConstraintDate.Date = date;
            }
            SetFinish();
            SetAssignments();
            return true;
        }

        private bool SetFieldActualFinish(string value)
        {
            // Empty text or "NA" clears only the actual finish; the percent stays as it was.
            if (string.IsNullOrEmpty(value) || value.ToUpperInvariant() == "NA")
            {
                m_ActualFinish.Date = DateTime.MinValue;
                return true;
            }
            if (!ParseDate(value, out DateTime date, true)) return false;
            // A task without an actual start takes its scheduled start as one, and the finish is
            // then checked against it.
            if (m_ActualStart.Date == DateTime.MinValue) m_ActualStart.Date = m_Start.Date;
            if (date < m_ActualStart.Date) return false;
            m_Finish.Date = date;
            SetDuration();
            // An actual finish makes the task 100 % complete.
            SetPercent(new MPPPercent(m_parentfile, 100.0));
            SetAssignments();
            SetWorkCost(true);
            return true;
        }

        private bool SetFieldActualDuration(string value)
        {
            var actual = new MPPDuration(m_parentfile, value);
            if (!actual.correct || actual.Duration < 0) return false;
            // An actual duration longer than the planned one stretches the duration to match, and
            // the finish follows.
            if (actual.MppValue > m_Duration.MppValue)
            {
                // The stretched duration keeps the unit type of the old one.
                m_Duration = new MPPDuration(m_parentfile, actual.Span(), m_Duration.Type, false);
                SetFinish();
            }
            // Percent = actual / duration × 100: 3 of 4 days gives 75 %. A zero duration counts as
            // 100 %.
            var percent = m_Duration.MppValue > 0 ? actual.MppValue / m_Duration.MppValue * 100.0 : 100.0;
            SetPercent(new MPPPercent(m_parentfile, percent));
            SetAssignments();
            SetWorkCost(true);
            return true;
        }

        private bool SetFieldRemainingDuration(string value)
        {
            var remaining = new MPPDuration(m_parentfile, value);
            if (!remaining.correct || remaining.Duration < 0) return false;
            var actual = m_ActualDuration.Span();
            // The new duration is actual plus remaining: 2 days done and 6 left gives 8 days.
            m_Duration = new MPPDuration(m_parentfile, actual + remaining.Span(), m_Duration.Type, false);
            SetFinish();
            // The percent follows from the new duration: 2 of 8 days gives 25 %. A zero duration
            // gives 0 %.
            var percent = m_Duration.MppValue > 0 ? m_ActualDuration.MppValue / m_Duration.MppValue * 100.0 : 0.0;
            SetPercent(new MPPPercent(m_parentfile, percent));
            SetAssignments();
            SetWorkCost(true);
            return true;
        }

        private bool SetFieldActualWork(string value)
        {
            var actual = new MPPWork(m_parentfile, value);
            if (!actual.correct || actual.Work < 0) return false;
            // Actual work larger than the planned work raises the work to it.
            if (actual.Span() > m_Work.Span()) m_Work = new MPPWork(m_parentfile, actual.Span());
            // Percent work complete = actual / work × 100: 30 h of 40 h gives 75 %. Zero work
            // gives 0.
            m_PercentWorkComplete.Percent = m_Work.MppValue > 0 ? (decimal)(actual.MppValue / m_Work.MppValue * 100.0) : 0;
            SetWorkCost(true);
            return true;
        }

        private bool SetFieldRemainingWork(string value)
        {
            var remaining = new MPPWork(m_parentfile, value);
            if (!remaining.correct || remaining.Work < 0) return false;
            var actual = m_ActualWork.Span();
            // The work becomes actual plus remaining: 10 h done and 30 h left gives 40 h.
            m_Work = new MPPWork(m_parentfile, actual + remaining.Span());
            // The percent follows from the new total: 10 of 40 h gives 25 %. Zero work gives 0.
            m_PercentWorkComplete.Percent = m_Work.MppValue > 0 ? (decimal)(m_ActualWork.MppValue / m_Work.MppValue * 100.0) : 0;
            SetWorkCost(true);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Where a task's bar lies, in days from the project's earliest start.
    /// </summary>
    public class TaskMetrics
    {
        /// <summary>
        /// The fields are plain doubles with no checks; each can be fractional for a time within a
        /// day.
        /// </summary>
        public double Start;
        public double Finish;
        public double CompleteThrough;
        public double Deadline;
        public double BaselineStart;
        public double BaselineFinish;
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public double[] Splits = new double[0];
    }

    /// <summary>Lets the app follow the task edits that succeeded.</summary>
    public static class AppInterop
    {
        /// <summary>
        /// The arguments are the task, the field number, and the text before and after the edit.
        /// Handlers of a static event stay attached until removed.
        /// </summary>
        public static event Action<Task, int, string, string> TaskSetField;

        public static void OnTaskSetField(Task task, int field, string oldValue, string newValue)
        {
            // With no handler attached, nothing happens.
            TaskSetField?.Invoke(task, field, oldValue, newValue);
        }
    }

    /// <summary>What the host platform tells the engine: the signed-in user's email.</summary>
    public static class CrossPlatformMethods
    {
        /// <summary>
        /// Only holds what the host sets.
        /// </summary>
        public static string UserEmail { get; set; } = string.Empty;

        public static string GetEmail()
        {
            // Returns UserEmail as it is, without any check.
            return UserEmail;
        }
    }
}
