using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A box style of a network diagram view; colours are colour indexes, 255 keeps the shape's
    /// own colour.
    /// </summary>
    public class BoxStyleNetworkDiagram
    {
        public int Color { get; set; } = 255;
        public int BackgroundColor { get; set; } = 255;
    }

    /// <summary>The layout of a team planner view: the text lines of a bar.</summary>
    public class TeamPlannerLayout
    {
        public int Textlines { get; set; } = 1;
    }

    public partial class ViewData
    {
        /// <summary>
        /// Height in pixels of a team planner bar with 1 to 4 text lines: a 12-pixel bar and 12
        /// pixels a line.
        /// </summary>
        public static readonly int[] BarHeightListTeamPlanner = { 24, 36, 48, 60 };

        /// <summary>
        /// The box styles of a network diagram (Microsoft Project's 14: critical, noncritical,
        /// critical and noncritical milestone, summary, inserted project, marked and external,
        /// project summary, and 13 the filter highlight, yellow).
        /// </summary>
        public ArrayList BoxStyles { get; set; } = new ArrayList(Enumerable.Range(0, 14).Select(i => new BoxStyleNetworkDiagram { BackgroundColor = i == 13 ? 2 : 255 }).ToArray());

        public TeamPlannerLayout TPLayout { get; set; } = new TeamPlannerLayout();

        /// <summary>The Gantt rows of a task's bars: one more than the highest bar style row.</summary>
        public int BarRows
        {
            get { return BarStyles.Count == 0 ? 1 : BarStyles.Cast<BarStyleGanttChart>().Max(b => b.Style_Row) + 1; }
        }

        /// <summary>For each bar row, 1 when a bar style of that row writes a field above the bar.</summary>
        public int[] TextTop
        {
            get { return TextRows(b => b.Bar_Top); }
        }

        /// <summary>For each bar row, 1 when a bar style of that row writes a field below the bar.</summary>
        public int[] TextBottom
        {
            get { return TextRows(b => b.Bar_Bottom); }
        }

        int[] TextRows(Func<BarStyleGanttChart, int> field)
        {
            var rows = new int[Math.Max(4, BarRows)];
            foreach (BarStyleGanttChart b in BarStyles)
                if (field(b) != BarStyleGanttChart.NoField)
                    rows[b.Style_Row] = 1;
            return rows;
        }

        /// <summary>
        /// Ties the view to the file: its table and filter become the file's ones of the same
        /// name for the view's items (tasks or resources).
        /// </summary>
        public void SetRel(MPPFile file)
        {
            mFile = file;
            bool resources = ItemsType == ClassType.Resource;
            if (Table != null)
                Table = file.Tables.FirstOrDefault(t => t.Name == Table.Name && t.ResourceFlag == resources) ?? Table;
            if (Filter != null)
                Filter = file.Filters.FirstOrDefault(f => f.Name == Filter.Name && f.Type == ItemsType) ?? Filter;
        }

        /// <summary>
        /// Shows or hides the critical path: adds a red bar style for critical tasks after the
        /// others (the last matching style draws the bar), or removes it. The links take their
        /// bars' colour again.
        /// </summary>
        public void ToggleCriticalPath()
        {
            var critical = BarStyles.Cast<BarStyleGanttChart>().FirstOrDefault(b => b.Style_Name == CriticalStyle);
            if (critical != null)
            {
                BarStyles.Remove(critical);
                SetLinksColors();
                return;
            }
            var task = BarStyles.Cast<BarStyleGanttChart>().FirstOrDefault(b => b.Style_Name == "Task");
            BarStyles.Add(new BarStyleGanttChart
            {
                Style_Name = CriticalStyle,
                Style_ShowForTasks = (long)(Task.StyleTaskFlags.Normal | Task.StyleTaskFlags.Critical),
                Middle_Shape = task != null ? task.Middle_Shape : 0,
                Middle_Pattern = 1,
                Middle_Color = 1
            });
            SetLinksColors();
        }

        void SetLinksColors()
        {
            foreach (Task task in mFile.AllTasks.Cast<object>().OfType<Task>())
                task.SetLinksColor(mFile, Name);
        }

        const string CriticalStyle = "Critical";
    }

    public partial class Task
    {
        /// <summary>The bar row the links start from, by view name (row 0 when not given).</summary>
        public Hashtable LinkRow { get; } = new Hashtable();

        /// <summary>A manual task whose duration is a text the user typed, not a duration.</summary>
        public bool PlaceholderDuration
        {
            get { return !string.IsNullOrEmpty(ManualDurationText); }
        }

        /// <summary>An external task that precedes a task of this project.</summary>
        public bool ExternalPredecessor
        {
            get { return ExternalTask != null && ExternalTask.Bool && Successors != null && Successors.Cast<MPPRelation>().Any(r => r.RelTask != null && !r.RelTask.ExternalTask.Bool); }
        }

        /// <summary>An external task that follows a task of this project.</summary>
        public bool ExternalSuccessor
        {
            get { return ExternalTask != null && ExternalTask.Bool && Predecessors != null && Predecessors.Cast<MPPRelation>().Any(r => r.RelTask != null && !r.RelTask.ExternalTask.Bool); }
        }
    }

    /// <summary>
    /// The rows a resource's assignments take on a team planner: scheduled assignments that
    /// overlap go on separate rows; unscheduled ones take a row each.
    /// </summary>
    public class RollupAssignments
    {
        private readonly Resource m_resource;

        public RollupAssignments(Resource resource)
        {
            m_resource = resource;
        }

        public int Rows
        {
            get
            {
                var rowEnds = new List<DateTime>();
                foreach (var a in m_resource.ResourceAssignments.Cast<ResourceAssignment>().Where(a => !a.IsUnscheduled).OrderBy(a => a.Start.Date))
                {
                    int row = rowEnds.FindIndex(end => end <= a.Start.Date);
                    if (row < 0) rowEnds.Add(a.Finish.Date);
                    else rowEnds[row] = a.Finish.Date;
                }
                return rowEnds.Count;
            }
        }

        public int RowsUnscheduled
        {
            get { return m_resource.ResourceAssignments.Cast<ResourceAssignment>().Count(a => a.IsUnscheduled); }
        }
    }

    public partial class Resource
    {
        public RollupAssignments RollupAssignments
        {
            get { return new RollupAssignments(this); }
        }

        /// <summary>The Windows account of the resource (for Project Server).</summary>
        public string WindowsUserAccount { get; set; } = "";
    }
}
