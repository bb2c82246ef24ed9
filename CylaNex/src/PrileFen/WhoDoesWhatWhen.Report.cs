/*
 * Builds a day-by-day crosstab of resource work from a project file and exports it as CSV or as
 * paged HTML. The constructor sets up print settings and picks an assignment filter named by the
 * project's report list. It then calls ProcessFile, which fills Items with each passing resource
 * followed by its assignments, unless the resource is collapsed. ExportCSV writes one column per
 * day from StartDate through FinishDate, summing a resource's assignments for its own row.
 * AsHtmlPackage must run MakeCalculations, then SetPages, then DrawPage, because each step reads
 * the page counts or _pagesInfo left by the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ValdeTra.Support;
using Velvario.Print;
using CylaNex;
using System.IO;
namespace PrileFen
{
    /// <summary>
    /// Items is the shared row list that both exports read, and StartDate and FinishDate bound the
    /// day columns in both.
    /// </summary>
    public class WhoDoesWhatWhenReport : ReportBase
    {
        // Report properties
        private MPPFile mReportFile = null;
        /// <summary>
        /// Name and company pair passed to the constructor; as a struct, Definition holds its own
        /// copy of it.
        /// </summary>
        public struct rpDefinition
        {
            private string mReportName;
            /// <summary>
            /// Get or set report name.
            /// </summary>
            public string Name
            {
                get
                {
                    return mReportName;
                }
                set
                {
                    mReportName = value;
                }
            }
            private string mCompany;
            /// <summary>
            /// Get or set company name.
            /// </summary>
            public string Company
            {
                get
                {
                    return mCompany;
                }
                set
                {
                    mCompany = value;
                }
            }
        }
        public rpDefinition Definition;
        private string sTReportName;
        private string sTCompany;
        /// <summary>
        /// Set once by ProcessFile: the start is the file's earliest start and the finish is the
        /// project header's finish date.
        /// </summary>
        private DateTime dtStartDate;
        private DateTime dtFinishDate;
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
        /// TaskWidth is the pixel width that MakeCalculations reserves for the label column before
        /// it counts day columns.
        /// </summary>
        public float TaskWidth { get; set; }
        /// <summary>
        /// Mixed rows in ProcessFile order: Resource objects, each followed by its
        /// ResourceAssignment objects; the exports tell them apart by exact runtime type.
        /// </summary>
        public ArrayList Items;
        /// <summary>
        /// Assignment filter found by name in the constructor; it stays null when none matches, and
        /// then every resource is kept.
        /// </summary>
        public Filter ReportFilter;
        /// <summary>
        /// Culture short date pattern, cut to a two-digit year in ProcessFile and used only for the
        /// CSV header dates.
        /// </summary>
        private string shortDatePattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        /// <summary>
        /// Horizontal cell padding in pixels, written into the HTML style block.
        /// </summary>
        private int cellPadding = 10;
        /// <summary>
        /// Rebuilt by SetPages on each HTML render; _rowsOnPage counts table rows including the
        /// timescale row, and _columnsOnPage counts day columns per page.
        /// </summary>
        private List<PageInfo> _pagesInfo = new List<PageInfo>();
        private int _rowsOnPage = 0;
        private int _columnsOnPage = 0;



        /// <summary>
        /// Configures report kind and print settings, resolves the filter, and fills Items before
        /// returning.
        /// </summary>
        public WhoDoesWhatWhenReport(MPPFile _file, AdvancedPrintSettings _APS, rpDefinition _Definition, ClassType _ClassType)
            : base(_file)
        {
            mReportFile = _file;
            this.ReportType = ReportTypesEnum.rtCrosstab;
            this.ReportDest = ReportDestinationEnum.rdWin;
            this.ReportImg = ReportImageEnum.riCrossTab;
            this.Name = _Definition.Name;
            
            this.ParentFile = _file;
            ViewData VD = new ViewData();
            VD.mFile = _APS.mFile;
            // The page settings are built over a fresh ViewData that reuses the file from the
            // passed settings.
            this.PageSettings = new AdvancedPrintSettings(Velvario.Print.SettingType.Report, (ScreenTypes)(-1), VD);
            this.PageSettings.ReportName = this.Name;
            this.PageSettings.ViewName = this.Name;
            this.PageSettings.HasBorder = true;
            this.PageSettings.HasTimescale = false;
            this.PageSettings.HasPrintButton = true;
            this.PageSettings.HasPrintPreviewButton = true;
            this.PageSettings.HasScaling = true;
            this.PageSettings.HasScalingFitInto = false;
            this.PageSettings.Borders = BordersType.None;
            string Report_Header = Global.lang.HPVDictionary["kReports_AsOf"].ToString();
            // Gives the ViewData the same settings object it was passed into, before the header
            // and footer are set.
            VD.AdvancedPrintSettings = this.PageSettings;
            VD.Header_RTF_Left = "";
            // The centered header and footer are RTF with &[...] tokens for the report, as-of
            // date, project title, manager and page number; the side parts stay empty.
            VD.Header_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16&[Report] &[AsOf] &[Date]\\par&[Project Title]\\par&[Manager]\\par\\par}";
            VD.Header_RTF_Right = "";

            VD.Footer_RTF_Left = "";
            VD.Footer_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16 Page &[Page]\\par}";
            VD.Footer_RTF_Right = "";
            this.Definition = _Definition;
            ReportClassType = _ClassType;
            this.Items = new ArrayList();
            // The report list maps this report's name to a filter name; the first assignment-type
            // filter with that name becomes ReportFilter.
            if (ParentFile.Reports.Contains("Who Does What When"))
            {
                string ReportName = (string)ParentFile.Reports["Who Does What When"];
                foreach (Filter FilterListItem in ParentFile.Filters)
                {
                    if (FilterListItem.Type == ClassType.Assignment)
                    {
                        if (FilterListItem.Name == ReportName)
                        {
                            this.ReportFilter = FilterListItem;
                            break;
                        }
                    }
                }
            }
            // Runs last because it filters with ReportFilter, which must already be resolved.
            ProcessFile();
        }





        /// <summary>
        /// Reads the project span and header fields, then builds Items from the file's resources.
        /// </summary>
        private void ProcessFile()
        {
            // Shortens four-digit years for the CSV header, e.g. M/d/yyyy becomes M/d/yy; patterns
            // without yyyy are left unchanged.
            shortDatePattern = shortDatePattern.Replace("yyyy", "yy");

            MPPFile file = this.mReportFile;
            file.reprocessResourceData();
            ValdeTra.Mpp.ViewData viewData = new ValdeTra.Mpp.ViewData();
            viewData.mFile = file;

            this.sTReportName = file.ProjectHeader.ProjectTab;
            this.sTCompany = file.ProjectHeader.Company;

            this.dtStartDate = file.EarliestStart;
            this.dtFinishDate = file.ProjectHeader.FinishDate;

            bool applyResourceFilter = true;
            if (ReportFilter != null)
            {
                if (ReportFilter.RequestValues)
                {
                    FilterValues customResourceFilter = new FilterValues(ReportFilter, ParentFile);
                }
            }
            foreach (Resource resource in viewData.GetAllResources(false))
            {
                // With a filter, a resource that fails it is dropped together with all its
                // assignments.
                if (ReportFilter != null)
                {
                    if (!applyResourceFilter || !ReportFilter.Passes (resource))
                        continue;
                }

                // A resource's own row is always added, so a collapsed resource still shows as one
                // row holding the total of all its assignments.
                this.Items.Add(resource);

                foreach(ResourceAssignment resAssignment in resource.ResourceAssignments)
                { 
                    if(!resource.Collapsed)
                        this.Items.Add(resAssignment);
                
                }

            }
        }

        /// <summary>
        /// Wraps the value in double quotes for a CSV field; the value itself is written as it is.
        /// </summary>
        public string CEscape(string _input)
        {
            return "\"" + _input + "\"";
        }


        #region ReportBase Members




        #region CSV
        public override bool CanExportCSV
        {
            get { return true; }
        }

        /// <summary>
        /// Writes a header of day columns, then one line per item. Resource lines fill every day;
        /// assignment lines start at their task's column and stop after its finish day.
        /// </summary>
        public override void ExportCSV(Stream FileName)
        {
            // CommaInternational comes from ReportBase and is used as every separator.
            string comma = CommaInternational;

            StreamWriter csvFile = new StreamWriter(FileName);

            DateTime gridPos = StartDate;

            // write the initial line
            csvFile.Write(comma);
            // A leading empty cell sits above the name column; dates run through FinishDate
            // inclusive, each followed by a separator.
            while (gridPos <= FinishDate)
            {
                csvFile.Write(gridPos.ToString(this.shortDatePattern) + comma);
                gridPos = gridPos.AddDays(1.0);
            }
            csvFile.WriteLine();

            foreach (object item in Items)
            {
                // CurDate walks every grid column from StartDate, while gridPos2 walks only the
                // item's own days; one separator is written per CurDate step.
                DateTime CurDate = StartDate;

                bool AddPadding = false;

                string sText = "";

                // Resources span the whole project; assignments are narrowed to their task's start
                // and finish dates.
                DateTime InsertStart = StartDate;
                DateTime InsertEnd = FinishDate;
                if (item.GetType() == typeof(Resource))
                {
                    Resource r = (Resource)item;
                    sText = " " + r.Name;
                    AddPadding = true;
                }
                else
                {
                    ResourceAssignment ra = (ResourceAssignment)item;
                    sText = "    " + ra.Task.Name;
                    InsertStart = ra.Task.Start.Date.Date;
                    InsertEnd = ra.Task.Finish.Date.Date;
                }


                csvFile.Write(CEscape(sText) + comma);


                DateTime gridPos2 = InsertStart;
                MPXDuration dayWork = null;
                // while the grid pos is before us...
                while (gridPos2 <= InsertEnd)
                {
                    // A value is written, and gridPos2 advanced, only once the column reaches the
                    // item's day. Example: StartDate on a Monday and a Wednesday–Thursday task
                    // give the name, two empty cells, then the Wednesday and Thursday values; the
                    // loop ends after Thursday, so later columns are not written.
                    if (gridPos2.Date == CurDate.Date)
                    {
                        double dblDur = 0.0;
                        if (AddPadding)
                            // this is a resource, dig resource assignments
                        {
                            Resource r = (Resource)item;

                            foreach (ResourceAssignment item2 in r.ResourceAssignments)
                            {
                                // A resource's day total is the sum of each assignment's
                                // time-phased duration over [day, day+1); a null result counts as
                                // zero.
                                dayWork = item2.TPDList.GetDurationForInterval(gridPos2, gridPos2.AddDays(1.0), false);
                                dblDur += (dayWork != null ? dayWork.Duration : 0.0);
                            }
                        }
                        else
                        {
                            ResourceAssignment ra = (ResourceAssignment)item;
                            dayWork = ra.TPDList.GetDurationForInterval(gridPos2, gridPos2.AddDays(1.0), false);
                            dblDur = (dayWork != null ? dayWork.Duration : 0.0);
                        }

                        // The summed value round-trips through its localized text into MPPWork
                        // before the percent conversion below.
                        dayWork = new MPXDuration(dblDur, 1);
                        MPPWork hours = new MPPWork(ParentFile, dayWork.ToString(Global.lang, ParentFile));

                        // convert it to % by using work type of zero (hours)
                        dayWork = new MPXDuration((int)(new ValdeTra.Mpp.MPPWork(ParentFile, 0L).Type), hours.MppValue * 100, ValdeTra.Mpp.DurationType.mwpPercentComplete);


                        // Zero work leaves the cell empty; only the separator is written.
                        if (dayWork.Duration > 0.0)
                        {
                            csvFile.Write(dayWork.ToString(Global.lang, ParentFile));
                        }
                        gridPos2 = gridPos2.AddDays(1.0);
                    }
                    csvFile.Write(comma);
                    CurDate = CurDate.AddDays(1.0);
                }
                csvFile.WriteLine();
            }
            // The writer is flushed but not disposed, so the passed stream stays open for the
            // caller.
            csvFile.Flush();
        }
        #endregion /*CSV*/
        #region XML
        /// <summary>
        /// XML export is not offered; ExportXML writes nothing.
        /// </summary>
        public override bool CanExportXML
        {
            get { return false; }
        }

        public override void ExportXML(string FileName)
        {
        }
        #endregion
        #region RTF
        /// <summary>
        /// RTF export is turned off in the same way; ExportRTF is empty.
        /// </summary>
        public override bool CanExportRTF
        {
            get { return false; }
        }

        public override void ExportRTF(string FileName)
        {
        }
        #endregion
        #region HTML

        /// <summary>
        /// Builds one HTML document that holds every page as its own table, sized to the given page
        /// content area.
        /// </summary>
        public override CylaNex.ReportBase.ReportAsHtmlPackage AsHtmlPackage(ValdeTra.Mpp.MPPSize pageContentSizeInPixels)
        {
            var resultPackage = new ReportAsHtmlPackage();

            // getRowsBounds returns the bottom edge of every table row as a comma-joined list,
            // across all pages; the cell padding comes from cellPadding.
            var b = new StringBuilder(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">
<html lang=""en"" xml:lang=""en"" xmlns=""http://www.w3.org/1999/xhtml"">
    <head>
        <title></title>
        <meta content=""text/html;charset=utf-8"" http-equiv=""Content-Type""/>
        <script type=""text/javascript"">
            var getRowsBounds = function (){
                var ret = [];
                var rows = document.getElementsByTagName('tr');
                for (var row = 0; row < rows.length; row++){
                    ret.push(rows[row].getBoundingClientRect().bottom);
                }
                return ret.join();
            }
        </script>
        <style type=""text/css"">
            td{
                white-space: nowrap;
                padding: 0 " + cellPadding + @"px;
                font-size: 11px;
            }
        </style>
    </head>
    <body style='margin: 0; padding: 0;'>");

            // Runs on every render, so a new page size recomputes the counts, and SetPages clears
            // the previous layout.
            MakeCalculations(pageContentSizeInPixels);
            SetPages();

            for (int i = 0; i < _pagesInfo.Count; i++)
                DrawPage(b, i, pageContentSizeInPixels);

            b.Append("</body></html>");

            // Only contentHtml is set on the package.
            resultPackage.contentHtml = b.ToString();

            return resultPackage;
        }

        /// <summary>
        /// Renders one page: a timescale row, the page's item rows (both bounds inclusive), then
        /// empty filler rows so every page has _rowsOnPage rows including the header.
        /// </summary>
        public void DrawPage(StringBuilder sb, int pageNumber, MPPSize pageContentSizeInPixels)
        {
            DateTime pageStartDate = _pagesInfo[pageNumber].GridColumnsIndexes[0];
            DateTime pageFinishDate = _pagesInfo[pageNumber].GridColumnsIndexes[1];
            int pageStartRowIndex = _pagesInfo[pageNumber].GridRowsIndexes[0];
            int pageFinishRowIndex = _pagesInfo[pageNumber].GridRowsIndexes[1];


            sb.Append("<table style = 'margin-left: 10px; margin-top: 10px; border-collapse:collapse; table-layout:fixed; min-width: " + (pageContentSizeInPixels.Width - 13) + "px;' >");

            DrawTimescale(pageStartDate, pageFinishDate, (pageFinishRowIndex - pageStartRowIndex + 2), sb);
            for (int i = pageStartRowIndex; i <= pageFinishRowIndex; i++)
            {
                sb.Append("<tr>");
                // The first item row gets a top border. The last item row gets a bottom border
                // only when no filler rows follow, that is, when the page holds _rowsOnPage - 1
                // items.
                if(i == pageStartRowIndex)
                    DrawItem(Items[i], pageStartDate, pageFinishDate, sb, false, true, false);
                else if(i == pageFinishRowIndex && _rowsOnPage - (pageFinishRowIndex - pageStartRowIndex + 2) == 0)
                    DrawItem(Items[i], pageStartDate, pageFinishDate, sb, false, false, true);
                else
                    DrawItem(Items[i], pageStartDate, pageFinishDate, sb, false, false, false);
                sb.Append("</tr>");
            }

            // The filler count is _rowsOnPage minus the header and item rows. Example: with
            // _rowsOnPage 41 and rows 80–84, 84 - 80 + 2 = 6, giving 35 fillers and 41 rows in
            // total; the final filler draws the bottom border.
            for (int i = 0; i < _rowsOnPage - (pageFinishRowIndex - pageStartRowIndex + 2); i++)
            {
                sb.Append("<tr>");
                if(i == _rowsOnPage - (pageFinishRowIndex - pageStartRowIndex + 2) - 1)
                    DrawItem("    ", pageStartDate, pageFinishDate, sb, true, false, true);
                else
                    DrawItem("    ", pageStartDate, pageFinishDate, sb, true, false, false);
                sb.Append("</tr>");
            }

            sb.Append("</table>");
        }

        /// <summary>
        /// Writes the label cell and one cell per day in [itemStartDate, itemFinishDate); the flags
        /// pick border styles, and isEmptyRow skips all work lookups.
        /// </summary>
        public void DrawItem(object item, DateTime itemStartDate, DateTime itemFinishDate, StringBuilder sb, bool isEmptyRow, bool isFirstRowOnPage, bool isLastRowOnPage)
        {
            string sText;
            bool AddPadding = false;
            int daysCount = (itemFinishDate - itemStartDate).Days;

            // Exact type checks: Resource labels get two spaces and no left padding, and
            // assignment labels get five spaces and 20px padding; any other object, such as the
            // filler string, shows only spaces.
            if(item.GetType() == typeof(ValdeTra.Mpp.Resource))
            {
                Resource r = (Resource)item;
                sText = "  " + HtmlText(r.Name);
                AddPadding = true;
            }
            else if(item.GetType() == typeof(ValdeTra.Mpp.ResourceAssignment))
            {
                ResourceAssignment ra = (ResourceAssignment)item;
                sText = "     " + HtmlText(ra.Task.Name);
            }
            else 
            {
                sText = "     ";
            }
            // Style branches are checked in order, so empty rows win over everything, and a
            // resource row takes a top border even when it is first or last on the page.
            if(isEmptyRow & isLastRowOnPage)
                sb.Append("<td style='padding-left: 20px; border-left: 1px solid black; border-bottom: 1px solid black;'>" + sText + "</td>");
            else if(isEmptyRow)
                sb.Append("<td style='padding-left: 20px; border-left: 1px solid black; height: 14.5px'>" + sText + "</td>");
            else if(AddPadding)
                sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black'>" + sText + "</td>");
            else if(isFirstRowOnPage)
                sb.Append("<td style='padding-left: 20px; border-left: 1px solid black; border-top: 1px solid black;'>" + sText + "</td>");
            else if(isLastRowOnPage)
                sb.Append("<td style='padding-left: 20px; border-left: 1px solid black; border-bottom: 1px solid black;'>" + sText + "</td>");
            else
                sb.Append("<td style='padding-left: 20px; border-left: 1px solid black'>" + sText + "</td>");

            // The end date is exclusive here, unlike the inclusive CSV loop; SetPages sets each
            // page's end to the next page's start, so no day is drawn twice.
            DateTime gridPos2 = itemStartDate;
            MPXDuration dayWork = null;
            // while the grid pos is before us...
            while (gridPos2 < itemFinishDate)
            {
                if(isEmptyRow & isLastRowOnPage)
                {
                    sb.Append("<td style='border-left: 1px solid black; border-bottom: 1px solid black; border-right: 1px solid black;'></td>");
                }
                else if(isEmptyRow)
                {
                    sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'></td>");
                }
                else
                {
                    // Values use the same per-day sum and percent conversion as ExportCSV.
                    double dblDur = 0.0;
                    if (AddPadding)
                    // this is a resource, dig resource assignments
                    {
                        Resource r = (Resource)item;

                        foreach (ResourceAssignment item2 in r.ResourceAssignments)
                        {
                            dayWork = item2.TPDList.GetDurationForInterval(gridPos2, gridPos2.AddDays(1.0), false);
                            dblDur += (dayWork != null ? dayWork.Duration : 0.0);
                        }
                    }
                    else
                    {
                        ResourceAssignment ra = (ResourceAssignment)item;
                        dayWork = ra.TPDList.GetDurationForInterval(gridPos2, gridPos2.AddDays(1.0), false);
                        dblDur = (dayWork != null ? dayWork.Duration : 0.0);
                    }
               
                    dayWork = new MPXDuration(dblDur, 1);
                    MPPWork hours = new MPPWork(ParentFile, dayWork.ToString(Global.lang, ParentFile));

                    // convert it to % by using work type of zero (hours)
                    dayWork = new MPXDuration((int)(new ValdeTra.Mpp.MPPWork(ParentFile, 0L).Type), hours.MppValue * 100, ValdeTra.Mpp.DurationType.mwpPercentComplete);


                    // Positive values fill the cell, and otherwise it is empty; either way the
                    // borders follow the same order: resource top border, then last-row bottom
                    // border, else sides only.
                    if (dayWork.Duration > 0.0)
                    {
                        if(AddPadding)
                            sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'>" + dayWork.ToString(Global.lang, ParentFile) + "</td>");
                        else if(isLastRowOnPage)
                            sb.Append("<td style='border-left: 1px solid black; border-bottom: 1px solid black; border-right: 1px solid black;'>" + dayWork.ToString(Global.lang, ParentFile) + "</td>");
                        else
                            sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'>" + dayWork.ToString(Global.lang, ParentFile) + "</td>");
                    }
                    else
                    {
                        if(AddPadding)
                            sb.Append("<td  style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'></td>");
                        else if(isLastRowOnPage)
                            sb.Append("<td style='border-left: 1px solid black; border-bottom: 1px solid black; border-right: 1px solid black;'></td>");
                        else
                            sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'></td>");
                    }
                }
                gridPos2 = gridPos2.AddDays(1.0);
            }
        }


        /// <summary>
        /// Null or empty input is returned as it is; &amp; is replaced first, so the entities added
        /// afterwards are not escaped again.
        /// </summary>
        private static string HtmlText(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        /// <summary>
        /// Writes the header row: an empty corner cell, then one date cell per day in
        /// [itemStartDate, itemFinishDate).
        /// </summary>
        public void DrawTimescale(DateTime itemStartDate, DateTime itemFinishDate, int itemsCount, StringBuilder sb)
        {
            DateTime gridPos = itemStartDate;
            sb.Append("<tr><td style='border: none'></td>");
            while (gridPos < itemFinishDate)
            {
                string format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                // Strips the year and one neighbouring character from the culture pattern.
                // Example: M/d/yyyy gives begin 4 and end 7; begin drops to 3, and /yyyy is
                // removed, leaving M/d. When the year starts the pattern, begin stays 0 and the
                // begin > 0 test keeps the pattern whole; with no y, begin becomes -2 and nothing
                // is removed.
                int begin = format.IndexOf('y');
                int end = format.LastIndexOf('y');
                if (begin == 0)
                    end++;
                else
                    begin--;
                if (begin > 0)
                {
                    string unnecessaryPart = format.Substring(begin, end - begin + 1);
                    format = format.Replace(unnecessaryPart, "");
                }
                sb.Append("<td style='border: 1px solid black'>" + gridPos.ToString(format) + "</td>");
                gridPos = gridPos.AddDays(1.0);
            }
            sb.Append("</tr>");
        }





        /// <summary>
        /// Counts fit using fixed sizes: 70px day columns after TaskWidth, a 25px header, and
        /// 14.2px rows. _rowsOnPage is reset before counting, so repeated calls give the same
        /// count.
        /// </summary>
        private void MakeCalculations(MPPSize pageContentSizeInPixels)
        {
            var textHeightInPixels = 14.2f;
            var timescaleHeightInPixels = 25f;
            // Example: width 800 and TaskWidth 100 give (800 - 100) / 70 = 10 day columns.
            int columnWidth = 70;

            // A width smaller than TaskWidth plus 70 still gets one column.
            _columnsOnPage = Math.Max(1, (int)((pageContentSizeInPixels.Width - TaskWidth)/columnWidth));
            _rowsOnPage = 0;
            // Rows are counted until their running height reaches the page height, so the row that
            // overflows is included. Example: for height 600, 25 + 40 × 14.2 = 593 is still below,
            // so the count ends at 41.
            while (timescaleHeightInPixels < pageContentSizeInPixels.Height)
            {
                timescaleHeightInPixels += textHeightInPixels;
                _rowsOnPage++;
            }
        }

        /// <summary>
        /// Splits the day range and Items into a grid of pages, band by band: every day-span page
        /// for the first rows, then for the next rows.
        /// </summary>
        private void SetPages()
        {
            _pagesInfo.Clear();
            // Both counts are ceilings. Days include FinishDate, so 25 days at 10 columns give 3
            // pages across. One row per page is the timescale, so each page holds _rowsOnPage - 1
            // items, and with 41 rows, 85 items give 3 bands. No items give no pages, and
            // _rowsOnPage must be above 1 for the division.
            int pagesInWidth = ((FinishDate - StartDate).Days + 1) / _columnsOnPage + (((FinishDate - StartDate).Days + 1) % _columnsOnPage == 0 ? 0 : 1);
            int pagesInHeight = Items.Count /(_rowsOnPage - 1) + (Items.Count % (_rowsOnPage - 1) == 0 ? 0 : 1);

            for(int j = 0; j < pagesInHeight; j++)
            {
                // Each band restarts at StartDate so that its pages cover the same day spans as
                // the other bands.
                DateTime startDate = this.StartDate;
                for (int i = 0; i < pagesInWidth; i++)
                {
                    var pageInfo = new PageInfo();
                    // PageIndex is 1-based across the whole grid; ColumnIndex is 1-based within
                    // the band.
                    pageInfo.PageIndex = pagesInWidth * j + i + 1;
                    pageInfo.ColumnIndex = i + 1;

                    pageInfo.GridColumnsIndexes = new List<DateTime>();
                    pageInfo.GridColumnsIndexes.Add(startDate);
                    startDate = startDate.AddDays(_columnsOnPage);
                    // The last page's end is clamped to the midnight after FinishDate's day, because
                    // drawing excludes the end and the final day must still be shown.
                    if(startDate > FinishDate)
                        pageInfo.GridColumnsIndexes.Add(FinishDate.Date.AddDays(1.0));
                    else
                        pageInfo.GridColumnsIndexes.Add(startDate);
                    

                    pageInfo.GridRowsIndexes = new List<int>();
                    // Row bounds are inclusive. With 40 items per page and 85 items, the bands are
                    // 0–39, 40–79 and 80–84; the last band is clamped to Items.Count - 1.
                    pageInfo.GridRowsIndexes.Add(j * (_rowsOnPage - 1));
                    if((j + 1) * (_rowsOnPage - 1) > Items.Count)
                        pageInfo.GridRowsIndexes.Add(Items.Count - 1);
                    else
                        pageInfo.GridRowsIndexes.Add((j + 1) * (_rowsOnPage - 1) - 1);
                    

                    _pagesInfo.Add(pageInfo);
                }
            }

        }

        #endregion
        #endregion
    }
}
