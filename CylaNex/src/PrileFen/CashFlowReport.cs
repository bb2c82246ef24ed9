/*
 * Builds a weekly cash-flow crosstab for a project file, with visible tasks plus a Total row as
 * rows and Sunday-start weeks plus a Total column as columns. The constructor sets up print
 * settings and the RTF header and footer, then ProcessFile fills Items and HItems and fills each
 * cell through ComputeCostForSpecificWeek. ExportCSV writes the finished grid as quoted currency
 * strings. AsHtmlPackage splits the same grid into pages with MakeCalculations and SetPages and
 * renders each page through DrawPage, DrawTimescale and DrawItem. The page layout fields are reset
 * on each AsHtmlPackage call, and TaskWidth is read when columns per page are counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using Velvario.Print;
using CylaNex;
using ValdeTra.Support;
using ValdeTra.Mpp;

namespace PrileFen
{
    /// <summary>
    /// The grid is computed once, inside the constructor, so an instance shows the file as it was
    /// when the report was built.
    /// </summary>
    public class CashFlowReport : ReportBase
    {
        /// <summary>
        /// Holds the name and company passed in by the caller; the constructor reads only Name.
        /// </summary>
        public struct rpDefinition
        {
            private string mReportName;

            public string Name
            {
                get { return mReportName; }
                set { mReportName = value; }
            }

            private string mCompany;

            public string Company
            {
                get { return mCompany; }
                set { mCompany = value; }
            }
        }

        /// <summary>
        /// A copy of the definition given to the constructor.
        /// </summary>
        public rpDefinition Definition;

        private string sTReportName;           // Report Name
        private string sTCompany;              // Company Name
        /// <summary>
        /// The Sunday on or before the file's EarliestStart; the first week column starts here.
        /// </summary>
        private DateTime dtStartDate;          // First Task's start week
        /// <summary>
        /// An exclusive bound for the week columns, set a week past the finish so the finish week
        /// still gets a column.
        /// </summary>
        private DateTime dtFinishDate;         // Last Task's end week
        /// <summary>
        /// CFItem rows, in task order; when any task row exists, the last entry is the Total row,
        /// whose task is null.
        /// </summary>
        public ValdeTra.Support.Collections.ArrayList Items;
        /// <summary>
        /// CFHItem columns; the final Total column keeps DateTime.MinValue as its date, and every
        /// loop uses that value to tell it apart from a week.
        /// </summary>
        public ValdeTra.Support.Collections.ArrayList HItems;
        /// <summary>
        /// Counts the pages drawn in the current AsHtmlPackage call; 0 selects the fixed top margin
        /// for the first table.
        /// </summary>
        private int _pageIndex;
        private int _rowsOnPage;
        private int _columnsOnPage;

        private MPPFile mReportFile = null;

        /// <summary>
        /// mReportFile must be set and Items and HItems created before ProcessFile runs at the end,
        /// because ProcessFile reads the file and appends to both lists.
        /// </summary>
        public CashFlowReport(MPPFile _file, AdvancedPrintSettings _APS, rpDefinition _Definition, ClassType _ClassType = ClassType.Task) : base(_file)
        {
            mReportFile = _file;

            ReportType = ReportTypesEnum.rtCrosstab;
            ReportDest = ReportDestinationEnum.rdWin;
            ReportImg = ReportImageEnum.riCrossTab;
            Name = _Definition.Name;
            ParentFile = _file;

            // The view takes its file from _APS rather than from _file.
            ViewData g_View = new ViewData();                               // create ViewData

            g_View.mFile = _APS.mFile;                                      // set the ViewData mFile as the AdvancedPrintSettings one

            PageSettings = new AdvancedPrintSettings(SettingType.Report, ScreenTypes.None, g_View);            // Store these options for future printing/previewing
            PageSettings.ReportName = Name;
            PageSettings.ViewName = Name;
            PageSettings.HasBorder = true;
            PageSettings.HasTimescale = false;
            PageSettings.HasPrintButton = true;
            PageSettings.HasPrintPreviewButton = true;
            PageSettings.HasScaling = true;                                 // set print layou options
            PageSettings.HasScalingFitInto = false;
            PageSettings.Borders = BordersType.None;

            string header = CylaNex.Global.lang.HPVDictionary["kReports_AsOf"].ToString();

            g_View.AdvancedPrintSettings = PageSettings;                    // link this Settings to the ViewData
            g_View.Header_RTF_Left = "";
            // A centered RTF header whose text holds &[...] tokens for report, as-of date, project
            // title and manager rather than literal values.
            g_View.Header_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}" +
                                       "{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1" +
                                       "\\pard\\qc\\f0\\fs16" + "&[Report] " + "&[AsOf] " + "&[Date]" + "\\par" +
                                       "&[Project Title]" + "\\par" + "&[Manager]" + "\\par\\par}";
            g_View.Header_RTF_Right = "";

            g_View.Footer_RTF_Left = "";
            // The centered RTF footer holds only the &[Page] token.
            g_View.Footer_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}" +
                                       "{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1" +
                                       "\\pard\\qc\\f0\\fs16 Page &[Page]" + "\\par}";
            g_View.Footer_RTF_Right = "";

            Definition = _Definition;
            ReportClassType = _ClassType;

            Items = new ValdeTra.Support.Collections.ArrayList();
            HItems = new ValdeTra.Support.Collections.ArrayList();
            ProcessFile();
        }

        /// <summary>
        /// Sums one task's cost for the half-open week [start, next). Each assignment on this task
        /// that has a resource contributes its scaled work times the standard rate. For Work
        /// resources on tasks with non-zero duration, it also contributes a share of the assignment
        /// cost. When firstUse is true, per-use costs and the task's fixed cost are added as well.
        /// Callers pass firstUse only for the week that holds the task start, so one-time costs are
        /// counted in exactly that week.
        /// </summary>
        private decimal ComputeCostForSpecificWeek(Task task, DateTime start, DateTime  next, bool firstUse)
        {
            decimal Cost = 0;
            foreach (ResourceAssignment assignment in task.ResourceAssignments) {
                // Assignments whose Task is another task, or that have no resource, add nothing.
                if (assignment != null && assignment.Task == task && assignment.Resource != null)
                {
                    // The time-phased work inside the week, scaled by peak units; for example, 10
                    // with peak units 0.5 becomes 5 before the rate is applied.
                    MPXDuration duration = assignment.TPDList.GetDurationForInterval(start, next, false);
                    duration.Duration = duration.Duration * (double)(assignment.AssignmentPeakUnits);

                    Cost += (decimal)duration.Duration * assignment.Resource.StandardRate.Cost;
                    // Zero-duration tasks skip this branch, which also keeps the division below
                    // away from a zero duration.
                    if (assignment.Resource.Type.ResourceType == ExtResourceType.Work && task.Duration.Duration > 0)
                    {
                        double durationHours = 0;
                        // Walks each day of the week, keeping only days from the task's start date
                        // to its finish; on the start day, hours are counted from the start time
                        // rather than from midnight.
                        for (DateTime day = start; day < next; day = day.AddDays(1)){
                            if ((day >= task.Start.Date.Date) && (day <= task.Finish)){
                                durationHours += task.GetCalendar(false).GetHoursTillDayEnd(day < task.Start ? task.Start : day);
                            }
                        }
                        // A task that starts in this week and finishes by its end gets its whole
                        // assignment cost here. Otherwise the cost is spread by hours: with a cost
                        // of 800, MppValue / 600 giving 40, and 16 hours found this week, the week
                        // gets 800 / 40 * 16 = 320.
                        if (task.Finish <= next && firstUse)
                            Cost += assignment.Cost.Cost;
                        else
                            Cost += (assignment.Cost.Cost / (decimal)(task.Duration.MppValue / 600)
                                   * (decimal)durationHours);
                    }
                    if (firstUse) {
                        Cost += assignment.CostPerUseCalculated;
                        // Zero-duration tasks never reach the proportional branch, so their
                        // assignment cost is added once in the start week here.
                        if (assignment.Resource.Type.ResourceType == ExtResourceType.Work && task.Duration.Duration == 0)
                        {
                            // Task is 0 duration but assignment should count
                            Cost += assignment.Cost.Cost;
                        }
                    }
                }
            }
            // count the fixed cost on the task
            if (firstUse)
            {
                // The fixed cost is counted once, in the start week only.
                Cost += task.FixedCost.Cost;
            }
            return Cost;
        }

        /// <summary>
        /// Runs in four passes: visible task rows, then week columns, then each task row's cells,
        /// and finally the Total row's cells.
        /// </summary>
        private void ProcessFile()
        {
            // Copy the File Reference
            sTReportName = mReportFile.ProjectHeader.ProjectTab;
            sTCompany = mReportFile.ProjectHeader.Company;

            // Fill-in the Tasks
            dtStartDate = GetSunday(mReportFile.EarliestStart);
            // Seven days are added before the snap to Sunday so the finish week is included under
            // the exclusive bound. For example, a Wednesday-10th finish becomes Wednesday 17th,
            // which snaps to Sunday 14th, so the last column is the week of the 7th.
            dtFinishDate = GetSunday(mReportFile.ProjectHeader.FinishDate.AddDays(7));

            CFItem Item = null;
            foreach (Task task in mReportFile.AllTasks) {
                bool visible = true;
                Task parent = task.ParentTask;
                // Tasks with UniqueID 0 or below, and null tasks, get no row.
                if (task.UniqueID > 0 && !task.IsNull)
                {
                    // A task is hidden when any ancestor with a positive UniqueID is collapsed;
                    // the walk stops at the first ancestor whose UniqueID is 0 or below.
                    while (parent != null && parent.UniqueID > 0)
                    {
                        if (parent.Collapsed)
                        {
                            visible = false;
                            break;
                        }
                        parent = parent.ParentTask;
                    }
                    if (visible)
                    {
                        Item = new CFItem();
                        Item.task = task;
                        Item.name = "";
                        // Five spaces per outline level; the HTML cells use white-space: pre, so
                        // this indentation survives rendering.
                        for (int k = 0; k < task.OutlineLevel; k++) Item.name += "     ";
                        Item.name += task.Name;
                        Items.Add(Item);
                    }
                }
            }

            // The Total row exists only when there is at least one task row, which is why later
            // writes to the last item first check Items.Count.
            if (Items.Count > 0)
            {
                Item = new CFItem();
                Item.name = "Total";
                Items.Add(Item);
            }

            CFHItem HItem = null;
          
            String dateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // Shortens a four-digit year to two digits to keep week labels narrow; patterns
            // without "yyyy" stay as they are.
            dateFormat = dateFormat.Replace("yyyy", "yy");
            for (DateTime date = dtStartDate; date < dtFinishDate; date = date.AddDays(7))
            {
                HItem = new CFHItem();
                HItem.date = date;
                HItem.name = date.ToString(dateFormat);
                HItems.Add(HItem);
            }
            // The Total column is appended last, and its date stays DateTime.MinValue.
            HItem = new CFHItem();
            HItem.name = "       Total";
            HItems.Add(HItem);

            // Fill task values
            decimal Total;
            int k1 = 0;
            foreach (CFItem item in Items)
            {
                // Fill each task hours
                Total = 0.0M;
                // Sized to HItems.Count, so k1 matches the column index used by DrawItem and
                // ExportCSV.
                item.values = new decimal[HItems.Count];
                k1 = 0;
                foreach (CFHItem itemH in HItems)
                {
                    // The Total row, whose task is null, is skipped here; its values stay zero
                    // until the second pass below fills them.
                    if (item.task != null)
                    {
                        if (itemH.date > DateTime.MinValue)
                        {
                            DateTime dtNextWeek = itemH.date.AddDays(7);
                            // firstUse is true only for the week with date <= Start < date + 7.
                            bool firstUse = itemH.date <= item.task.Start && (item.task.Start < dtNextWeek);
                            decimal Cost = ComputeCostForSpecificWeek(item.task, itemH.date, dtNextWeek, firstUse);
                            item.values[k1] = Cost;
                            // Summary rows are still computed but marked hidden, so they stay out
                            // of the row total and DrawItem renders blank cells for them.
                            item.hidden = item.task.Summary;
                            if (!item.hidden) Total += Cost;
                        }
                        else
                        {
                            // The Total column is last in HItems, so by this point Total holds the
                            // sum of every week cell for a non-summary row.
                            item.values[k1] = Total;
                        }
                        k1++;
                    }
                }
            }
            // Builds the Total row column by column from AllTasks rather than Items, so tasks
            // under collapsed parents still count; summary tasks are excluded.
            Total = 0.0M;
            k1 = 0;
            decimal EachTotal;
            foreach (CFHItem itemH in HItems)
            {
                EachTotal = 0.0M;
                if (itemH.date > DateTime.MinValue)
                {
                    DateTime dtNextWeek = itemH.date.AddDays(7);
                    foreach (Task task in mReportFile.AllTasks) {
                        if (!task.IsNull && task.UniqueID > 0 &&
                            !task.Summary)
                        {
                            bool firstUse = itemH.date <= task.Start && (task.Start < dtNextWeek);
                            EachTotal += ComputeCostForSpecificWeek(task, itemH.date, dtNextWeek, firstUse);
                        }
                    }
                    // Each week sum goes into the last Items entry, the Total row, and also
                    // accumulates into the grand total written to its Total column.
                    if (Items.Count > 0)
                    {
                        Total += EachTotal;
                        (Items[Items.Count - 1] as CFItem).values[k1] = EachTotal;
                    }
                }
                else if (Items.Count > 0)
                    (Items[Items.Count - 1] as CFItem).values[k1] = Total;
                k1++;
            }
        }

        /// <summary>
        /// Wraps a value in double quotes so a separator inside it stays in one CSV field.
        /// </summary>
        public string CEscape(string _input)
        {
         return "\"" + _input + "\"";
        }
     
        public override bool CanExportCSV
        {
         get
         {
          return true;
         }
        }
     
        /// <summary>
        /// Writes a header row of week labels, one row per task row, then the Total row, with a
        /// separator after every field, including the last field of each line. The new
        /// NumberFormatInfo uses invariant separators, so 1234.5 becomes "1,234.50" after the
        /// currency symbol, whatever the current culture.
        /// </summary>
        public override void ExportCSV(Stream FileName)
        {
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalDigits = 2;
            // The field separator comes from the base class's CommaInternational.
            string local_CommaInternational = CommaInternational;

            StreamWriter eCSV = new StreamWriter(FileName);

            // Write Header
            eCSV.Write("Task Name" + local_CommaInternational);
            foreach(CFHItem Item in HItems)
            {
                eCSV.Write(Item.name + local_CommaInternational);
            }
            eCSV.WriteLine();
            int i = 0;
            foreach (CFItem item in Items)
            {
                Task taskItem = item.task;
                // The Total row has a null task, so it is skipped here and written separately
                // below.
                if (taskItem != null && !taskItem.IsNull)
                {
                    eCSV.Write(CEscape(taskItem.Name) + local_CommaInternational);
                    // i advances only when a row is written. ProcessFile adds only non-null tasks
                    // ahead of the final Total, so Items[i] here is the current item.
                    foreach (decimal k in ( Items[i++] as CFItem).values)
                    {
                        eCSV.Write(CEscape(mReportFile.CurrencySettings.CurrencySymbol + k.ToString("N", nfi)));
                        eCSV.Write(local_CommaInternational);
                    }
                    eCSV.WriteLine();
                }
            }
            if (Items.Count > 0)
            {
                eCSV.Write(CEscape((Items[Items.Count - 1] as CFItem).name) + local_CommaInternational);
                foreach (decimal k in (Items[Items.Count - 1] as CFItem).values)
                {
                    eCSV.Write(CEscape(mReportFile.CurrencySettings.CurrencySymbol + k.ToString("N", nfi)));
                    eCSV.Write(local_CommaInternational);
                }
                eCSV.WriteLine();
            }
            // Disposing the writer flushes it and also closes the stream the caller passed in.
            eCSV.Dispose();
        }
     
        public override bool CanExportXML
        {
         get
         {
          return false;
         }
        }

        /// <summary>
        /// Writes nothing; CanExportXML reports false for this report.
        /// </summary>
        public override void ExportXML(string FileName)
        {
        }

        public override bool CanExportRTF
        {
         get
         {
          return false;
         }
        }

        /// <summary>
        /// Writes nothing; CanExportRTF reports false for this report.
        /// </summary>
        public override void ExportRTF(string FileName)
        {
        }

        /// <summary>
        /// DayOfWeek counts Sunday as 0, so this steps back by days since Sunday; a Wednesday (3)
        /// moves back three days. The time of day is kept.
        /// </summary>
        public DateTime GetSunday(DateTime date)
        {
            return date.AddDays(-1 * (int)date.DayOfWeek);
        }

        /// <summary>
        /// Produces one XHTML document with every page as a separate table, one after another. The
        /// embedded getRowsBounds script returns the bottom coordinate of every tr, joined with
        /// commas.
        /// </summary>
        public override CylaNex.ReportBase.ReportAsHtmlPackage AsHtmlPackage(MPPSize pageContentSizeInPixels)
        {
            CylaNex.ReportBase.ReportAsHtmlPackage report = new ReportAsHtmlPackage();
            StringBuilder sb = new StringBuilder("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n" +
                                                 "<html lang=\"en\" xml:lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\">\r\n" +
                                                 "    <head>\r\n" +
                                                 "        <title></title>\r\n" +
                                                 "        <meta content=\"text/html;charset=utf-8\" http-equiv=\"Content-Type\"/>\r\n" +
                                                 "        <script type=\"text/javascript\">\r\n" +
                                                 "            var getRowsBounds = function (){\r\n" +
                                                 "                var ret = [];\r\n" +
                                                 "                var rows = document.getElementsByTagName('tr');\r\n" +
                                                 "                for (var row = 0; row < rows.length; row++){\r\n" +
                                                 "                    ret.push(rows[row].getBoundingClientRect().bottom);\r\n" +
                                                 "                }\r\n" +
                                                 "                return ret.join();\r\n" +
                                                 "            }\r\n" +
                                                 "        </script>\r\n" +
                "        <style type=\"text/css\">\r\n" +
                "            td{\r\n" +
                "                white-space: pre;\r\n" +
                "                padding: 0 " + cellPadding + "px;\r\n" +
                "                font-size: 13px;\r\n" +
                "            }\r\n" +
                "        </style>\r\n" +
                "    </head>\r\n" +
                "    <body style='margin: 0; padding: 0;'>");
            // Clears the page list and counters so a repeated call does not append to the previous
            // call's pages.
            _pagesInfo.Clear();
            _pageIndex = 0;
            _padding = 29;
            MakeCalculations(pageContentSizeInPixels);
            SetPages();
            // The phone margin is set after SetPages and before drawing, since only DrawPage reads
            // _padding.
            if (iOSDevice == iOSDevice.Phone) _padding = 32;
            for (int i = 0; i < _pagesInfo.Count; i++) DrawPage(sb, i, pageContentSizeInPixels);
            sb.Append("</body></html>");
            report.contentHtml = sb.ToString();
            return report;
        }

        /// <summary>
        /// Defaults to Pad; Phone selects slightly shorter rows and a larger margin between tables.
        /// </summary>
        public iOSDevice iOSDevice
        {
            get; set;
        } = iOSDevice.Pad;
        /// <summary>
        /// Horizontal padding, in pixels, on both sides of every td, written into the page style.
        /// </summary>
        int cellPadding = 10;
        /// <summary>
        /// Top margin for every table after the first, lowered by 0.2 px for each page drawn.
        /// </summary>
        float _padding = 29;

        public DateTime StartDate
        {
            get
            {
                return dtStartDate;
            }
        }

        public DateTime FinishDate
        {
            get
            {
                return dtFinishDate;
            }
        }

        public float TaskHeight { get; set; }

        /// <summary>
        /// Width reserved for the name column when MakeCalculations counts the week columns per
        /// page.
        /// </summary>
        public float TaskWidth { get; set; }

        /// <summary>
        /// One entry per page, holding inclusive column and row index ranges into HItems and Items.
        /// </summary>
        List<CylaNex.PageInfo> _pagesInfo = new List<CylaNex.PageInfo>();

        /// <summary>
        /// Renders one page as a table: the week header row, the page's item rows, then borderless
        /// filler rows so every table has _rowsOnPage rows.
        /// </summary>
        public void DrawPage(StringBuilder sb, int pageNumber, MPPSize pageContentSizeInPixels)
        {
            int itemStartDate = _pagesInfo[pageNumber].GridColumnsIndexes[0];
            int itemFinishDate = _pagesInfo[pageNumber].GridColumnsIndexes[1];
            int itemStartIndex = _pagesInfo[pageNumber].GridRowsIndexes[0];
            int itemFinishIndex = _pagesInfo[pageNumber].GridRowsIndexes[1];
            // The first table gets a fixed 20 px top margin, and later tables use _padding. On a
            // Pad, the second page uses 28.8, then 28.6, and so on.
            if (_pageIndex == 0)
                sb.Append("<table style = 'margin-left: 5px; margin-top: 20px; border-collapse:collapse; table-layout:fixed; min-width: " + (pageContentSizeInPixels.Width - 13).ToString() + "px;' >");
            else
                sb.Append("<table style ='margin-left: 5px; margin-top: " + _padding.ToString() + "px; border-collapse:collapse; table-layout:fixed; min-width: " + (pageContentSizeInPixels.Width - 13).ToString() + "px;' >");
            _pageIndex++;
            _padding = _padding - 0.2f;
            DrawTimescale(itemStartDate, itemFinishDate, itemFinishIndex - itemStartIndex + 2, sb);
            for (int i = itemStartIndex; i <= itemFinishIndex; i++)
            {
                sb.Append("<tr>");
                // The last item row gets the last-row flag only when no filler rows follow it.
                if (i == itemStartIndex)
                    DrawItem(Items[i], itemStartDate, itemFinishDate, sb, false, true, false);
                else if (i == itemFinishIndex && (_rowsOnPage - (itemFinishIndex - itemStartIndex + 2) == 0))
                    DrawItem(Items[i], itemStartDate, itemFinishDate, sb, false, false, true);
                else
                    DrawItem(Items[i], itemStartDate, itemFinishDate, sb, false, false, false);
                sb.Append("</tr>");
            }
            // Filler count is _rowsOnPage minus item rows minus the header. With _rowsOnPage 10
            // and rows 3 to 6, it is 10 - (6 - 3 + 2) = 5.
            for (int i = 0; i < _rowsOnPage - (itemFinishIndex - itemStartIndex + 2); i++)
            {
                sb.Append("<tr>");
                if (i == _rowsOnPage - (itemFinishIndex - itemStartIndex + 2) - 1)
                    DrawItem("    ", itemStartDate, itemFinishDate, sb, true, false, true);
                else
                    DrawItem("    ", itemStartDate, itemFinishDate, sb, true, false, false);
                sb.Append("</tr>");
            }
            sb.Append("</table>");
        }

        /// <summary>
        /// One grid row. task is null for the Total row, values is indexed like HItems, and hidden
        /// marks summary tasks.
        /// </summary>
        public class CFItem
        {
            public Task task;
            public string name;
            public decimal[] values;
            public bool hidden;
        }

        /// <summary>
        /// One grid column: a week start with its label, or the Total column with a MinValue date.
        /// </summary>
        public class CFHItem
        {
            public DateTime date;
            public string name;
        }

        /// <summary>
        /// Appends the cells of one row over the inclusive column range. A real row gets its name
        /// cell and one cell per column. A filler row gets only borderless cells of fixed height.
        /// </summary>
        public void DrawItem(object item, int itemStartDate, int itemFinishDate, StringBuilder sb, bool isEmptyRow, bool isFirstRowOnPage, bool isLastRowOnPage)
        {
            string subItemValue = "";
            int maxValue = itemFinishDate - itemStartDate + 1;
            if (!isEmptyRow)
                subItemValue = WebUtility.HtmlEncode((item as CFItem).name);
            if (!isEmptyRow)
            {
                if ((item as CFItem).task == null)
                {
                    sb.Append("<td style='border: 1px solid black;'>" + subItemValue + "</td>");
                }
                else
                {
                    sb.Append("<td style='border: 1px solid black;'>" + subItemValue + "</td>");
                }
                // One MPPCost is reused across columns, and its Cost is set before each ToString,
                // so each cell is formatted through the file's cost formatting.
                MPPCost amount = new MPPCost(ParentFile, 0);
                if (!(item as CFItem).hidden)
                {
                    for (int i = itemStartDate; i <= itemFinishDate; i++)
                    {
                        decimal local = (item as CFItem).values[i];
                        amount.Cost = local;
                        if ((item as CFItem).task == null)
                        {
                            // Zero or negative values render as empty cells, for the Total row and
                            // task rows alike.
                            if (local > 0)
                                sb.Append("<td style='border: 1px solid black;;'>" + WebUtility.HtmlEncode(amount.ToString()) + "</td>");
                            else
                                sb.Append("<td style='border: 1px solid black;'></td>");
                        }
                        else
                        {
                            if (local > 0)
                                sb.Append("<td style='border: 1px solid black;;'>" + WebUtility.HtmlEncode(amount.ToString()) + "</td>");
                            else
                            {
                                sb.Append("<td style='border: 1px solid black;'></td>");
                            }
                        }
                    }
                }
                else
                {
                    for (int i = itemStartDate; i <= itemFinishDate; i++)
                    {
                        sb.Append("<td style='border: 1px solid black;'></td>");
                    }
                }
            }
            if (isEmptyRow)
            {
                // Filler heights, 17 px or 16.7 px on a phone, are close to the row height used in
                // MakeCalculations.
                float height = 17;
                if (iOSDevice == iOSDevice.Phone) height = 16.7f;
                sb.Append("<td style='height: " + height + "px; border: none'></td>");
                for (int i = itemStartDate; i <= itemFinishDate; i++)
                {
                    sb.Append("<td style='height: " + height + "px; border: none'></td>");
                }
            }
        }

        /// <summary>
        /// Writes the header row: an empty corner cell above the name column, then one label per
        /// week column in the range.
        /// </summary>
        public void DrawTimescale(int itemStartDate, int itemFinishDate, int itemsCount, StringBuilder sb)
        {
            sb.Append("<tr><td style='border: none'></td>");
            for (int i = itemStartDate; i <= itemFinishDate; i++)
            {
                sb.Append("<td style='border: 1px solid black'>" + WebUtility.HtmlEncode((HItems[i] as CFHItem).name) + "</td>");
            }
            sb.Append("</tr>");
        }

        /// <summary>
        /// Derives _columnsOnPage and _rowsOnPage from the page size, which SetPages then uses.
        /// With a width of 1000 and a TaskWidth of 300, it gives 7 columns; with a Pad page height
        /// of 500, the loop gives 27 rows.
        /// </summary>
        private void MakeCalculations(MPPSize pageContentSizeInPixels)
        {
            int minCellWidth = 100;
            // Takes as many columns of at least 100px as fit beside TaskWidth. A page narrower
            // than TaskWidth plus 100 still gets one column.
            _columnsOnPage = Math.Max(1, (int)((pageContentSizeInPixels.Width - TaskWidth) / minCellWidth));
            float height = 16.9f;
            if (iOSDevice == iOSDevice.Phone) height = 16.7f;
            float _height = 45;
            // Starts at 45px for the header and adds one row height until the page is full, so the
            // result can be one row over. The count starts from zero on each call.
            _rowsOnPage = 0;
            while (_height < pageContentSizeInPixels.Height)
            {
                _height = _height + height;
                _rowsOnPage++;
            }
        }

        /// <summary>
        /// Splits the grid into pages row band by row band, with the column slices inside each
        /// band, numbering pages from 1. Each page holds _rowsOnPage - 1 items, since one row is
        /// the header, so _rowsOnPage must exceed 1. With 10 columns at 4 per page, the slices are
        /// 0-3, 4-7 and 8-9; with no items, no pages are made.
        /// </summary>
        private void SetPages()
        {
            var columns = HItems.Count / _columnsOnPage + (HItems.Count % _columnsOnPage == 0 ? 0 : 1);
            var rows = Items.Count / (_rowsOnPage - 1) + (Items.Count % (_rowsOnPage - 1) == 0 ? 0 : 1);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    var pageInfo = new CylaNex.PageInfo();
                    pageInfo.PageIndex = columns * i + j + 1;
                    pageInfo.ColumnIndex = j + 1;
                    pageInfo.GridColumnsIndexes = new List<int>();
                    pageInfo.GridColumnsIndexes.Add(j * _columnsOnPage);
                    if (((j + 1) * _columnsOnPage) > HItems.Count)
                        pageInfo.GridColumnsIndexes.Add(HItems.Count - 1);
                    else
                        pageInfo.GridColumnsIndexes.Add(((j + 1) * _columnsOnPage) - 1);
                    pageInfo.GridRowsIndexes = new List<int>();
                    pageInfo.GridRowsIndexes.Add(i * (_rowsOnPage - 1));
                    // The last band's range is clipped to the final item. With 30 items at 26 per
                    // page, the bands are 0-25 and 26-29.
                    if (((i + 1) * (_rowsOnPage - 1)) > Items.Count)
                        pageInfo.GridRowsIndexes.Add(Items.Count - 1);
                    else
                        pageInfo.GridRowsIndexes.Add(((i + 1) * (_rowsOnPage - 1)) - 1);

                    _pagesInfo.Add(pageInfo);
                }
            }
        }
    }
}
