using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Writes an MPPFile as Microsoft Project XML (MSPDI), the elements in the schema's order; what
    /// MspdiReader reads comes back the same.
    /// </summary>
    internal class MspdiWriter
    {
        /// <summary>
        /// Shares the reader's namespace, so every element written here is found by MspdiReader.
        /// </summary>
        private static readonly XNamespace Ns = MspdiReader.Ns;
        private readonly MPPFile m_file;
        private readonly bool m_recurrence;

        /// <param name="recurrence">writes recurring tasks' patterns, which .mpp holds and MSPDI does not</param>
        internal MspdiWriter(MPPFile file, bool recurrence = false)
        {
            m_file = file;
            m_recurrence = recurrence;
        }

        internal void Write(Stream stream)
        {
            var f = m_file;
            var h = f.ProjectHeader;
            var s = f.DefaultSettings;
            var projectCalendar = f.GetProjectCalendar();
            // Elements are added in schema order. XElement skips null content, so the helpers
            // below return null to leave an element out, and nested sequences become child
            // elements in place. DefaultHoursInDay 7.5 gives MinutesPerDay 450. Tables are made
            // distinct after translation to English, since two local names can map to one English
            // name.
            var project = new XElement(Ns + "Project",
                E("SaveVersion", 14),
                E("Name", f.mFileName ?? ""),
                E("Title", h.ProjectTab),
                E("Company", h.Company),
                E("Manager", h.Manager),
                E("Author", h.Author),
                E("ScheduleFromStart", Bool(h.StartSoon)),
                Date("StartDate", h.StartDate),
                Date("FinishDate", h.FinishDate),
                E("CurrencyDigits", f.CurrencyFormat.CurrencyDecimalDigits),
                E("CurrencySymbol", f.CurrencyFormat.CurrencySymbol),
                E("CurrencyCode", f.CurrencySettings.getCurrencyName()),
                E("CurrencySymbolPosition", f.CurrencySettings.SymbolPosition),
                E("CalendarUID", projectCalendar.UniqueID),
                E("DefaultStartTime", Time(f.DateTimeSettings.DefaultStartTime)),
                E("DefaultFinishTime", Time(f.DateTimeSettings.DefaultEndTime)),
                E("MinutesPerDay", (int)Math.Round(s.DefaultHoursInDay * 60)),
                E("MinutesPerWeek", (int)Math.Round(s.DefaultHoursInWeek * 60)),
                E("DaysPerMonth", (int)Math.Round(s.DefaultDaysPerMonth)),
                E("DefaultTaskType", (int)s.DefaultTaskType),
                E("DurationFormat", MPPUtility.ToFileUnits(f.Options.Schedule.DurationTypeUnits)),
                E("WorkFormat", WorkFormat(f.Options.Schedule.WorkTypeUnits)),
                E("WeekStartDay", h.WeekStartDay),
                Date("StatusDate", h.StatusDate),
                E("NewTasksAreManual", Bool(s.DefaultTaskMode == MPPTaskModeEnum.Manual)),
                new XElement(Ns + "Views", f.Views.Values.Select(v => Named("View", StandardViews.English(f.Lang, StandardViews.ViewKey, v.Name)))),
                new XElement(Ns + "Filters", f.Filters.Select(x => Named("Filter", StandardViews.English(f.Lang, StandardViews.FilterKey, x.Name)))),
                new XElement(Ns + "Tables", f.Tables.Select(t => StandardViews.English(f.Lang, StandardViews.TableKey, t.Name)).Distinct().Select(n => Named("Table", n))),
                new XElement(Ns + "Calendars", f.Calendars.Select(WriteCalendar)),
                new XElement(Ns + "Tasks", f.AllTasks.Cast<Task>().Select(WriteTask)),
                new XElement(Ns + "Resources", f.AllResources.Cast<Resource>().Select(WriteResource)),
                new XElement(Ns + "Assignments", f.AllResourceAssignments.Cast<ResourceAssignment>().Select(WriteAssignment)));
            // CloseOutput false leaves the caller's stream open, because the caller owns it.
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
                new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), project).Save(writer);
        }

        #region values
        private static XElement E(string name, object value)
        {
            return new XElement(Ns + name, value);
        }

        /// <summary>A view, table or filter by its name: &lt;View&gt;&lt;Name&gt;Gantt Chart&lt;/Name&gt;&lt;/View&gt;.</summary>
        private static XElement Named(string element, string name)
        {
            return new XElement(Ns + element, E("Name", name));
        }

        private static int Bool(bool b)
        {
            return b ? 1 : 0;
        }

        /// <summary>A date, or nothing for "no date".</summary>
        private static XElement Date(string name, DateTime date)
        {
            // MinValue and MaxValue both mean "no date", so the element is left out. Dates are
            // written with no offset and no fractional seconds.
            if (date == DateTime.MinValue || date == DateTime.MaxValue) return null;
            return E(name, date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }

        private static XElement Date(string name, MPPDate date)
        {
            // A null MPPDate leaves the element out, just as MinValue does.
            return date == null ? null : Date(name, date.Date);
        }

        private static string Time(TimeSpan t)
        {
            // Gives the clock time of day: 8h30m gives 08:30:00. A span of 24 hours or more wraps,
            // so 25h gives 01:00:00.
            return new DateTime(1, 1, 1).Add(t).ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>A span as Project writes it: PT40H0M0S (hours not folded into days).</summary>
        private static string Span(TimeSpan span)
        {
            // The sign goes before PT: minus 90 minutes gives -PT1H30M0S. Days stay as hours, so 2
            // days 3 hours gives PT51H0M0S. Fractional seconds are dropped.
            var sign = span < TimeSpan.Zero ? "-" : "";
            span = span.Duration();
            return string.Format(CultureInfo.InvariantCulture, "{0}PT{1}H{2}M{3}S", sign, (long)span.TotalHours, span.Minutes, span.Seconds);
        }

        private static XElement Span(string name, MPPDuration d)
        {
            // A null duration is written as PT0H0M0S and is not left out.
            return E(name, Span(d != null ? d.Span() : TimeSpan.Zero));
        }

        private static XElement Span(string name, MPPWork w)
        {
            return E(name, Span(w != null ? w.Span() : TimeSpan.Zero));
        }

        private static string Cents(MPPCost cost)
        {
            // Costs are written in hundredths: 12.5 gives 1250, 12.345 gives 1234.5, and null
            // gives 0.
            return ((cost != null ? cost.Cost : 0) * 100).ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string Number(decimal d)
        {
            // Writes at most two decimals and drops trailing zeros: 1.0 gives 1, and 0.333 gives
            // 0.33.
            return d.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static int WorkFormat(TimeUnitsEnum units)
        {
            // Hours, and any unit not listed, fall back to 2.
            switch (units)
            {
                case TimeUnitsEnum.MINUTES: return 1;
                case TimeUnitsEnum.DAYS: return 3;
                case TimeUnitsEnum.WEEKS: return 4;
                case TimeUnitsEnum.MONTHS: return 5;
                default: return 2;
            }
        }
        #endregion

        private XElement WriteCalendar(MPXCalendar c)
        {
            // BaseCalendarUID -1 marks a calendar with no base. WeekDays is left out when no day
            // has its own hours, and a day with null hours gets no WeekDay. DayType is the index
            // plus one, so index 0 is DayType 1. A day counts as working only when it has some
            // interval time.
            return new XElement(Ns + "Calendar",
                E("UID", c.UniqueID),
                E("Name", c.Name),
                E("IsBaseCalendar", Bool(c.IsBaseCalendar)),
                E("BaseCalendarUID", c.BaseCalendar != null ? c.BaseCalendar.UniqueID : -1),
                c.Hours.All(d => d == null) ? null : new XElement(Ns + "WeekDays", Enumerable.Range(0, 7).Where(d => c.Hours[d] != null).Select(d =>
                    new XElement(Ns + "WeekDay",
                        E("DayType", d + 1),
                        E("DayWorking", Bool(c.Hours[d].IntervalTotal > 0)),
                        WorkingTimes(c.Hours[d])))),
                c.Exceptions.Count == 0 ? null : new XElement(Ns + "Exceptions", c.Exceptions.Select(WriteException)));
        }

        /// <summary>
        /// An exception with its recurrence: daily (Type 1) every Period days, weekly (Type 6) on
        /// DaysOfWeek every Period weeks, or yearly (Type 2) on Month/MonthDay.
        /// </summary>
        private static XElement WriteException(MPXCalendarException x)
        {
            // Only week and year units get their own types; every other unit is written as daily.
            bool weekly = x.Units == MPXCalendarException.RecurrenceType.Week, yearly = x.Units == MPXCalendarException.RecurrenceType.Year;
            // A yearly exception with no YearDate takes its month and day from FromDate.
            var yearDate = x.YearDate == DateTime.MinValue ? x.FromDate : x.YearDate;
            // ToDate is moved to 23:59 so its last day is covered. Month is zero-based, so March
            // gives 2. Period is at least 1, so Every 0 gives 1, and yearly exceptions have no
            // Period. Working times are written only for a working exception.
            return new XElement(Ns + "Exception",
                E("EnteredByOccurrences", 0),
                new XElement(Ns + "TimePeriod", Date("FromDate", x.FromDate.Date), Date("ToDate", x.ToDate.Date.AddHours(23).AddMinutes(59))),
                E("Occurrences", 1),
                E("Name", x.Name ?? ""),
                E("Type", weekly ? 6 : yearly ? 2 : 1),
                yearly ? null : E("Period", Math.Max(1, x.Every)),
                weekly ? E("DaysOfWeek", (int)x.WeekDays) : null,
                yearly ? E("Month", yearDate.Month - 1) : null,
                yearly ? E("MonthDay", yearDate.Day) : null,
                E("DayWorking", Bool(x.IsWorking)),
                x.IsWorking ? WorkingTimes(x) : null);
        }

        private static XElement WorkingTimes(MPXCalendarHours hours)
        {
            var ranges = hours.Ranges();
            // With no ranges this returns null, so WorkingTimes is left out.
            if (ranges.Count == 0) return null;
            // An end of 24:00 or later is written as 00:00:00, the day's midnight end; Time alone
            // would wrap 25:00 to 01:00:00.
            return new XElement(Ns + "WorkingTimes", ranges.Select(r =>
                new XElement(Ns + "WorkingTime", E("FromTime", Time(r.Item1)), E("ToTime", Time(r.Item2 >= TimeSpan.FromDays(1) ? TimeSpan.Zero : r.Item2)))));
        }

        private XElement WriteTask(Task t)
        {
            // A task with no duration gets the days format. The same value fills
            // LevelingDelayFormat when there is no leveling delay.
            var durationFormat = MPPUtility.ToFileUnits(t.Duration != null ? t.Duration.Type : TimeUnitsEnum.DAYS);
            // TotalSlack, LevelingDelay and LinkLag are written as the raw MppValue, not as PT
            // spans. Percentages round to the nearest whole with halves going to even, so 2.5
            // gives 2. Predecessors with no RelTask are skipped, and each link becomes a direct
            // child of Task. A task with no Active value counts as active.
            return new XElement(Ns + "Task",
                E("UID", t.UniqueID),
                E("ID", t.ID),
                E("Name", t.Name ?? ""),
                E("Type", t.Type != null ? (int)t.Type.TaskType : 0),
                E("IsNull", Bool(t.IsNull)),
                E("WBS", t.WBS ?? ""),
                E("OutlineLevel", t.OutlineLevel),
                E("Priority", t.Priority),
                Date("Start", t.Start),
                Date("Finish", t.Finish),
                Span("Duration", t.Duration),
                E("DurationFormat", durationFormat),
                Span("Work", t.Work),
                Date("Stop", t.Stop),
                Date("Resume", t.Resume),
                E("Recurring", Bool(t.Recurring != null && t.Recurring.Bool)),
                E("Estimated", Bool(t.Estimated != null && t.Estimated.Bool)),
                E("Milestone", Bool(t.Milestone != null && t.Milestone.Bool)),
                E("Summary", Bool(t.Summary != null && t.Summary.Bool)),
                E("Critical", Bool(t.Critical != null && t.Critical.Bool)),
                Date("EarlyStart", t.EarlyStart),
                Date("EarlyFinish", t.EarlyFinish),
                Date("LateStart", t.LateStart),
                Date("LateFinish", t.LateFinish),
                E("TotalSlack", (long)(t.TotalSlack != null ? t.TotalSlack.MppValue : 0)),
                E("FixedCost", Cents(t.FixedCost)),
                E("PercentComplete", t.PercentComplete != null ? (int)Math.Round(t.PercentComplete.Percent) : 0),
                E("PercentWorkComplete", t.PercentWorkComplete != null ? (int)Math.Round(t.PercentWorkComplete.Percent) : 0),
                E("Cost", Cents(t.Cost)),
                Date("ActualStart", t.ActualStart),
                Date("ActualFinish", t.ActualFinish),
                Span("ActualDuration", t.ActualDuration),
                E("ActualCost", Cents(t.ActualCost)),
                Span("ActualWork", t.ActualWork),
                Span("RemainingDuration", t.RemainingDuration),
                Span("RemainingWork", t.RemainingWork),
                E("RemainingCost", Cents(t.RemainingCost)),
                E("ConstraintType", t.ConstraintType != null ? (int)t.ConstraintType.Type : 0),
                E("CalendarUID", t.TaskCalendar != null ? t.TaskCalendar.UniqueID : -1),
                Date("ConstraintDate", t.ConstraintDate),
                Date("Deadline", t.Deadline),
                E("LevelingDelay", (long)(t.LevelingDelay != null ? t.LevelingDelay.MppValue : 0)),
                E("LevelingDelayFormat", t.LevelingDelay != null ? MPPUtility.ToFileUnits(t.LevelingDelay.Type) : durationFormat),
                t.Hyperlink != null ? E("Hyperlink", t.Hyperlink) : null,
                t.HyperlinkAddress != null ? E("HyperlinkAddress", t.HyperlinkAddress) : null,
                t.HyperlinkSubAddress != null ? E("HyperlinkSubAddress", t.HyperlinkSubAddress) : null,
                E("IgnoreResourceCalendar", Bool(t.IgnoreResourceCalendar != null && t.IgnoreResourceCalendar.Bool)),
                string.IsNullOrEmpty(t.Notes) ? null : E("Notes", t.Notes),
                E("HideBar", Bool(t.HideBar != null && t.HideBar.Bool)),
                E("Rollup", Bool(t.Rollup != null && t.Rollup.Bool)),
                E("PhysicalPercentComplete", t.PhysicalPercentComplete != null ? (int)Math.Round(t.PhysicalPercentComplete.Percent) : 0),
                t.Predecessors == null ? null : t.Predecessors.Where(r => r.RelTask != null).Select(r =>
                    new XElement(Ns + "PredecessorLink",
                        E("PredecessorUID", r.RelTask.UniqueID),
                        E("Type", (int)r.Type),
                        E("CrossProject", 0),
                        E("LinkLag", (long)(r.Duration != null ? r.Duration.MppValue : 0)),
                        E("LagFormat", MPPUtility.ToFileUnits(r.Duration != null ? r.Duration.Type : TimeUnitsEnum.DAYS)))),
                BaselineOf(t),
                E("Active", Bool(t.Active == null || t.Active.Bool)),
                E("Manual", Bool(t.IsManual)),
                m_recurrence ? RecurrenceOf(t) : null);
        }

        /// <summary>A recurring task's pattern, as the Recurring Task Information dialog set it: RecurringTask's values by name.</summary>
        private static XElement RecurrenceOf(Task t)
        {
            if (t.RecurringTask == null) return null;
            // Every public property of RecurringTask becomes an element named after that property.
            // DateTime properties go through Date, so MinValue and MaxValue are left out.
            return new XElement(Ns + "RecurringData", typeof(RecurringTask).GetProperties().Select(p => p.PropertyType == typeof(DateTime)
                ? Date(p.Name, (DateTime)p.GetValue(t.RecurringTask)) : E(p.Name, p.GetValue(t.RecurringTask))));
        }

        private static XElement BaselineOf(Task t)
        {
            // Only baseline number 0 is written, and only when the task has some baseline value.
            if (!t.hasBaselineAny) return null;
            return new XElement(Ns + "Baseline",
                E("Number", 0),
                Date("Start", t.BaselineStart),
                Date("Finish", t.BaselineFinish),
                Span("Duration", t.BaselineDuration),
                E("DurationFormat", MPPUtility.ToFileUnits(t.BaselineDuration != null ? t.BaselineDuration.Type : TimeUnitsEnum.DAYS)),
                Span("Work", t.BaselineWork),
                E("Cost", Cents(t.BaselineCost)));
        }

        private static XElement WriteResource(Resource r)
        {
            // MaxUnits is the percent as a fraction: 100% gives 1, 50% gives 0.5, and none gives
            // 1. Rates are plain amounts, while CostPerUse is in hundredths. A resource with no
            // type is written as Work, and CalendarUID -1 means no calendar.
            return new XElement(Ns + "Resource",
                E("UID", r.UniqueID),
                E("ID", r.ID),
                E("Name", r.Name ?? ""),
                E("Type", r.Type != null ? (int)r.Type.ResourceType : (int)MPPResourceTypeEnum.Work),
                E("IsNull", Bool(r.IsNull)),
                E("Initials", r.Initials ?? ""),
                E("MaterialLabel", r.MaterialLabel ?? ""),
                E("Code", r.Code ?? ""),
                E("Group", r.Group ?? ""),
                E("EmailAddress", r.EmailAddress ?? ""),
                E("MaxUnits", Number((r.MaxUnits != null ? r.MaxUnits.Percent : 100m) / 100)),
                E("StandardRate", Number(r.StandardRate != null ? r.StandardRate.Cost : 0)),
                E("OvertimeRate", Number(r.OvertimeRate != null ? r.OvertimeRate.Cost : 0)),
                E("CostPerUse", Cents(r.CostPerUse)),
                E("CalendarUID", r.ResourceCalendar != null ? r.ResourceCalendar.UniqueID : -1),
                string.IsNullOrEmpty(r.Notes) ? null : E("Notes", r.Notes));
        }

        private static XElement WriteAssignment(ResourceAssignment a)
        {
            // Units is a fraction like MaxUnits. No units counts as 100%, and no contour counts as
            // Flat.
            return new XElement(Ns + "Assignment",
                E("UID", a.AssignmentUniqueID),
                E("TaskUID", a.TaskUniqueId),
                // Project writes an assignment to no resource with this resource UID.
                E("ResourceUID", a.Resource != null ? a.Resource.UniqueID : -65535),
                E("ActualCost", Cents(a.ActualCost)),
                Date("ActualFinish", a.ActualFinish),
                Date("ActualStart", a.ActualStart),
                Span("ActualWork", a.ActualWork),
                E("Cost", Cents(a.Cost)),
                Date("Finish", a.Finish),
                string.IsNullOrEmpty(a.Notes) ? null : E("Notes", a.Notes),
                Date("Start", a.Start),
                E("Units", Number((a.Units != null ? a.Units.Percent : 100m) / 100)),
                Span("Work", a.Work),
                E("WorkContour", (int)(a.WorkContour != null ? a.WorkContour.WorkContour : MPPWorkContourEnum.Flat)));
        }
    }
}
