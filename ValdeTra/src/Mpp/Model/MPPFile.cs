using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A project file in memory: the header, options, calendars, tasks, resources and
    /// assignments. Task 0 is the project summary task. Reading and writing is in the Xml folder
    /// (Microsoft Project XML, and the .mpp stand-in that keeps the same XML); scheduling is in
    /// MPPFile.Schedule.cs.
    /// </summary>
    /// <summary>
    /// A list of calendars (MPXCalendar items), as the app reads the base calendars: a list of
    /// objects, or an ArrayList copy.
    /// </summary>
    public class CalendarList : List<object>
    {
        public static implicit operator ArrayList(CalendarList list)
        {
            var copy = new ArrayList();
            copy.AddRange(list);
            return copy;
        }
    }

    /// <summary>The file's calendars; the app reads them as an ArrayList copy too.</summary>
    public class MPXCalendarList : List<MPXCalendar>
    {
        public static implicit operator ArrayList(MPXCalendarList list)
        {
            var copy = new ArrayList();
            copy.AddRange(list);
            return copy;
        }
    }

    public partial class MPPFile
    {
        private static bool s_editMode;

        #region fields
        private readonly ArrayList m_allTasks = new ArrayList();
        private readonly ArrayList m_allResources = new ArrayList();
        private readonly ArrayList m_allResourceAssignments = new ArrayList();
        private readonly MPXCalendarList m_calendars = new MPXCalendarList();
        #endregion

        #region properties
        public Lang Lang { get; set; }
        public string mFileName { get; set; }
        public bool IsXML { get; set; }
        /// <summary>The global template file that views and settings come from.</summary>
        public MPPFile Global { get; private set; }
        /// <summary>The file this one is inserted in as a subproject (null for a main file).</summary>
        public MPPFile MasterFile { get; set; }
        public bool IsSubProject { get { return MasterFile != null; } }
        public bool IsFromHPP { get; set; }
        /// <summary>False while a file is being read; the scheduling code skips some work then.</summary>
        public bool IsImportDone { get; set; } = true;

        public ProjectHeader ProjectHeader { get; } = new ProjectHeader();
        public ProjectOptions Options { get; } = new ProjectOptions();
        public DefaultSettings DefaultSettings { get; } = new DefaultSettings();
        public DateTimeSettings DateTimeSettings { get; } = new DateTimeSettings();
        /// <summary>Number format of costs and percentages.</summary>
        public NumberFormatInfo CurrencyFormat { get; } = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
        public OptionsViewDate OptionsViewDate { get; set; }
        public MPPDatePattern DatePattern { get; set; }

        public ArrayList AllTasks { get { return m_allTasks; } }
        public ArrayList AllResources { get { return m_allResources; } }
        public ArrayList AllResourceAssignments { get { return m_allResourceAssignments; } }
        /// <summary>Tasks by unique ID and by ID (rebuilt by the callers that renumber).</summary>
        public SortedList TasksUniqueIDs { get; set; } = new SortedList();
        public ValdeTra.Support.Collections.SortedList<int, Task> TasksIDs { get; set; } = new ValdeTra.Support.Collections.SortedList<int, Task>();
        public Dictionary<int, Task> allTasks { get; set; } = new Dictionary<int, Task>();
        /// <summary>Every calendar: the base calendars and the resource calendars.</summary>
        public MPXCalendarList Calendars { get { return m_calendars; } }
        public CalendarList BaseCalendars { get { var list = new CalendarList(); list.AddRange(m_calendars.Where(c => c.IsBaseCalendar)); return list; } }

        /// <summary>The project summary task (unique ID 0).</summary>
        public Task ProjectTask { get; set; }
        /// <summary>The date the Gantt metrics are measured from.</summary>
        public DateTime EarliestStart { get; set; }
        public UndoManager undoManager { get; private set; }
        public UserActivityHistory UserActivityHistory { get; } = new UserActivityHistory();
        public RestrictionManager RestrictionManager { get; } = new RestrictionManager();
        /// <summary>Set by a host to handle task field edits itself instead of Task.SetField.</summary>
        public Action<Task, int, string> TaskSetFieldAction { get; set; }
        public bool projectTaskNameChanged { get; set; }
        public List<Sprint> Sprints { get; } = new List<Sprint> { new Sprint { UniqueId = 0, Title = "" } };
        public BoardColumnList BoardColumns { get; } = new BoardColumnList
        {
            new BoardColumn { UniqueId = 1, Title = "Not Started" },
            new BoardColumn { UniqueId = 2, Title = "Next up" },
            new BoardColumn { UniqueId = 3, Title = "In progress" },
            new BoardColumn { UniqueId = 4, Title = "Done" }
        };
        public RiskManagement RiskManagement { get; } = new RiskManagement();
        public OutlineCodes Outline_Code { get; } = new OutlineCodes();
        public ProjectTaskStatusMethod ProjectTaskStatusMethod { get; } = new ProjectTaskStatusMethod();
        /// <summary>The enterprise custom fields of tasks (CustomField by field id).</summary>
        public Hashtable Task_Enterprise_Extra_Fields { get; } = new Hashtable();
        public Dictionary<string, ViewData> Views { get; private set; } = new Dictionary<string, ViewData>();
        public ViewData ActiveViewData { get; set; }
        /// <summary>The view shown when the file opens (and, split, in the bottom pane), and the filter applied by default.</summary>
        public string DefaultViewName { get; set; }
        public string DefaultViewBottomName { get; set; }
        public string DefaultFilterName { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// An empty file, to be filled by process().
        /// </summary>
        public MPPFile()
        {
            undoManager = new UndoManager(this);
        }

        /// <summary>
        /// A named file bound to the global template (null for the global file itself), filled
        /// by Reprocess() or SetGlobal().
        /// </summary>
        public MPPFile(string name, int type, Lang lang, MPPFile global) : this()
        {
            mFileName = name;
            Lang = lang;
            SetGlobalFile(global);
        }

        /// <summary>
        /// A new project bound to the global template: blank (the project task and the standard
        /// calendar) when isNew; a load replaces it.
        /// </summary>
        public MPPFile(Lang lang, bool isNew, MPPFile global, bool isSubProject, bool isFromHPP) : this()
        {
            Lang = lang;
            IsFromHPP = isFromHPP;
            SetGlobalFile(global);
            if (isNew) CreateBlank();
        }

        private void SetGlobalFile(MPPFile global)
        {
            Global = global;
            if (global == null) return;
            if (Lang == null) Lang = global.Lang;
            OptionsViewDate = global.OptionsViewDate;
            DatePattern = global.DatePattern;
            // The global's tables, filters and views, as this file's own copies.
            foreach (Table table in global.Tables)
                Tables.Add((Table)table.Clone());
            foreach (Filter filter in global.Filters)
                Filters.Add((Filter)filter.Clone());
            Views = new Dictionary<string, ViewData>();
            foreach (var pair in global.Views)
            {
                var view = (ViewData)pair.Value.Clone();
                view.mFile = this;
                view.Table = view.Table == null ? null : Tables[global.Tables.IndexOf(view.Table)];
                view.Filter = view.Filter == null ? null : Filters[global.Filters.IndexOf(view.Filter)];
                Views[pair.Key] = view;
            }
            ActiveViewData = global.ActiveViewData == null ? null : Views.Values.FirstOrDefault(v => v.Name == global.ActiveViewData.Name);
        }

        /// <summary>
        /// Empties the file before a load: tasks, resources, assignments and calendars.
        /// </summary>
        internal void ClearContent()
        {
            m_allTasks.Clear();
            m_allResources.Clear();
            m_allResourceAssignments.Clear();
            m_calendars.Clear();
            TasksUniqueIDs.Clear();
            TasksIDs.Clear();
            allTasks.Clear();
            ProjectTask = null;
        }

        /// <summary>
        /// The content of a blank project: the standard calendar and the project summary task.
        /// </summary>
        internal void CreateBlank()
        {
            if (m_calendars.Count == 0) m_calendars.Add(MPXCalendar.CreateStandard(this, ProjectHeader.Calendar, 1));
            if (ProjectTask == null)
            {
                var t = addTask();
                t.UniqueID = 0;
                t.ID = 0;
                t.Name = ProjectHeader.ProjectTab;
                ProjectTask = t;
            }
            EarliestStart = ProjectHeader.StartDate.Date;
        }
        #endregion

        #region static
        public static void SetEditMode(bool edit)
        {
            s_editMode = edit;
        }

        /// <summary>
        /// Fields can be edited only in edit mode, and not on a subproject's own rows, which are
        /// fixed.
        /// </summary>
        public static bool IsFieldEditable(ClassType type, int field, Task task, ScreenTypes screen, bool isEditing)
        {
            return s_editMode && (task == null || !task.IsFixed);
        }
        #endregion

        #region tasks, resources, assignments, calendars
        public Task addTask()
        {
            var task = new Task(this);
            m_allTasks.Add(task);
            return task;
        }

        public Resource addResource()
        {
            // the next ids, as InsertResource gives them (the reader then sets the file's own)
            var resource = new Resource(this, false);
            resource.UniqueID = m_allResources.Cast<Resource>().Select(r => r.UniqueID).DefaultIfEmpty(0).Max() + 1;
            m_allResources.Add(resource);
            resource.ID = m_allResources.Count;
            return resource;
        }

        public void addResourceAssignment(ResourceAssignment assignment)
        {
            if (!m_allResourceAssignments.Contains(assignment))
                m_allResourceAssignments.Add(assignment);
        }

        public List<ResourceAssignment> GetAllAssignments()
        {
            return m_allResourceAssignments.Cast<ResourceAssignment>().ToList();
        }

        /// <summary>
        /// Every link once, as in its successor's Predecessors list: RelTask is the predecessor
        /// and ParentTask the successor.
        /// </summary>
        public List<MPPRelation> GetAllRelations()
        {
            var relations = new List<MPPRelation>();
            foreach (Task task in m_allTasks)
                if (!task.IsNull && task.Predecessors != null)
                    foreach (MPPRelation r in task.Predecessors)
                        relations.Add(new MPPRelation(this) { RelTask = r.RelTask, ParentTask = task, Type = r.Type, Duration = r.Duration });
            return relations;
        }

        public Task getTaskByUniqueID(int uniqueID)
        {
            return m_allTasks.Cast<Task>().FirstOrDefault(t => t.UniqueID == uniqueID && !t.IsNull);
        }

        public Resource getResourceByUniqueID(int uniqueID)
        {
            return m_allResources.Cast<Resource>().FirstOrDefault(r => r.UniqueID == uniqueID);
        }

        public MPXCalendar getCalendarByUniqueID(int uniqueID)
        {
            return m_calendars.FirstOrDefault(c => c.UniqueID == uniqueID);
        }

        /// <summary>
        /// The calendar named in the header, else the first base calendar (a standard one is added
        /// when the file has none).
        /// </summary>
        public MPXCalendar GetProjectCalendar()
        {
            var calendar = BaseCalendars.Cast<MPXCalendar>().FirstOrDefault(c => string.Equals(c.Name, ProjectHeader.Calendar, StringComparison.OrdinalIgnoreCase))
                ?? BaseCalendars.Cast<MPXCalendar>().FirstOrDefault();
            if (calendar == null)
            {
                calendar = MPXCalendar.CreateStandard(this, ProjectHeader.Calendar, m_calendars.Count == 0 ? 1 : m_calendars.Max(c => c.UniqueID) + 1);
                m_calendars.Add(calendar);
            }
            return calendar;
        }

        /// <summary>
        /// Whether the text is a valid value of the field: it must read as the field's value type
        /// and be in range. An empty text, and "NA" for a date, clear the field and are valid.
        /// </summary>
        public bool IsFieldCorrect(ClassType type, int field, string value)
        {
            if (string.IsNullOrEmpty(value)) return true;
            if (type == ClassType.Task && GetFieldType.Task(field) == MPPFieldType.DATE
                && value.Trim().Equals("NA", StringComparison.OrdinalIgnoreCase)) return true;
            var o = MPPField.CreateField(this, type, field, value, true);
            if (o == null) return false;
            var f = o as MPPField;
            return f == null || (f.correct && f.inrange);
        }

        /// <summary>
        /// Numbers the outline: every task's WBS code is its position under its parent, joined
        /// to the parent's code ("1", "1.2", "1.2.1"); the project task's code is "0".
        /// </summary>
        public void UpdateWBSCode()
        {
            if (ProjectTask != null) ProjectTask.SetComputedWBS("0");
            var counters = new Dictionary<Task, int>();
            foreach (Task t in m_allTasks)
            {
                if (t.IsNull || t == ProjectTask) continue;
                var parent = t.ParentTask;
                int n;
                counters.TryGetValue(parent ?? ProjectTask ?? t, out n);
                counters[parent ?? ProjectTask ?? t] = ++n;
                bool top = parent == null || parent == ProjectTask;
                t.SetComputedWBS(top ? n.ToString(CultureInfo.InvariantCulture) : parent.WBS + "." + n.ToString(CultureInfo.InvariantCulture));
            }
        }

        public void ResetWBS()
        {
            UpdateWBSCode();
        }

        /// <summary>
        /// True when the link from predecessor to successor would close a loop: the successor
        /// already leads, through successor links or as a parent, to the predecessor or to one of its
        /// subtasks, or the two are a summary and its own subtask.
        /// </summary>
        public bool CheckForCicles(Task predecessor, Task successor)
        {
            if (predecessor == null || successor == null) return false;
            var seen = new HashSet<Task>();
            var stack = new Stack<Task>();
            stack.Push(successor);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                for (var p = t; p != null; p = p.ParentTask)
                    if (p == predecessor) return true;
                if (!seen.Add(t)) continue;
                if (t.Successors != null)
                    foreach (MPPRelation r in t.Successors)
                        if (r.RelTask != null) stack.Push(r.RelTask);
                foreach (var child in t.ChildTasks) stack.Push(child);
            }
            for (var p = predecessor.ParentTask; p != null; p = p.ParentTask)
                if (p == successor) return true;
            return false;
        }
        #endregion
    }
}
