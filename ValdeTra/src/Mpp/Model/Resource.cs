using System;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A resource of the project (work, material or cost) with its rates, calendar and
    /// assignments. Work, cost and dates are totals over its assignments.
    /// </summary>
    public partial class Resource
    {
        private readonly MPPFile m_parentfile;

        public MPPFile ParentFile { get { return m_parentfile; } }
        public int ID { get; set; }
        public int UniqueID { get; set; }
        public string Name { get; set; }
        public string Initials { get; set; }
        public string Phonetics { get; set; } = "";
        public string Group { get; set; }
        public string Code { get; set; }
        public string EmailAddress { get; set; }
        public string MaterialLabel { get; set; }
        public string Notes { get; set; }
        public string Hyperlink { get; set; }
        public string HyperlinkAddress { get; set; }
        public string HyperlinkSubAddress { get; set; }
        /// <summary>
        /// The placeholder that stands for "no resource" (an empty row).
        /// </summary>
        public bool IsNull { get; set; }
        public MPPResourceType Type { get; set; }
        public MPPPercent MaxUnits { get; set; }
        public MPPCost StandardRate { get; set; }
        public MPPCost OvertimeRate { get; set; }
        public MPPCost CostPerUse { get; set; }
        public MPPCost BaselineCost { get; set; }
        public MPPWork BaselineWork { get; set; }
        public MPPWorkgroup Workgroup { get; set; }
        public MPPBookingType BookingType { get; set; }
        /// <summary>
        /// The name of the base calendar that the resource calendar is built on.
        /// </summary>
        public string BaseCalendar { get; set; }
        public MPXCalendar ResourceCalendar { get; set; }
        public ArrayList ResourceAssignments { get; private set; }

        public MPPWork Work { get; private set; }
        public MPPWork ActualWork { get; private set; }
        public MPPCost Cost { get; private set; }
        public MPPCost ActualCost { get; private set; }
        public MPPDate Start { get; private set; }
        public MPPDate Finish { get; private set; }
        public decimal PeakUnits { get; private set; }

        public Resource(MPPFile file, bool isNull)
        {
            m_parentfile = file;
            IsNull = isNull;
            Name = "";
            Initials = Group = Code = EmailAddress = MaterialLabel = Notes = "";
            Hyperlink = HyperlinkAddress = HyperlinkSubAddress = BaseCalendar = "";
            Type = new MPPResourceType(file, MPPResourceTypeEnum.Work);
            MaxUnits = new MPPPercent(file, 100m);
            StandardRate = new MPPCost(file, 0m);
            OvertimeRate = new MPPCost(file, 0m);
            CostPerUse = new MPPCost(file, 0m);
            BaselineCost = new MPPCost(file, 0m);
            BaselineWork = new MPPWork(file, TimeSpan.Zero);
            ResourceAssignments = new ArrayList();
            Work = ActualWork = new MPPWork(file, TimeSpan.Zero);
            Cost = ActualCost = new MPPCost(file, 0m);
            Start = new MPPDate(file, DateTime.MinValue);
            Finish = new MPPDate(file, DateTime.MinValue);
        }

        public bool IsWork()
        {
            return Type == null || Type.ResourceType == MPPResourceTypeEnum.Work;
        }

        public bool IsMaterial()
        {
            return Type != null && Type.ResourceType == MPPResourceTypeEnum.Material;
        }

        public bool IsCost()
        {
            return Type != null && Type.ResourceType == MPPResourceTypeEnum.Cost;
        }

        public void addResourceAssignment(ResourceAssignment assignment)
        {
            assignment.Resource = this;
            assignment.ResourceUniqueID = UniqueID;
            assignment.ResourceID = ID;
            if (!ResourceAssignments.Contains(assignment))
                ResourceAssignments.Add(assignment);
        }

        internal void removeResourceAssignment(ResourceAssignment assignment)
        {
            ResourceAssignments.Remove(assignment);
        }

        /// <summary>
        /// The calendar its work is scheduled on: its own, else the project calendar.
        /// </summary>
        public MPXCalendar GetCalendar()
        {
            return ResourceCalendar ?? m_parentfile.GetProjectCalendar();
        }

        /// <summary>
        /// Totals of work and cost over the assignments.
        /// </summary>
        public void SetWorkCost()
        {
            TimeSpan work = TimeSpan.Zero, actualWork = TimeSpan.Zero;
            decimal cost = 0, actualCost = 0;
            foreach (ResourceAssignment ra in ResourceAssignments)
            {
                if (ra.Work != null) work += ra.Work.Span();
                if (ra.ActualWork != null) actualWork += ra.ActualWork.Span();
                if (ra.Cost != null) cost += ra.Cost.Cost;
                if (ra.ActualCost != null) actualCost += ra.ActualCost.Cost;
            }
            Work = new MPPWork(m_parentfile, work);
            ActualWork = new MPPWork(m_parentfile, actualWork);
            Cost = new MPPCost(m_parentfile, cost);
            ActualCost = new MPPCost(m_parentfile, actualCost);
        }

        /// <summary>
        /// Start and finish span the assignments' dates.
        /// </summary>
        public void SetStartFinish()
        {
            var list = ResourceAssignments.Cast<ResourceAssignment>()
                .Where(ra => ra.Start != null && ra.Finish != null && ra.Start.Date != DateTime.MinValue).ToList();
            Start = new MPPDate(m_parentfile, list.Count > 0 ? list.Min(ra => ra.Start.Date) : DateTime.MinValue);
            Finish = new MPPDate(m_parentfile, list.Count > 0 ? list.Max(ra => ra.Finish.Date) : DateTime.MinValue);
        }

        /// <summary>The notes as plain text.</summary>
        public string NotesText { get { return Notes ?? ""; } }

        /// <summary>True when its assignments are hidden under it (resource usage view).</summary>
        public bool Collapsed { get; set; }

        /// <summary>A work resource is overallocated when its peak units exceed its maximum units.</summary>
        public MPPBool Overallocated
        {
            get { return new MPPBool(m_parentfile, IsWork() && MaxUnits != null && PeakUnits * 100 > MaxUnits.Percent); }
        }

        /// <summary>
        /// The text of a resource field, by Microsoft Project's resource field number (as
        /// pjResource* less 205520896): 0 ID, 1 Name, 2 Initials, 3 Group, 4 Max Units, 5 Base
        /// Calendar, 6 Std. Rate, 7 Ovt. Rate, 10 Code, 11 Actual Cost, 12 Cost, 13 Work (a material's as its
        /// amount and label), 14 Actual Work, 15 Baseline Work, 17 Baseline Cost, 18 Cost/Use, 24 Cost Variance, 25 Overallocated. Other fields
        /// are empty.
        /// </summary>
        public string GetResourceFieldText(int field, int dateFormat, Lang lang)
        {
            object value;
            switch (field)
            {
                case 0: value = ID; break;
                case 1: value = Name; break;
                case 2: value = Initials; break;
                case 3: value = Group; break;
                case 4: value = MaxUnits; break;
                case 5: value = BaseCalendar; break;
                case 6: value = StandardRate; break;
                case 7: value = OvertimeRate; break;
                case 10: value = Code; break;
                case 11: value = ActualCost; break;
                case 12: value = Cost; break;
                case 13: value = IsMaterial() ? (object)((decimal)Work.Span().TotalHours + " " + MaterialLabel) : Work; break;
                case 14: value = ActualWork; break;
                case 15: value = BaselineWork; break;
                case 17: value = BaselineCost; break;
                case 18: value = CostPerUse; break;
                case 24: value = Cost != null && BaselineCost != null ? Cost - BaselineCost : null; break;
                case 25: value = Overallocated; break;
                case 300: value = Type; break;
                default: value = null; break;
            }
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The resource's peak units: the highest sum of assignment units at any one time.
        /// </summary>
        public void SetTPD()
        {
            var list = ResourceAssignments.Cast<ResourceAssignment>().Where(ra => ra.Start != null && ra.Finish != null).ToList();
            decimal peak = 0;
            foreach (var ra in list)
            {
                var at = ra.Start.Date;
                var sum = list.Where(o => o.Start.Date <= at && o.Finish.Date > at).Sum(o => o.AssignmentPeakUnits);
                if (sum > peak) peak = sum;
            }
            PeakUnits = peak;
        }
    }
}
