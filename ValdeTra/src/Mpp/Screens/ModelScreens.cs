using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Where a subproject's file is (a path starting with "&lt;&gt;" is a project of the cloud
    /// store).
    /// </summary>
    public class SubProjectInfo
    {
        public string BrowsePath { get; set; }
    }

    public partial class Task
    {
        /// <summary>A group heading row made by grouping the view.</summary>
        public bool IsGroup { get; set; }
        public bool IsCreatedByAGroupStyle { get; set; }
        public SubProjectInfo SubPrjInfo { get; set; }
        /// <summary>The subproject's tasks have been read into the file.</summary>
        public bool IsSubprojectLoaded { get; set; }
    }

    public partial class Resource
    {
        /// <summary>The resource's formatting by view name (Format).</summary>
        public Hashtable Styles { get; } = new Hashtable();
        /// <summary>A group heading row made by grouping the view.</summary>
        public bool IsGroup { get; set; }
        public bool IsCreatedByAGroupStyle { get; set; }
        /// <summary>The resource's assignments are hidden on the resource usage screen.</summary>
        public bool CollapsedInResourceUsage { get; set; }

        /// <summary>
        /// Sets a field from its text (fields as in GetResourceFieldText); false when the field
        /// cannot be set or the text is not a value of it. A new rate or base calendar reschedules
        /// the project, so the tasks' costs and dates follow.
        /// </summary>
        public bool SetField(int field, string value)
        {
            switch (field)
            {
                case FieldConstants.RESOURCE_NAME: Name = value; return true;
                case FieldConstants.RESOURCE_INITIALS: Initials = value; return true;
                case FieldConstants.RESOURCE_GROUP: Group = value; return true;
                case FieldConstants.RESOURCE_CODE: Code = value; return true;
                case FieldConstants.RESOURCE_MAX_UNITS:
                    decimal units;
                    if (!decimal.TryParse(value.Replace("%", "").Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out units))
                        return false;
                    MaxUnits = new MPPPercent(ParentFile, units);
                    return true;
                case FieldConstants.RESOURCE_BASE_CALENDAR:
                    MPXCalendar calendar = ParentFile.BaseCalendars.Cast<MPXCalendar>().FirstOrDefault(c => c.Name == value);
                    if (calendar == null)
                        return false;
                    if (ResourceCalendar == null)
                    {
                        // The resource's own calendar, on the base calendar.
                        ResourceCalendar = new MPXCalendar(ParentFile) { Name = Name, UniqueID = ParentFile.NextCalendarID() };
                        ParentFile.Calendars.Add(ResourceCalendar);
                        foreach (ResourceAssignment assignment in ResourceAssignments)
                            assignment.Calendar = ResourceCalendar;
                    }
                    ResourceCalendar.BaseCalendar = calendar;
                    ResourceCalendar.ClearCalendarHoursCache();
                    BaseCalendar = calendar.Name;
                    break;
                case FieldConstants.RESOURCE_STANDARD_RATE:
                case FieldConstants.RESOURCE_OVERTIME_RATE:
                case FieldConstants.RESOURCE_COST_PER_USE:
                    var cost = new MPPCost(ParentFile, value);
                    if (!cost.correct || cost.Cost < 0)
                        return false;
                    if (field == FieldConstants.RESOURCE_STANDARD_RATE) StandardRate = cost;
                    else if (field == FieldConstants.RESOURCE_OVERTIME_RATE) OvertimeRate = cost;
                    else CostPerUse = cost;
                    break;
                case FieldConstants.RESOURCE_TYPE:
                    var type = new MPPResourceType(ParentFile, value);
                    if (!type.correct)
                        return false;
                    Type = type;
                    break;
                default:
                    return false;
            }
            ParentFile.CalculateProject();
            return true;
        }
    }

    public partial class ResourceAssignment
    {
        /// <summary>Where the resource assignment screen drew the assignment.</summary>
        public float DrawStart { get; set; }
        public float DrawFinish { get; set; }
        public float DrawHeight { get; set; }
        public System.Drawing.PointF DrawOffset { get; set; }

        /// <summary>The assignment has no dates yet.</summary>
        public bool IsUnscheduled
        {
            get { return Start == null || Finish == null || Start.Date == DateTime.MinValue || Finish.Date == DateTime.MinValue; }
        }

        /// <summary>
        /// The text of a field on an assignment row: under a task (classType Task) the name
        /// column shows the resource, under a resource the task; work, dates, cost and units are
        /// the assignment's own, other fields empty.
        /// </summary>
        public string GetAssignmentFieldText(int field, ResourceAssignment assignment, ClassType classType, int dateFormat, Lang lang)
        {
            if (classType == ClassType.Resource)
            {
                switch (field)
                {
                    case 1: return assignment.Task != null ? assignment.Task.Name : "";
                    case 13: return assignment.Work.ToString();
                    case 14: return assignment.ActualWork.ToString();
                    case 12: return assignment.Cost.ToString();
                    case 11: return assignment.ActualCost.ToString();
                    default: return "";
                }
            }
            switch (field)
            {
                case FieldConstants.TASK_NAME: return assignment.ResourceName;
                case FieldConstants.TASK_WORK:
                    // a material's amount with its label, as its task's resource names give it
                    if (assignment.Resource != null && assignment.Resource.IsMaterial())
                        return assignment.MaterialAmount;
                    return assignment.Work.ToString();
                case FieldConstants.TASK_ACTUAL_WORK: return assignment.ActualWork.ToString();
                case FieldConstants.TASK_START: return assignment.Start.ToString(dateFormat);
                case FieldConstants.TASK_FINISH: return assignment.Finish.ToString(dateFormat);
                default: return "";
            }
        }

        /// <summary>Sets the assignment's work from its text; the other fields are not set here.</summary>
        public bool SetField(int field, string value)
        {
            if (field != FieldConstants.TASK_WORK && field != 13)
                return false;
            Work = new MPPWork(ParentFile, value);
            return true;
        }
    }

    public partial class Table
    {
        /// <summary>
        /// The date format of the table's date columns (an OptionsViewDate format; 255, the
        /// default, is the file's format in use).
        /// </summary>
        public int DateFormat { get; set; } = 255;
        public bool ShowInMenu { get; set; } = true;

        public Table()
        {
        }

        /// <summary>
        /// One of the built-in tables, by its English name (Entry, Cost, Earned Value, Summary,
        /// Usage, Variance, Work, the risk reports' Risk Report Table; for resources also Entry - Work
        /// Resources and Entry - Material Resources), with Microsoft Project's columns for the fields the model has. The name is
        /// the language's (kTable_...). A name that is not built in gets the Entry columns.
        /// </summary>
        public Table(string name, bool resourceFlag, Lang lang)
        {
            Name = StandardViews.Localized(lang, "kTable_", name);
            ResourceFlag = resourceFlag;
            ShowInMenu = name != "Risk Report Table"; // the risk reports' table
            int[] fields;
            if (!(resourceFlag ? StandardViews.ResourceTables : StandardViews.TaskTables).TryGetValue(name, out fields))
                fields = (resourceFlag ? StandardViews.ResourceTables : StandardViews.TaskTables)["Entry"];
            foreach (int field in fields)
                Columns.Add(new Column { FieldType = field, Width = StandardViews.Width(field, resourceFlag), Parent = this });
        }
    }

    public partial class Filter
    {
        public partial class Row
        {
            public int FieldID { get { return Field; } }
        }
    }

    public partial class TextStyleEx
    {
        public TextStyleEx(TextStyleEx style)
        {
            FontName = style.FontName;
            FontSize = style.FontSize;
            color = style.color;
            backColor = style.backColor;
            darkBackColor = style.darkBackColor;
            backPattern = style.backPattern;
            Bold = style.Bold;
            Italic = style.Italic;
            Underline = style.Underline;
            Strikethrough = style.Strikethrough;
            isTextColorUnset = style.isTextColorUnset;
            isBackColorUnset = style.isBackColorUnset;
            isStyleUnset = style.isStyleUnset;
            Cleared = style.Cleared;
        }

        /// <summary>
        /// Marks whether the font style (bold and italic) is mixed over the selection and so left
        /// to each item.
        /// </summary>
        public void SetStyle(bool unset)
        {
            isStyleUnset = unset;
        }
    }

    public partial class UserActivityHistory
    {
        public void AddExpandTaskActivity(int taskUniqueID)
        {
            Add(new Activity { TaskUniqueID = taskUniqueID, Kind = "Expand" });
        }

        public void AddCollapseTaskActivity(int taskUniqueID)
        {
            Add(new Activity { TaskUniqueID = taskUniqueID, Kind = "Collapse" });
        }
    }

    public partial class MPPFile
    {
        /// <summary>Tasks cut to be pasted elsewhere.</summary>
        public List<Task> CutTasksBuffer { get; } = new List<Task>();
        /// <summary>Resources cut to be pasted elsewhere.</summary>
        public List<Resource> CutResourcesBuffer { get; } = new List<Resource>();

        /// <summary>The task the user last selected.</summary>
        public Task FocusedTask { get; set; }

        /// <summary>The active view's auto filter hides items.</summary>
        public bool AutoFilterActive
        {
            get { return ActiveViewData != null && ActiveViewData.AutoFilter.Active; }
        }

        public bool HasPasteTasks()
        {
            return CutTasksBuffer.Count > 0;
        }

        public bool HasPasteResources()
        {
            return CutResourcesBuffer.Count > 0;
        }

        /// <summary>
        /// Removes the resources and their assignments from the project and keeps them for
        /// pasting.
        /// </summary>
        public void CutResources(List<Resource> resources)
        {
            CutResourcesBuffer.Clear();
            foreach (Resource resource in resources)
            {
                foreach (ResourceAssignment assignment in resource.ResourceAssignments.Cast<ResourceAssignment>().ToList())
                {
                    AllResourceAssignments.Remove(assignment);
                    if (assignment.Task != null)
                        assignment.Task.ResourceAssignments.Remove(assignment);
                }
                resource.ResourceAssignments.Clear();
                AllResources.Remove(resource);
                CutResourcesBuffer.Add(resource);
            }
        }

        /// <summary>Puts the cut resources back before the given one (at the end without one).</summary>
        public void PasteResources(Resource before)
        {
            int index = before != null ? AllResources.IndexOf(before) : AllResources.Count;
            foreach (Resource resource in CutResourcesBuffer)
                AllResources.Insert(index++, resource);
            CutResourcesBuffer.Clear();
        }

        /// <summary>Puts the cut tasks back before the given one (at the end without one).</summary>
        public void PasteTasks(Task before)
        {
            int index = before != null ? AllTasks.IndexOf(before) : AllTasks.Count;
            foreach (Task task in CutTasksBuffer)
                AllTasks.Insert(index++, task);
            CutTasksBuffer.Clear();
        }
    }
}
