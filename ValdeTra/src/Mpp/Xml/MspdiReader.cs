/*
 * Parses an MSPDI XML document into an MPPFile in a fixed order: header, calendars, tasks,
 * resources, assignments, then the built-in tables, filters and views the document names.
 * Calendars are read before tasks and resources because both look their calendar up by UID, and
 * tasks before assignments because assignments find their task through the UID map filled by
 * ReadTasks. The two UID maps are the state shared between the steps. Small value helpers turn
 * missing or malformed elements into defaults rather than failing, so most bad values load quietly
 * as zero, MinValue or a fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Reads Microsoft Project XML (MSPDI, namespace http://schemas.microsoft.com/project) into an
    /// MPPFile: the header, calendars with working times and exceptions, tasks with their outline,
    /// durations, dates, progress and links, resources and assignments.
    /// </summary>
    internal class MspdiReader
    {
        internal static readonly XNamespace Ns = "http://schemas.microsoft.com/project";

        /// <summary>
        /// The file being filled; every value object is built against it.
        /// </summary>
        private readonly MPPFile m_file;
        /// <summary>
        /// UID to task, filled in document order by ReadTasks and used to resolve predecessor links
        /// and assignments; a repeated UID keeps the later task.
        /// </summary>
        private readonly Dictionary<int, Task> m_tasks = new Dictionary<int, Task>();
        /// <summary>
        /// UID to resource, filled by ReadResources so that ReadAssignments can attach each
        /// assignment to its resource.
        /// </summary>
        private readonly Dictionary<int, Resource> m_resources = new Dictionary<int, Resource>();

        internal MspdiReader(MPPFile file)
        {
            m_file = file;
        }

        /// <summary>
        /// Reads the document; an empty stream, text that is not XML or XML that is not a project
        /// fails with MPXException("kException_ErrReading").
        /// </summary>
        internal void Read(Stream stream)
        {
            XElement project;
            try
            {
                // An empty stream or malformed text makes XDocument.Load throw XmlException, which
                // is wrapped below with the reader's error key.
                project = XDocument.Load(stream).Root;
            }
            catch (XmlException e)
            {
                throw new MPXException("kException_ErrReading", e);
            }
            // Only the root's local name is checked, so a root named Project in any namespace is
            // accepted.
            if (project == null || project.Name.LocalName != "Project")
                throw new MPXException("kException_ErrReading");

            // A document that fails the checks above throws before this point, so the file's
            // existing content is cleared only once parsing has succeeded.
            m_file.ClearContent();
            // Stays false until PostProcessing sets it at the end of the load.
            m_file.IsImportDone = false;
            ReadHeader(project);
            ReadCalendars(project);
            ReadTasks(project);
            ReadResources(project);
            ReadAssignments(project);
            ReadViews(project);
        }

        #region values
        private static XElement Child(XElement e, string name)
        {
            // Names are resolved in the parent's own namespace, so the same lookups work for a
            // document in the MSPDI namespace or in none.
            return e.Element(e.Name.Namespace + name);
        }

        private static IEnumerable<XElement> Children(XElement e, string name)
        {
            return e.Elements(e.Name.Namespace + name);
        }

        private static string Text(XElement e, string name)
        {
            var c = Child(e, name);
            // Null when the element is absent; an empty element gives an empty string.
            return c == null ? null : c.Value;
        }

        private static int Int(XElement e, string name, int otherwise = 0)
        {
            int v;
            // Absent or unparseable text gives the fallback; "12.5" fails the integer style and
            // also gives the fallback.
            return int.TryParse(Text(e, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : otherwise;
        }

        private static decimal Decimal(XElement e, string name)
        {
            decimal v;
            // Float style accepts a decimal point and an exponent but no thousands separator;
            // anything unparseable reads as 0.
            return decimal.TryParse(Text(e, name), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        private static bool Bool(XElement e, string name, bool otherwise = false)
        {
            var t = Text(e, name);
            // Only "1" or "true" in any case is true; any other present text, even "yes", is
            // false, while a missing element gives the fallback.
            return t == null ? otherwise : t == "1" || t.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        internal static DateTime Date(XElement e, string name)
        {
            DateTime v;
            // A missing or unparseable date gives DateTime.MinValue, which PostProcessing skips
            // when it looks for the earliest start.
            return DateTime.TryParse(Text(e, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out v) ? v : DateTime.MinValue;
        }

        /// <summary>An xsd:duration such as PT8H0M0S ("" or missing is zero).</summary>
        private static TimeSpan Span(XElement e, string name)
        {
            var t = Text(e, name);
            if (string.IsNullOrEmpty(t)) return TimeSpan.Zero;
            // XmlConvert parses the xsd form, so PT8H0M0S gives 8 hours and P1D gives 24 hours;
            // malformed text reads as zero.
            try { return XmlConvert.ToTimeSpan(t); }
            catch (FormatException) { return TimeSpan.Zero; }
        }

        private static TimeSpan Time(string text)
        {
            TimeSpan v;
            // Clock times such as "08:00:00" parse to 8 hours; missing or unparseable text gives
            // midnight.
            return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out v) ? v : TimeSpan.Zero;
        }

        private MPPDate MppDate(XElement e, string name)
        {
            return new MPPDate(m_file, Date(e, name));
        }

        private MPPDuration Duration(XElement e, string name, string formatName)
        {
            // Durations are stored in tenths of a minute: PT8H0M0S is 480 minutes and becomes
            // 4800, shown in the unit named by the format element.
            return new MPPDuration(m_file, Span(e, name).TotalMinutes * 10, Units(e, formatName));
        }

        /// <summary>The unit of a duration format element (days when there is none).</summary>
        private static TimeUnitsEnum Units(XElement e, string formatName)
        {
            // A missing format element is read as 7 and passed to the same conversion; any format
            // that converts to NULL falls back to days.
            TimeUnitsEnum units = MPPUtility.FromFileUnits(Int(e, formatName, 7));
            return units == TimeUnitsEnum.NULL ? TimeUnitsEnum.DAYS : units;
        }
        #endregion

        /// <summary>
        /// The built-in tables, filters and views the file names (Tables/Table/Name, ...), each made
        /// with Microsoft Project's settings; those the file already has, from its global file, are
        /// kept. A table name gives the task table and the resource table of that name.
        /// </summary>
        private void ReadViews(XElement p)
        {
            // Views are looked up and localized with the file's current language.
            var lang = m_file.Lang;
            foreach (var name in Names(p, "Tables", "Table"))
            {
                // Each table name is tried once as a task table and once as a resource table, and
                // only names present in the matching StandardViews dictionary are built.
                foreach (bool resources in new[] { false, true })
                {
                    if (!(resources ? StandardViews.ResourceTables : StandardViews.TaskTables).ContainsKey(name)) continue;
                    var table = new Table(name, resources, lang);
                    // The match is on name and resource flag, so a table already in the file is
                    // kept and a name listed twice is added once.
                    if (!m_file.Tables.Any(t => t.Name == table.Name && t.ResourceFlag == resources))
                        m_file.Tables.Add(table);
                }
            }
            foreach (var name in Names(p, "Filters", "Filter"))
            {
                // Two filters are asked for per name, the second with the extra true argument; a
                // null result is skipped and a filter with the same name and type already present
                // is kept.
                foreach (var filter in new[] { StandardViews.Filter(name, lang), StandardViews.Filter(name, lang, true) })
                    if (filter != null && !m_file.Filters.Any(f => f.Name == filter.Name && f.Type == filter.Type))
                        m_file.Filters.Add(filter);
            }
            foreach (var name in Names(p, "Views", "View"))
            {
                // The check uses the localized key, while a new view is stored under its own Name.
                if (m_file.Views.ContainsKey(StandardViews.Localized(lang, StandardViews.ViewKey, name))) continue;
                var view = StandardViews.View(name, m_file);
                if (view != null)
                    m_file.Views[view.Name] = view;
            }
        }

        private static IEnumerable<string> Names(XElement p, string list, string item)
        {
            var e = Child(p, list);
            // A missing list gives no names, and items with a missing or empty Name are skipped.
            return e == null ? Enumerable.Empty<string>() : Children(e, item).Select(i => Text(i, "Name")).Where(n => !string.IsNullOrEmpty(n));
        }

        private void ReadHeader(XElement p)
        {
            var h = m_file.ProjectHeader;
            var s = m_file.DefaultSettings;
            // Text fields missing from the document become empty strings rather than null.
            h.ProjectTab = Text(p, "Title") ?? "";
            h.Company = Text(p, "Company") ?? "";
            h.Manager = Text(p, "Manager") ?? "";
            h.Author = Text(p, "Author") ?? "";
            // Start and finish dates are replaced only when present, whereas a missing StatusDate
            // is set to MinValue.
            if (Child(p, "StartDate") != null) h.StartDate = Date(p, "StartDate");
            if (Child(p, "FinishDate") != null) h.FinishDate = Date(p, "FinishDate");
            h.StatusDate = Date(p, "StatusDate");
            h.WeekStartDay = Int(p, "WeekStartDay");
            // A document without ScheduleFromStart schedules from the start.
            h.StartSoon = Bool(p, "ScheduleFromStart", true);
            // Minutes become hours: 480 gives 8.0 hours per day and 2400 gives 40.0 hours per
            // week.
            if (Child(p, "MinutesPerDay") != null) s.DefaultHoursInDay = Int(p, "MinutesPerDay") / 60.0;
            if (Child(p, "MinutesPerWeek") != null) s.DefaultHoursInWeek = Int(p, "MinutesPerWeek") / 60.0;
            if (Child(p, "DaysPerMonth") != null) s.DefaultDaysPerMonth = Int(p, "DaysPerMonth");
            // The current default task type is the fallback, so a missing or unparseable value
            // leaves it unchanged.
            s.DefaultTaskType = (MPPTaskTypeEnum)Int(p, "DefaultTaskType", (int)s.DefaultTaskType);
            // Absent NewTasksAreManual means new tasks are automatic.
            s.DefaultTaskMode = Bool(p, "NewTasksAreManual") ? MPPTaskModeEnum.Manual : MPPTaskModeEnum.Automatic;
            // A default time is replaced only when its element exists; present but unparseable
            // text sets it to midnight.
            if (Child(p, "DefaultStartTime") != null) m_file.DateTimeSettings.DefaultStartTime = Time(Text(p, "DefaultStartTime"));
            if (Child(p, "DefaultFinishTime") != null) m_file.DateTimeSettings.DefaultEndTime = Time(Text(p, "DefaultFinishTime"));
            // DurationFormat goes through the file-unit conversion, while WorkFormat uses the
            // separate MSPDI mapping in WorkUnits.
            if (Child(p, "DurationFormat") != null) m_file.Options.Schedule.DurationTypeUnits = Units(p, "DurationFormat");
            if (Child(p, "WorkFormat") != null) m_file.Options.Schedule.WorkTypeUnits = WorkUnits(Int(p, "WorkFormat"));
            if (Child(p, "CurrencySymbol") != null) m_file.CurrencyFormat.CurrencySymbol = Text(p, "CurrencySymbol");
            if (Child(p, "CurrencyDigits") != null) m_file.CurrencyFormat.CurrencyDecimalDigits = Int(p, "CurrencyDigits");
            if (Child(p, "CurrencyCode") != null) m_file.CurrencySettings.CurrencyCode = Text(p, "CurrencyCode");
            if (Child(p, "CurrencySymbolPosition") != null) m_file.CurrencySettings.SymbolPosition = Int(p, "CurrencySymbolPosition");
        }

        /// <summary>MSPDI WorkFormat: 1 minutes, 2 hours, 3 days, 4 weeks, 5 months.</summary>
        internal static TimeUnitsEnum WorkUnits(int format)
        {
            // Code 2 and every code not listed fall to hours.
            switch (format)
            {
                case 1: return TimeUnitsEnum.MINUTES;
                case 3: return TimeUnitsEnum.DAYS;
                case 4: return TimeUnitsEnum.WEEKS;
                case 5: return TimeUnitsEnum.MONTHS;
                default: return TimeUnitsEnum.HOURS;
            }
        }

        private void ReadCalendars(XElement p)
        {
            var list = Child(p, "Calendars");
            if (list == null) return;
            // Derived calendars and their base UIDs are held until every calendar exists, so a
            // base listed after the calendar built on it is still found.
            var bases = new Dictionary<MPXCalendar, int>();
            foreach (var c in Children(list, "Calendar"))
            {
                var calendar = new MPXCalendar(m_file) { UniqueID = Int(c, "UID"), Name = Text(c, "Name") ?? "" };
                var weekDays = Child(c, "WeekDays");
                if (weekDays != null)
                    foreach (var wd in Children(weekDays, "WeekDay"))
                    {
                        // DayType 1 to 7 maps to Hours[0] to Hours[6]; DayType 2, for example,
                        // fills Hours[1].
                        int day = Int(wd, "DayType");
                        if (day >= 1 && day <= 7)
                        {
                            // The day's hours are replaced even when it is not working; intervals
                            // are read only when DayWorking is true.
                            calendar.Hours[day - 1] = new MPXCalendarHours(m_file, calendar);
                            if (Bool(wd, "DayWorking")) ReadWorkingTimes(wd, calendar.Hours[day - 1]);
                        }
                        else if (day == 0)
                            ReadException(wd, calendar); // the Project 2003 form of an exception
                    }
                var exceptions = Child(c, "Exceptions");
                if (exceptions != null)
                    foreach (var ex in Children(exceptions, "Exception")) ReadException(ex, calendar);
                // A calendar is a base calendar unless IsBaseCalendar is present and not true; a
                // missing BaseCalendarUID reads as -1.
                if (!Bool(c, "IsBaseCalendar", true)) bases[calendar] = Int(c, "BaseCalendarUID", -1);
                m_file.Calendars.Add(calendar);
            }
            // A resource calendar whose base is missing keeps its own week and counts as a base calendar.
            foreach (var b in bases)
                b.Key.BaseCalendar = m_file.getCalendarByUniqueID(b.Value);
            // A missing CalendarUID reads as -1; when no calendar matches, the header keeps its
            // existing calendar name.
            var projectCalendar = m_file.getCalendarByUniqueID(Int(p, "CalendarUID", -1));
            if (projectCalendar != null) m_file.ProjectHeader.Calendar = projectCalendar.Name;
        }

        /// <summary>
        /// The working times of a working day; a working day that lists none has the default
        /// working day.
        /// </summary>
        private void ReadWorkingTimes(XElement e, MPXCalendarHours hours)
        {
            var times = Child(e, "WorkingTimes");
            // A WorkingTimes element with no WorkingTime children is treated the same as a missing
            // one.
            if (times == null || !Children(times, "WorkingTime").Any())
            {
                MPXCalendar.SetDefaultHours(hours, m_file);
                return;
            }
            int n = 1;
            // At most three intervals are kept, numbered 1 to 3 in document order; any further
            // ones are ignored.
            foreach (var wt in Children(times, "WorkingTime").Take(3))
                hours.SetInterval(Time(Text(wt, "FromTime")), Time(Text(wt, "ToTime")), n++);
        }

        /// <summary>
        /// An exception over a date range. A daily, weekly or yearly (on a day of the month) one
        /// keeps its recurrence; a monthly one (on a day of the month, every n months) becomes one
        /// exception per day it falls on; other kinds cover the whole range.
        /// </summary>
        private void ReadException(XElement e, MPXCalendar calendar)
        {
            var period = Child(e, "TimePeriod");
            // An exception without a TimePeriod is dropped.
            if (period == null) return;
            // Only the dates count; any time of day on the bounds is discarded.
            DateTime from = Date(period, "FromDate").Date, to = Date(period, "ToDate").Date;
            // A missing Type reads as 1, and a Period of 0, negative or missing becomes 1.
            int type = Int(e, "Type", 1), every = Math.Max(1, Int(e, "Period", 1));
            int days = Int(e, "DaysOfWeek"), month = Int(e, "Month"), monthDay = Int(e, "MonthDay");
            // Type 6 keeps a weekly recurrence, type 2 a yearly one and type 1 a daily one; the
            // recurring types read here are stored as a single exception with their pattern.
            if (type == 1 || type == 2 || type == 6)
            {
                var x = AddException(e, calendar, from, to);
                x.Units = type == 6 ? MPXCalendarException.RecurrenceType.Week
                    : type == 2 ? MPXCalendarException.RecurrenceType.Year : MPXCalendarException.RecurrenceType.Day;
                x.Every = every;
                x.WeekDays = (MPXCalendarException.RecurrenceDays)days;
                // Only the month and day count; year 4 is a leap year, so 29 February is kept too.
                if (type == 2 && monthDay >= 1) x.YearDate = new DateTime(4, month + 1, monthDay);
                return;
            }
            // For any type other than 4 every day in the range falls, so those types end up as one
            // exception over the whole range.
            Func<DateTime, bool> falls = d => true;
            // A day falls when it is the given day of the month and a whole multiple of Period
            // months from the start month: starting in January with MonthDay 10 and Period 2, the
            // 10th of January and March fall but not February's.
            if (type == 4) falls = d => d.Day == monthDay && ((d.Year - from.Year) * 12 + d.Month - from.Month) % every == 0;
            var dates = new List<DateTime>();
            for (var d = from; d <= to; d = d.AddDays(1)) if (falls(d)) dates.Add(d);
            // When every day in the range falls, one range exception is written instead of one per
            // day; a type 4 exception whose range holds no matching day adds nothing.
            bool whole = dates.Count == (to - from).Days + 1;
            foreach (var d in whole ? new List<DateTime> { from } : dates)
                AddException(e, calendar, d, whole ? to : d);
        }

        private MPXCalendarException AddException(XElement e, MPXCalendar calendar, DateTime from, DateTime to)
        {
            // Each exception takes the element's Name and DayWorking flag, and a working exception
            // reads its own intervals into itself.
            var ex = calendar.addCalendarException();
            ex.FromDate = from;
            ex.ToDate = to;
            ex.Name = Text(e, "Name") ?? "";
            ex.IsWorking = Bool(e, "DayWorking");
            if (ex.IsWorking) ReadWorkingTimes(e, ex);
            return ex;
        }

        private void ReadTasks(XElement p)
        {
            var list = Child(p, "Tasks");
            // The open chain of ancestors for the outline, deepest last.
            var stack = new List<Task>();
            if (list != null)
                foreach (var e in Children(list, "Task"))
                {
                    // Tasks are added to the file in document order before their fields are read.
                    var t = m_file.addTask();
                    ReadTask(e, t);
                    // Keyed only after ReadTask has set the UID.
                    m_tasks[t.UniqueID] = t;
                    // The outline: a task is the child of the nearest task above it with a lower level.
                    while (stack.Count > 0 && stack[stack.Count - 1].OutlineLevel >= t.OutlineLevel) stack.RemoveAt(stack.Count - 1);
                    // Null tasks are neither attached nor pushed, so they never become parents.
                    // For levels 1, 2, 2, 1 the second level-2 task replaces the first on the
                    // stack, and the last level-1 task pops both.
                    if (stack.Count > 0 && !t.IsNull) stack[stack.Count - 1].addChildTask(t);
                    if (!t.IsNull) stack.Add(t);
                }
            Task projectTask;
            // UID 0 is taken as the project summary task when the document has one.
            if (!m_tasks.TryGetValue(0, out projectTask))
            {
                // A file without the project summary task gets one above its top-level tasks.
                var top = m_file.AllTasks.Cast<Task>().Where(t => !t.IsNull && t.ParentTask == null).ToList();
                // The made summary takes the header's title and dates, goes first in AllTasks, and
                // becomes the parent of every non-null top-level task.
                projectTask = new Task(m_file) { UniqueID = 0, ID = 0, Name = m_file.ProjectHeader.ProjectTab };
                projectTask.Start.Date = m_file.ProjectHeader.StartDate;
                projectTask.Finish.Date = m_file.ProjectHeader.FinishDate;
                m_file.AllTasks.Insert(0, projectTask);
                foreach (var t in top) projectTask.addChildTask(t);
            }
            m_file.ProjectTask = projectTask;

            // Links are read in a second pass because a predecessor may appear after the task that
            // names it.
            if (list != null)
                foreach (var e in Children(list, "Task"))
                {
                    var task = m_tasks[Int(e, "UID")];
                    foreach (var link in Children(e, "PredecessorLink"))
                    {
                        Task pred;
                        // A link to a UID with no task is skipped; a missing PredecessorUID reads
                        // as -1.
                        if (!m_tasks.TryGetValue(Int(link, "PredecessorUID", -1), out pred)) continue;
                        // The type is cast straight from the stored number; a missing Type means
                        // finish-to-start.
                        var type = (RelationEnum)Int(link, "Type", (int)RelationEnum.FINISH_START);
                        // LinkLag is used as stored, without the conversion Duration applies to
                        // xsd:duration text.
                        var lag = new MPPDuration(m_file, Int(link, "LinkLag"), Units(link, "LagFormat"));
                        // Each link is recorded on both ends: a predecessor on the task and a
                        // successor on the predecessor, with the same type and lag.
                        var r1 = task.addPredecessor(pred, m_file);
                        r1.Type = type;
                        r1.Duration = lag;
                        var r2 = pred.addSuccessor(task, m_file);
                        r2.ParentTask = pred;
                        r2.Type = type;
                        r2.Duration = lag;
                    }
                }
            // This pass also covers a summary task made above, which is not in m_tasks.
            foreach (Task t in m_file.AllTasks)
            {
                // A task with subtasks is a summary even where the file does not say so.
                if (t.ChildTasks.Count > 0) t.Summary.Bool = true;
                // The UID-keyed predecessor and successor lists are set from the lists built by
                // the links.
                t.UniqueIDPredecessors = t.Predecessors;
                t.UniqueIDSuccessors = t.Successors;
                // The UID and ID indexes keep the first task with a repeated key, while allTasks
                // keeps the last.
                if (!m_file.TasksUniqueIDs.ContainsKey(t.UniqueID)) m_file.TasksUniqueIDs.Add(t.UniqueID, t);
                if (!m_file.TasksIDs.ContainsKey(t.ID)) m_file.TasksIDs.Add(t.ID, t);
                m_file.allTasks[t.UniqueID] = t;
            }
        }

        private void ReadTask(XElement e, Task t)
        {
            var f = m_file;
            t.UniqueID = Int(e, "UID");
            t.ID = Int(e, "ID");
            // The displayed ID starts out equal to the stored ID.
            t.VisibleID = t.ID;
            t.IsNull = Bool(e, "IsNull");
            t.Name = Text(e, "Name") ?? "";
            t.m_WBS = Text(e, "WBS") ?? "";
            // Both the current and the original outline level start from the stored level.
            t.OutlineLevel = t.OutlineLevelOriginal = Int(e, "OutlineLevel");
            // Missing values fall back: priority 500, the file's default task type, and active.
            t.Priority = Int(e, "Priority", 500);
            t.Type = new MPPTaskType(f, Int(e, "Type", (int)f.DefaultSettings.DefaultTaskType));
            t.TaskMode = new MPPTaskMode(f, Bool(e, "Manual") ? MPPTaskModeEnum.Manual : MPPTaskModeEnum.Automatic);
            t.Active = new MPPBool(f, Bool(e, "Active", true));
            t.Summary = new MPPBool(f, Bool(e, "Summary"));
            t.Milestone = new MPPBool(f, Bool(e, "Milestone"));
            t.Critical = new MPPBool(f, Bool(e, "Critical"));
            t.Estimated = new MPPBool(f, Bool(e, "Estimated"));
            t.Recurring = new MPPBool(f, Bool(e, "Recurring"));
            // Every public property of RecurringTask whose name matches a child of RecurringData
            // is set by reflection: dates are parsed with the invariant culture and other types go
            // through Convert.ChangeType, whose exceptions are not caught here.
            var recurrence = Child(e, "RecurringData");
            if (recurrence != null)
            {
                var pattern = t.addRecurringTask();
                foreach (var p in typeof(RecurringTask).GetProperties().Where(p => Child(recurrence, p.Name) != null))
                    p.SetValue(pattern, p.PropertyType == typeof(DateTime) ? DateTime.Parse(Text(recurrence, p.Name), CultureInfo.InvariantCulture)
                        : Convert.ChangeType(Text(recurrence, p.Name), p.PropertyType, CultureInfo.InvariantCulture));
            }
            t.HideBar = new MPPBool(f, Bool(e, "HideBar"));
            t.Rollup = new MPPBool(f, Bool(e, "Rollup"));
            t.IgnoreResourceCalendar = new MPPBool(f, Bool(e, "IgnoreResourceCalendar"));
            t.Start = MppDate(e, "Start");
            t.Finish = MppDate(e, "Finish");
            // Early and late dates fall back to the task's start and finish when their elements
            // are missing.
            t.EarlyStart = new MPPDate(f, Child(e, "EarlyStart") != null ? Date(e, "EarlyStart") : t.Start.Date);
            t.EarlyFinish = new MPPDate(f, Child(e, "EarlyFinish") != null ? Date(e, "EarlyFinish") : t.Finish.Date);
            t.LateStart = new MPPDate(f, Child(e, "LateStart") != null ? Date(e, "LateStart") : t.Start.Date);
            t.LateFinish = new MPPDate(f, Child(e, "LateFinish") != null ? Date(e, "LateFinish") : t.Finish.Date);
            // Scheduled dates start as copies of the start and finish just read.
            t.ScheduledStart = new MPPDate(f, t.Start.Date);
            t.ScheduledFinish = new MPPDate(f, t.Finish.Date);
            t.ActualStart = MppDate(e, "ActualStart");
            t.ActualFinish = MppDate(e, "ActualFinish");
            t.Stop = MppDate(e, "Stop");
            t.Resume = MppDate(e, "Resume");
            t.Deadline = MppDate(e, "Deadline");
            t.ConstraintType = new MPPConstraintType(f, Int(e, "ConstraintType"));
            t.ConstraintDate = MppDate(e, "ConstraintDate");
            // Duration and ScheduledDuration both come from Duration, and the actual and remaining
            // durations share the same DurationFormat.
            t.Duration = Duration(e, "Duration", "DurationFormat");
            t.ScheduledDuration = Duration(e, "Duration", "DurationFormat");
            t.ActualDuration = Duration(e, "ActualDuration", "DurationFormat");
            t.RemainingDuration = Duration(e, "RemainingDuration", "DurationFormat");
            // LevelingDelay is used as stored, like LinkLag.
            t.LevelingDelay = new MPPDuration(f, Int(e, "LevelingDelay"), Units(e, "LevelingDelayFormat"));
            t.Work = new MPPWork(f, Span(e, "Work"));
            t.ActualWork = new MPPWork(f, Span(e, "ActualWork"));
            t.RemainingWork = new MPPWork(f, Span(e, "RemainingWork"));
            // Costs are stored in hundredths: a Cost of 12345 becomes 123.45.
            t.Cost = new MPPCost(f, Decimal(e, "Cost") / 100);
            t.FixedCost = new MPPCost(f, Decimal(e, "FixedCost") / 100);
            t.ActualCost = new MPPCost(f, Decimal(e, "ActualCost") / 100);
            t.RemainingCost = new MPPCost(f, Decimal(e, "RemainingCost") / 100);
            // Percentages are read as whole numbers; fractional text fails the integer parse and
            // reads as 0.
            t.PercentComplete = new MPPPercent(f, (decimal)Int(e, "PercentComplete"));
            t.PercentWorkComplete = new MPPPercent(f, (decimal)Int(e, "PercentWorkComplete"));
            t.PhysicalPercentComplete = new MPPPercent(f, (decimal)Int(e, "PhysicalPercentComplete"));
            // This uses the Summary flag as read from the element, before ReadTasks marks parents
            // with subtasks as summaries.
            t.PercentComplete.IsFromSummary = t.Summary.Bool;
            // Total slack is raw like the leveling delay and shown in the same unit as the task's
            // duration.
            t.TotalSlack = new MPPDuration(f, Int(e, "TotalSlack"), (int)t.Duration.Type);
            // This needs the calendars already read; a missing or unknown CalendarUID gives
            // whatever getCalendarByUniqueID returns for it.
            t.TaskCalendar = f.getCalendarByUniqueID(Int(e, "CalendarUID", -1));
            t.Notes = Text(e, "Notes") ?? "";
            // A plain-text copy of the notes is derived through RtfToText.
            t.m_notestext = MPPFile.RtfToText(t.Notes);
            t.Hyperlink = Text(e, "Hyperlink");
            t.HyperlinkAddress = Text(e, "HyperlinkAddress");
            t.HyperlinkSubAddress = Text(e, "HyperlinkSubAddress");
            // Only baseline number 0 is read; without it the baseline fields keep their values
            // from task creation.
            var baseline = Children(e, "Baseline").FirstOrDefault(b => Int(b, "Number") == 0);
            if (baseline != null)
            {
                t.BaselineStart = MppDate(baseline, "Start");
                t.BaselineFinish = MppDate(baseline, "Finish");
                t.BaselineDuration = Duration(baseline, "Duration", "DurationFormat");
                t.BaselineWork = new MPPWork(f, Span(baseline, "Work"));
                t.BaselineCost = new MPPCost(f, Decimal(baseline, "Cost") / 100);
            }
        }

        private void ReadResources(XElement p)
        {
            var list = Child(p, "Resources");
            if (list == null) return;
            foreach (var e in Children(list, "Resource"))
            {
                var r = m_file.addResource();
                var f = m_file;
                r.UniqueID = Int(e, "UID");
                r.ID = Int(e, "ID");
                r.IsNull = Bool(e, "IsNull");
                r.Name = Text(e, "Name") ?? "";
                r.Initials = Text(e, "Initials") ?? "";
                r.Group = Text(e, "Group") ?? "";
                r.Code = Text(e, "Code") ?? "";
                r.EmailAddress = Text(e, "EmailAddress") ?? "";
                r.MaterialLabel = Text(e, "MaterialLabel") ?? "";
                r.Notes = Text(e, "Notes") ?? "";
                r.Type = new MPPResourceType(f, (MPPResourceTypeEnum)Int(e, "Type", (int)MPPResourceTypeEnum.Work));
                // MaxUnits is a fraction: 1 becomes 100 percent and 0.5 becomes 50, with 100 when
                // missing.
                r.MaxUnits = new MPPPercent(f, Child(e, "MaxUnits") != null ? Decimal(e, "MaxUnits") * 100 : 100m);
                // Rates are used as stored, unlike CostPerUse, which is in hundredths like task
                // costs.
                r.StandardRate = new MPPCost(f, Decimal(e, "StandardRate"));
                r.OvertimeRate = new MPPCost(f, Decimal(e, "OvertimeRate"));
                r.CostPerUse = new MPPCost(f, Decimal(e, "CostPerUse") / 100);
                r.ResourceCalendar = f.getCalendarByUniqueID(Int(e, "CalendarUID", -1));
                // Only the name of the resource calendar's base is kept on the resource.
                if (r.ResourceCalendar != null && r.ResourceCalendar.BaseCalendar != null)
                    r.BaseCalendar = r.ResourceCalendar.BaseCalendar.Name;
                m_resources[r.UniqueID] = r;
            }
        }

        private void ReadAssignments(XElement p)
        {
            var list = Child(p, "Assignments");
            if (list == null) return;
            foreach (var e in Children(list, "Assignment"))
            {
                Task task;
                // An assignment whose task UID matches no task read is skipped entirely.
                if (!m_tasks.TryGetValue(Int(e, "TaskUID", -1), out task)) continue;
                var f = m_file;
                var a = new ResourceAssignment(f, task);
                a.AssignmentUniqueID = Int(e, "UID");
                // Units are a fraction like MaxUnits, 100 percent when missing, and the peak is
                // set from them straight away.
                a.Units = new MPPPercent(f, Child(e, "Units") != null ? Decimal(e, "Units") * 100 : 100m);
                a.SetPeak();
                // Assignment dates fall back to the task's start and finish.
                a.Start = new MPPDate(f, Child(e, "Start") != null ? Date(e, "Start") : task.Start.Date);
                a.Finish = new MPPDate(f, Child(e, "Finish") != null ? Date(e, "Finish") : task.Finish.Date);
                a.Work = new MPPWork(f, Span(e, "Work"));
                a.ActualWork = new MPPWork(f, Span(e, "ActualWork"));
                a.Cost = new MPPCost(f, Decimal(e, "Cost") / 100);
                a.ActualCost = new MPPCost(f, Decimal(e, "ActualCost") / 100);
                // Actual dates are set only when present, so missing ones keep the values given at
                // construction.
                if (Child(e, "ActualStart") != null) a.ActualStart = MppDate(e, "ActualStart");
                if (Child(e, "ActualFinish") != null) a.ActualFinish = MppDate(e, "ActualFinish");
                a.Notes = Text(e, "Notes") ?? "";
                a.WorkContour = new MPPWorkContour(f, (MPPWorkContourEnum)Int(e, "WorkContour"));
                // The assignment is added to its task and the file before its resource is looked
                // up, so an assignment without a resource is still kept.
                task.ResourceAssignments.Add(a);
                f.addResourceAssignment(a);
                Resource resource;
                // An assignment to no resource (ResourceUID -65535 in Project's files) keeps -1.
                if (m_resources.TryGetValue(Int(e, "ResourceUID", -1), out resource))
                {
                    // A found resource also gives the assignment its calendar and adds its name to
                    // the task's resource names.
                    resource.addResourceAssignment(a);
                    a.Calendar = resource.ResourceCalendar;
                    task.m_ResourceNames.AddNew(resource.Name);
                }
            }
        }
    }
}
