using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A resource assigned to a task with its units, work, cost and dates. Work is the working
    /// time between Start and Finish on the assignment calendar, times the units.
    /// </summary>
    public partial class ResourceAssignment
    {
        /// <summary>
        /// A stretch of an assignment without work (at its start or at its finish).
        /// </summary>
        public class Split
        {
            public DateTime StartDate { get; set; }
            public DateTime FinishDate { get; set; }
        }

        private readonly MPPFile m_parentfile;
        private Resource m_resource;

        public MPPFile ParentFile { get { return m_parentfile; } }
        public Task Task { get; private set; }
        public int AssignmentUniqueID { get; set; }
        public int ResourceUniqueID { get; set; }
        public int ResourceID { get; set; }
        public int TaskUniqueId { get { return Task != null ? Task.UniqueID : -1; } }
        public MPPPercent Units { get; set; }
        public MPPWork Work { get; set; }
        public MPPWork ActualWork { get; set; }
        public MPPCost Cost { get; set; }
        public MPPCost ActualCost { get; set; }
        public MPPDate Start { get; set; }
        public MPPDate Finish { get; set; }
        public MPXCalendar Calendar { get; set; }
        /// <summary>
        /// The units as a fraction (1 = 100%).
        /// </summary>
        public decimal AssignmentPeakUnits { get; set; }
        public Split startSplit { get; set; }
        public Split finishSplit { get; set; }
        public bool hasStartSplit { get { return startSplit != null; } }
        public bool hasFinishSplit { get { return finishSplit != null; } }

        public Resource Resource
        {
            get { return m_resource ?? (m_resource = m_parentfile?.getResourceByUniqueID(ResourceUniqueID)); }
            set { m_resource = value; }
        }

        public string ResourceName { get { return Resource != null ? Resource.Name : ""; } }

        public string TaskName { get { return Task != null ? Task.Name : ""; } }

        /// <summary>A material assignment's amount with its label ("20 bags"); its units are a percent.</summary>
        public string MaterialAmount { get { return Units.Percent / 100 + " " + Resource.MaterialLabel; } }

        /// <summary>The delay of the assignment's start after the task's start, or null.</summary>
        public MPPDuration Delay { get; set; }

        /// <summary>The resource's cost per use, counted once for the assignment.</summary>
        public decimal CostPerUseCalculated { get { return Resource != null && Resource.CostPerUse != null ? Resource.CostPerUse.Cost : 0; } }

        /// <summary>The assignment's work over time.</summary>
        public TimephasedData TPDList { get { return new TimephasedData(this, WorkCalendar); } }

        /// <summary>
        /// True when a real resource (not the empty placeholder) is assigned.
        /// </summary>
        public bool isAssigned { get { return Resource != null && !Resource.IsNull; } }

        public ResourceAssignment(MPPFile file, Task task)
        {
            m_parentfile = file;
            Task = task;
            ResourceUniqueID = -1;
            Units = new MPPPercent(file, 100m);
            AssignmentPeakUnits = 1;
            Work = ActualWork = new MPPWork(file, TimeSpan.Zero);
            Cost = ActualCost = new MPPCost(file, 0m);
            Start = new MPPDate(file, DateTime.MinValue);
            Finish = new MPPDate(file, DateTime.MinValue);
        }

        private MPXCalendar WorkCalendar
        {
            get { return Calendar ?? (Resource != null ? Resource.GetCalendar() : m_parentfile.GetProjectCalendar()); }
        }

        public void SetPeak()
        {
            AssignmentPeakUnits = Units != null ? Units.Percent / 100m : 1m;
        }

        /// <summary>
        /// Work = units times the working time from Start to Finish (work resources). A cost
        /// resource does no work; a material's work is its amount, as a file holds it.
        /// </summary>
        public void SetWork()
        {
            SetPeak();
            if (Resource != null && !Resource.IsWork())
            {
                Work = new MPPWork(m_parentfile, TimeSpan.FromHours(Resource.IsMaterial() ? (double)AssignmentPeakUnits : 0));
                return;
            }
            var span = WorkCalendar.getTimeSpan(Start.Date, Finish.Date, true);
            Work = new MPPWork(m_parentfile, TimeSpan.FromTicks((long)(span.Ticks * AssignmentPeakUnits)));
        }

        /// <summary>
        /// Cost = work hours times the standard rate plus the cost per use. A cost resource keeps
        /// the cost it was given.
        /// </summary>
        public void SetCost()
        {
            if (Resource == null || Resource.IsCost()) return;
            var hours = Resource.IsWork() ? (decimal)Work.Span().TotalHours : AssignmentPeakUnits;
            Cost = new MPPCost(m_parentfile, hours * Resource.StandardRate.Cost + Resource.CostPerUse.Cost);
        }

        /// <summary>
        /// Actual work and cost follow the task's progress.
        /// </summary>
        public void SetProgress()
        {
            decimal workDone = Task != null && Task.PercentWorkComplete != null ? Task.PercentWorkComplete.Percent : 0;
            decimal done = Task != null && Task.PercentComplete != null ? Task.PercentComplete.Percent : 0;
            ActualWork = new MPPWork(m_parentfile, TimeSpan.FromTicks((long)(Work.Span().Ticks * workDone / 100)));
            ActualCost = new MPPCost(m_parentfile, Cost.Cost * done / 100);
        }

        /// <summary>
        /// The work (in ticks) the assignment can do on the day of the date, from that moment on.
        /// </summary>
        public double getRemainingWork(DateTime date)
        {
            var span = WorkCalendar.getTimeSpan(date, date.Date.AddDays(1), true);
            return span.Ticks * (double)AssignmentPeakUnits;
        }

        /// <summary>
        /// Takes the assignment off its task, its resource and the file; true when the task had it.
        /// </summary>
        public bool Remove()
        {
            bool had = Task != null && Task.ResourceAssignments.Contains(this);
            if (Task != null) Task.ResourceAssignments.Remove(this);
            if (Resource != null) Resource.removeResourceAssignment(this);
            m_parentfile.AllResourceAssignments.Remove(this);
            return had;
        }

        /// <summary>
        /// New units (a percent; a negative value means the default 100%), then work and cost
        /// follow.
        /// </summary>
        public void SetUnits(double units)
        {
            Units = new MPPPercent(m_parentfile, (decimal)(units < 0 ? 100 : units));
            SetPeak();
            SetWork();
            SetCost();
        }
    }
}

namespace ValdeTra.Mpp
{
    /// <summary>How an assignment's work is spread over its duration (MSPDI WorkContour 0 to 8).</summary>
    public enum MPPWorkContourEnum
    {
        Flat = 0,
        BackLoaded = 1,
        FrontLoaded = 2,
        DoublePeak = 3,
        EarlyPeak = 4,
        LatePeak = 5,
        Bell = 6,
        Turtle = 7,
        Contoured = 8
    }

    /// <summary>An assignment's work contour.</summary>
    public class MPPWorkContour : MPPField
    {
        public MPPWorkContourEnum WorkContour { get; set; }

        public MPPWorkContour(MPPFile _file, MPPWorkContourEnum _contour)
        {
            WorkContour = _contour;
        }
    }

    public partial class ResourceAssignment
    {
        public MPPWorkContour WorkContour { get; set; }
        /// <summary>When work on the assignment started and finished; null until then.</summary>
        public MPPDate ActualStart { get; set; }
        public MPPDate ActualFinish { get; set; }
        public string Notes { get; set; } = "";

        /// <summary>The resource the assignment is listed under.</summary>
        public Resource m_ParentResource
        {
            get { return Resource; }
        }
    }
}
