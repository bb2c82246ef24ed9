/*
 * Turns a project file's grid of tasks or resources into a simple one-level report that can be
 * exported as CSV text or rendered as an HTML page with a separate fixed column header. The
 * constructor builds print settings, header and footer, and picks the grid table. Init then fills
 * the grid and calls Compute, which attaches predecessor and successor lists, assignment schedule
 * lists and notes to each row according to the rpDetails switches. ExportCSV rebuilds those
 * details just before writing, while AsHtmlPackage reads the details Compute left on the rows, so
 * Init has to run before the HTML is built.
 */
using System;
using System.Text;
using System.IO;
using ValdeTra.Mpp;
using Velvario.Print;


namespace CylaNex
{
    public class SimpleReport : ReportBase
    {
        /// <summary>
        /// Horizontal padding in pixels on each side of a cell. The HTML CSS uses it for td
        /// padding, and every width computation adds it twice, so an 80px column takes 100px. The
        /// CSS and the computed widths only line up because both read this one field.
        /// </summary>
        private int cellPadding = 10;
        /// <summary>
        /// Report settings held by value; in this class only Name and Table are read, both in the
        /// constructor.
        /// </summary>
        public rpDefinition Definition;
        /// <summary>
        /// Switches for which details go under each row. Compute and CreateExportData read
        /// TaskPredecessors, TaskSuccessors, AssignmentsSchedule and TaskNotes, and the last one
        /// also gates resource notes.
        /// </summary>
        public rpDetails Details;


        /// <summary>
        /// Only the mFile of _APS is carried over; the page settings themselves are built fresh.
        /// _ClassType decides whether the grid table is looked up as a resource table or a task
        /// table, and it is stored as ReportClassType.
        /// </summary>
        public SimpleReport(MPPFile _file, AdvancedPrintSettings _APS, rpDefinition _Definition, rpDetails _Details, Sort _Sort, ClassType _ClassType = ClassType.Task) : base(_file)
		{
            ReportType = ReportTypesEnum.rtSimple;
            ReportDest = ReportDestinationEnum.rdWeb;
            ReportImg = ReportImageEnum.riSimpleOneLev;

            this.Name = _Definition.Name;
            this.ParentFile = _file;

            // The view data and the new print settings end up pointing at each other: PageSettings
            // is built from _ViewData and then assigned back into it below.
            ViewData _ViewData = new ViewData();
            _ViewData.mFile = _APS.mFile;
            PageSettings = new AdvancedPrintSettings(SettingType.Report, ScreenTypes.Null, _ViewData);

            PageSettings.ReportName = this.Name;
            PageSettings.ViewName = this.Name;
            PageSettings.HasBorder = true;
            PageSettings.HasTimescale = false;
            PageSettings.HasPrintButton = true;
            PageSettings.HasPrintPreviewButton = true;
            PageSettings.HasScaling = true;
            PageSettings.HasScalingFitInto = false;
            PageSettings.Borders = Velvario.Print.BordersType.None;

            _ViewData.AdvancedPrintSettings = PageSettings;


            // Only the center header and footer slots get RTF content; the left and right slots
            // are set to empty strings.
            _ViewData.Header_RTF_Left = "";
            _ViewData.Header_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}"
                + "{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16&[Report] &[AsOf] &[Date]\\par"
                + "&[Project Title]\\par&[Manager]\\par\\par}";
            _ViewData.Header_RTF_Right = "";

            _ViewData.Footer_RTF_Left = "";
            _ViewData.Footer_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}"
                + "{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16 Page &[Page]\\par}";
            _ViewData.Footer_RTF_Right = "";

            this.Definition = _Definition;
            this.Details = _Details;
            this.Sort = _Sort;
            this.ReportClassType = _ClassType;

            // The grid is only created here. It stays empty until Init calls mGrid.Init, so
            // Compute and the HTML export depend on Init having run first.
            mGrid = new RGridControl();
            // The second argument is true only for resource reports, so the table named in the
            // definition is looked up on the resource side.
            mTable = GetTableByName(this.Definition.Table, (_ClassType == ClassType.Resource ? true : false));
		}

        /// <summary>
        /// Fills the grid from the project file, then attaches details to its rows. This is the
        /// step that must follow construction.
        /// </summary>
        public void Init()
        {
            mGrid.Init(ParentFile, this);

            Compute();
        }

        /// <summary>
        /// Attaches detail data to every grid row whose Tag holds a Task or a Resource: relation
        /// lists, assignment schedule lists and notes. Each is added only when its rpDetails switch
        /// is on and the source collection is non-empty. Rows with a null Tag, or a Tag of another
        /// type, get ExtraInfoHeight 0 and no details. Nothing at all happens when the grid reports
        /// no items.
        /// </summary>
        public void Compute()
        {
            RGridControl _RGrid = mGrid;
            if (_RGrid.ItemsCount > 0)
            {
                int _PredBranch;
                int _SuccBranch;

                for (int i = 0; i < _RGrid.TRows.Count; i++)
                {
                    RRow _RRow = _RGrid.TRows[i];
                    // Reset for every row, including rows without a Tag, before any details are
                    // attached.
                    _RRow.ExtraInfoHeight = 0;

                    if (_RRow.Tag != null)
                    {
                        if (_RRow.Tag is ValdeTra.Mpp.Task)
                        {
                            ValdeTra.Mpp.Task _Task = (ValdeTra.Mpp.Task)_RRow.Tag;
                            // The branch value is the relation count plus one, but it is only ever
                            // tested for being positive. For example, 3 predecessors give 4. No
                            // predecessors, or the switch turned off, give 0, and then no list is
                            // built.
                            _PredBranch = (Details.TaskPredecessors == true && _Task.Predecessors != null && _Task.Predecessors.Count > 0 ? _Task.Predecessors.Count + 1 : 0);
                            _SuccBranch = (Details.TaskSuccessors == true && _Task.Successors != null && _Task.Successors.Count > 0 ? _Task.Successors.Count + 1 : 0);

                            if (_PredBranch > 0)
                            {
                                // A new list replaces whatever the row held. True marks it as the
                                // predecessor list; false below marks the successor list.
                                _RRow._RepPredecessors = new RepRelationsList(_RRow, true);

                                for (int j = 0; j < _Task.Predecessors.Count; j ++)
                                {
                                    _RRow._RepPredecessors.Add(new RepRelation(_RRow, _Task.Predecessors[j]));
                                }
                            }

                            if (_SuccBranch > 0)
                            {
                                _RRow._RepSuccessors = new RepRelationsList(_RRow, false);

                                for (int j = 0; j < _Task.Successors.Count; j++)
                                {
                                    _RRow._RepSuccessors.Add(new RepRelation(_RRow, _Task.Successors[j]));
                                }
                            }

                            // Each schedule item holds seven strings in a fixed order: resource
                            // ID, name, units, work, delay, start and finish. Both exports print
                            // them column by column in that order.
                            if (Details.AssignmentsSchedule == true && _Task.ResourceAssignments != null && _Task.ResourceAssignments.Count > 0)
                            {
                                _RRow._RepSchedules = new RepSchedulesList(_RRow, true);

                                // One array is refilled for each assignment and handed to each
                                // RepSchedule in turn.
                                string[] _sArray = new string[7];
                                ResourceAssignment _RA;
                                Resource _R;

                                for (int j = 0; j < _Task.ResourceAssignments.Count; j ++)
                                {
                                    _RA = (ResourceAssignment)_Task.ResourceAssignments[j];
                                    _R = _RA.Resource;

                                    // Assignments without a resource are skipped. A task's
                                    // schedule list can therefore stay empty even though its
                                    // assignment count was positive.
                                    if (_R != null)
                                    {
                                        _sArray[0] = _RA.Resource.ID.ToString();
                                        _sArray[1] = _RA.ResourceName;
                                        _sArray[2] = _RA.Units.ToString();
                                        _sArray[3] = _RA.Work.ToString(Global.lang);
                                        // A null Delay leaves an empty string in the delay column.
                                        _sArray[4] = (_RA.Delay != null ? _RA.Delay.ToString(Global.lang) : "");
                                        // Dates are formatted with the grid's DatePattern, while
                                        // work and delay are formatted through Global.lang.
                                        _sArray[5] = _RA.Start.ToString(_RRow.ParentGrid.DatePattern);
                                        _sArray[6] = _RA.Finish.ToString(_RRow.ParentGrid.DatePattern);

                                        _RRow._RepSchedules.Add(new RepSchedule(_RRow, _sArray));
                                    }
                                }
                            }

                            // Notes are copied only when the Notes object exists and its text is
                            // non-empty. Otherwise _Notes keeps whatever the row already held.
                            if (Details.TaskNotes == true && _Task.Notes != null && _Task.NotesText != "")
                            {
                                _RRow._Notes = _Task.NotesText;
                            }
                        }
                        else if (_RRow.Tag is ValdeTra.Mpp.Resource)
                        {
                            ValdeTra.Mpp.Resource _Resource = (ValdeTra.Mpp.Resource)_RRow.Tag;

                            // For resource rows the schedule lists tasks instead: the ID column
                            // holds the task's VisibleID and the name column the task name. The
                            // list is built with false rather than true.
                            if (Details.AssignmentsSchedule == true && _Resource.ResourceAssignments != null && _Resource.ResourceAssignments.Count > 0)
                            {
                                _RRow._RepSchedules = new RepSchedulesList(_RRow, false);

                                string[] _sArray = new string[7];
                                ResourceAssignment _RA;
                                Task _Task;

                                for (int j = 0; j < _Resource.ResourceAssignments.Count; j++)
                                {
                                    _RA = (ResourceAssignment)_Resource.ResourceAssignments[j];
                                    _Task = _RA.Task;

                                    _sArray[0] = _RA.Task.VisibleID.ToString();
                                    _sArray[1] = _RA.TaskName;
                                    _sArray[2] = _RA.Units.ToString();
                                    _sArray[3] = _RA.Work.ToString(Global.lang);
                                    _sArray[4] = (_RA.Delay != null ? _RA.Delay.ToString(Global.lang) : "");
                                    _sArray[5] = _RA.Start.ToString(_RRow.ParentGrid.DatePattern);
                                    _sArray[6] = _RA.Finish.ToString(_RRow.ParentGrid.DatePattern);

                                    _RRow._RepSchedules.Add(new RepSchedule(_RRow, _sArray));
                                }
                            }

                            // Resource notes are gated by the same TaskNotes switch as task notes.
                            if (Details.TaskNotes == true && _Resource.Notes != null && _Resource.NotesText != "")
                            {
                                _RRow._Notes = _Resource.NotesText;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats Compute's work for the CSV export. Each existing detail list is cleared, then
        /// replaced with a freshly built one, so the file reflects the task and resource data at
        /// export time. Unlike Compute, it leaves ExtraInfoHeight alone and does not check
        /// ItemsCount; an empty TRows simply skips the loop.
        /// </summary>
        private void CreateExportData()
        {
            int _PredBranch;
            int _SuccBranch;

            foreach (RRow _RRow in mGrid.TRows)
            {
                if (_RRow.Tag != null)
                {
                    if (_RRow.Tag is ValdeTra.Mpp.Task)
                    {
                        ValdeTra.Mpp.Task _Task = (ValdeTra.Mpp.Task)_RRow.Tag;
                        _PredBranch = (Details.TaskPredecessors == true && _Task.Predecessors != null && _Task.Predecessors.Count > 0 ? _Task.Predecessors.Count + 1 : 0);
                        _SuccBranch = (Details.TaskSuccessors == true && _Task.Successors != null && _Task.Successors.Count > 0 ? _Task.Successors.Count + 1 : 0);

                        if (_PredBranch > 0)
                        {
                            _RRow._RepSuccessors.Clear();
                            _RRow._RepPredecessors = new RepRelationsList(_RRow, true);

                            for (int j = 0; j < _Task.Predecessors.Count; j++)
                            {
                                _RRow._RepPredecessors.Add(new RepRelation(_RRow, _Task.Predecessors[j]));
                            }
                        }

                        if (_SuccBranch > 0)
                        {
                            _RRow._RepSuccessors.Clear();
                            _RRow._RepSuccessors = new RepRelationsList(_RRow, false);

                            for (int j = 0; j < _Task.Successors.Count; j++)
                            {
                                _RRow._RepSuccessors.Add(new RepRelation(_RRow, _Task.Successors[j]));
                            }
                        }

                        if (Details.AssignmentsSchedule == true && _Task.ResourceAssignments != null && _Task.ResourceAssignments.Count > 0)
                        {
                            _RRow._RepSchedules.Clear();
                            _RRow._RepSchedules = new RepSchedulesList(_RRow, true);

                            string[] _sArray = new string[7];
                            ResourceAssignment _RA;
                            Resource _R;

                            for (int j = 0; j < _Task.ResourceAssignments.Count; j++)
                            {
                                _RA = (ResourceAssignment)_Task.ResourceAssignments[j];
                                _R = _RA.Resource;

                                if (_R != null)
                                {
                                    _sArray[0] = _RA.Resource.ID.ToString();
                                    _sArray[1] = _RA.ResourceName;
                                    _sArray[2] = _RA.Units.ToString();
                                    _sArray[3] = _RA.Work.ToString(Global.lang);
                                    _sArray[4] = (_RA.Delay != null ? _RA.Delay.ToString(Global.lang) : "");
                                    _sArray[5] = _RA.Start.ToString(_RRow.ParentGrid.DatePattern);
                                    _sArray[6] = _RA.Finish.ToString(_RRow.ParentGrid.DatePattern);

                                    _RRow._RepSchedules.Add(new RepSchedule(_RRow, _sArray));
                                }
                            }
                        }

                        if (Details.TaskNotes == true && _Task.Notes != null && _Task.NotesText != "")
                        {
                            _RRow._Notes = _Task.NotesText;
                        }
                    }
                    else if (_RRow.Tag is ValdeTra.Mpp.Resource)
                    {
                        ValdeTra.Mpp.Resource _Resource = (ValdeTra.Mpp.Resource)_RRow.Tag;

                        if (Details.AssignmentsSchedule == true && _Resource.ResourceAssignments != null && _Resource.ResourceAssignments.Count > 0)
                        {
                            _RRow._RepSchedules.Clear();
                            _RRow._RepSchedules = new RepSchedulesList(_RRow, false);

                            string[] _sArray = new string[7];
                            ResourceAssignment _RA;
                            Task _Task;

                            for (int j = 0; j < _Resource.ResourceAssignments.Count; j++)
                            {
                                _RA = (ResourceAssignment)_Resource.ResourceAssignments[j];
                                _Task = _RA.Task;

                                _sArray[0] = _RA.Task.VisibleID.ToString();
                                _sArray[1] = _RA.TaskName;
                                _sArray[2] = _RA.Units.ToString();
                                _sArray[3] = _RA.Work.ToString(Global.lang);
                                _sArray[4] = (_RA.Delay != null ? _RA.Delay.ToString(Global.lang) : "");
                                _sArray[5] = _RA.Start.ToString(_RRow.ParentGrid.DatePattern);
                                _sArray[6] = _RA.Finish.ToString(_RRow.ParentGrid.DatePattern);

                                _RRow._RepSchedules.Add(new RepSchedule(_RRow, _sArray));
                            }
                        }

                        if (Details.TaskNotes == true && _Resource.Notes != null && _Resource.NotesText != "")
                        {
                            _RRow._Notes = _Resource.NotesText;
                        }
                    }
                }
            }
        }

        public override bool CanExportCSV
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Writes the report as delimited text to the caller's stream: two centered title lines, a
        /// blank line, a header row of column titles, then each grid row followed by its detail
        /// lines. Details are rebuilt by CreateExportData first rather than taken from the last
        /// Compute.
        /// </summary>
        public override void ExportCSV(Stream FileName)
        {
            CreateExportData();

            StreamWriter _SW = new StreamWriter(FileName);
            String _Record;

            // CommaInternational comes from the base class and separates every field on every
            // line.
            string _Delimiter = CommaInternational;

            // Centers the title with TColumns.Count/2 delimiters on each side. With 5 columns, 5/2
            // = 2, so the line is two delimiters, the quoted title, then two more delimiters.
            _Record = "";
            for (int i = 0; i < mGrid.TColumns.Count / 2; i ++) { _Record = _Record + _Delimiter; }
            // The trailing _Record is read before the assignment, so it still holds only the
            // padding. The title therefore sits between two equal runs of delimiters.
            _Record = _Record + CEscape(Definition.Name + KeyAsOf + " " + GetMPPCurrentDate()) + _Record;
            _SW.WriteLine(_Record);

            _Record = "";
            for (int i = 0; i < mGrid.TColumns.Count / 2; i ++) { _Record = _Record + _Delimiter; }
            // The second title line uses the same centering for the project's ProjectTab text.
            _Record = _Record + CEscape(mGrid.mFile.ProjectHeader.ProjectTab) + _Record;
            _SW.WriteLine(_Record);

            _SW.WriteLine("");


            // Column titles are joined without quoting. A column whose text is empty is labelled
            // (Indicators) in the header.
            for (int i = 0; i < mGrid.TColumns.Count; i++)
            {
                if (i == 0)
                {
                    _Record = "";
                    _Record = mGrid.TColumns[i].ToString() == "" ? "(Indicators)" : mGrid.TColumns[i].ToString();
                }
                else
                {
                    _Record += _Delimiter + (mGrid.TColumns[i].ToString() == "" ? "(Indicators)" : mGrid.TColumns[i].ToString());
                }
            }
            _SW.WriteLine(_Record);

            foreach (RRow _RRow in mGrid.TRows)
            {
                _Record = "";
                foreach (RCell _RCell in _RRow.Cells)
                {
                    // CEscape never returns an empty string; it always returns at least two quote
                    // marks. So after the first cell, every cell, even an empty one, is preceded
                    // by a delimiter and the columns stay aligned.
                    if (_Record != "") { _Record += _Delimiter; }
                    _Record += CEscape(_RCell.Text);
                }
                // The cell line is written before the row's detail lines, so each detail block
                // follows its own row.
                _SW.WriteLine(_Record);

                if (_RRow.Tag != null)
                {
                    if (_RRow.Tag is ValdeTra.Mpp.Task)
                    {
                        // Each detail block starts with a line built from the list's own sID,
                        // sName, sType and sLag properties, followed by one line per item. Every
                        // line begins with a delimiter, so detail data starts in the second
                        // column.
                        if (_RRow._RepPredecessors != null && _RRow._RepPredecessors.Count > 0)
                        {
                            // sID is written as it is, while the other fields go through CEscape.
                            _Record = _Delimiter + _RRow._RepPredecessors.sID + _Delimiter + CEscape(_RRow._RepPredecessors.sName)
                                + _Delimiter + CEscape(_RRow._RepPredecessors.sType) + _Delimiter + CEscape(_RRow._RepPredecessors.sLag);
                            _SW.WriteLine(_Record);

                            foreach (RepRelation _RR in _RRow._RepPredecessors)
                            {
                                _Record = _Delimiter + _RR.sID + _Delimiter + CEscape(_RR.sName)
                                    + _Delimiter + CEscape(_RR.sType) + _Delimiter + CEscape(_RR.sLag);
                                _SW.WriteLine(_Record);
                            }
                        }


                        if (_RRow._RepSuccessors != null && _RRow._RepSuccessors.Count > 0)
                        {
                            _Record = _Delimiter + _RRow._RepSuccessors.sID + _Delimiter + CEscape(_RRow._RepSuccessors.sName)
                                + _Delimiter + CEscape(_RRow._RepSuccessors.sType) + _Delimiter + CEscape(_RRow._RepSuccessors.sLag);
                            _SW.WriteLine(_Record);

                            foreach (RepRelation _RS in _RRow._RepSuccessors)
                            {
                                _Record = _Delimiter + _RS.sID + _Delimiter + CEscape(_RS.sName)
                                    + _Delimiter + CEscape(_RS.sType) + _Delimiter + CEscape(_RS.sLag);
                                _SW.WriteLine(_Record);
                            }
                        }


                        // Schedule lines carry seven fields in the same order as the array filled
                        // when the list was built.
                        if (_RRow._RepSchedules != null && _RRow._RepSchedules.Count > 0)
                        {
                            _Record = _Delimiter + _RRow._RepSchedules.sID + _Delimiter + CEscape(_RRow._RepSchedules.sName)
                                + _Delimiter + CEscape(_RRow._RepSchedules.sUnits) + _Delimiter + CEscape(_RRow._RepSchedules.sWork)
                                + _Delimiter + CEscape(_RRow._RepSchedules.sDelay) + _Delimiter + CEscape(_RRow._RepSchedules.sStart)
                                + _Delimiter + CEscape(_RRow._RepSchedules.sFinish);
                            _SW.WriteLine(_Record);

                            foreach (RepSchedule _RS in _RRow._RepSchedules)
                            {
                                _Record = _Delimiter + _RS.sID + _Delimiter + CEscape(_RS.sName)
                                    + _Delimiter + CEscape(_RS.sUnits) + _Delimiter + CEscape(_RS.sWork)
                                    + _Delimiter + CEscape(_RS.sDelay) + _Delimiter + CEscape(_RS.sStart)
                                    + _Delimiter + CEscape(_RS.sFinish);
                                _SW.WriteLine(_Record);
                            }
                        }


                        // Notes are written as a label line, the word Notes followed by three
                        // trailing delimiters, then the escaped text on its own line, also shifted
                        // one column right.
                        if (_RRow._Notes != null && _RRow._Notes.Length > 0)
                        {
                            _Record = _Delimiter + "Notes" + _Delimiter + _Delimiter + _Delimiter;
                            _SW.WriteLine(_Record);
                            _Record = _Delimiter + CEscape(_RRow._Notes);
                            _SW.WriteLine(_Record);
                        }
                    }
                    else if (_RRow.Tag is ValdeTra.Mpp.Resource)
                    {
                        // Resource rows carry only schedules and notes, since relation lists are
                        // only built for task rows.
                        if (_RRow._RepSchedules != null && _RRow._RepSchedules.Count > 0)
                        {
                            _Record = _Delimiter + _RRow._RepSchedules.sID + _Delimiter + CEscape(_RRow._RepSchedules.sName)
                                + _Delimiter + CEscape(_RRow._RepSchedules.sUnits) + _Delimiter + CEscape(_RRow._RepSchedules.sWork)
                                + _Delimiter + CEscape(_RRow._RepSchedules.sDelay) + _Delimiter + CEscape(_RRow._RepSchedules.sStart)
                                + _Delimiter + CEscape(_RRow._RepSchedules.sFinish);
                            _SW.WriteLine(_Record);

                            foreach (RepSchedule _RS in _RRow._RepSchedules)
                            {
                                _Record = _Delimiter + _RS.sID + _Delimiter + CEscape(_RS.sName)
                                    + _Delimiter + CEscape(_RS.sUnits) + _Delimiter + CEscape(_RS.sWork)
                                    + _Delimiter + CEscape(_RS.sDelay) + _Delimiter + CEscape(_RS.sStart)
                                    + _Delimiter + CEscape(_RS.sFinish);
                                _SW.WriteLine(_Record);
                            }
                        }


                        if (_RRow._Notes != null && _RRow._Notes.Length > 0)
                        {
                            _Record = _Delimiter + "Notes" + _Delimiter + _Delimiter + _Delimiter;
                            _SW.WriteLine(_Record);
                            _Record = _Delimiter + CEscape(_RRow._Notes);
                            _SW.WriteLine(_Record);
                        }
                    }
                }
            }

            // The writer is flushed but not disposed, so the caller's stream stays open and the
            // caller remains responsible for closing it.
            _SW.Flush();
        }

        /// <summary>
        /// Wraps a field in double quotes and doubles any quote inside it, so delimiters and line
        /// breaks in the text stay within one CSV field. For example, a"b becomes "a""b", and null
        /// becomes an empty quoted field.
        /// </summary>
        public String CEscape(String _input)
        {
            return "\"" + (_input ?? "").Replace("\"", "\"\"") + "\"";
        }

        public override bool CanExportXML
        {
            get
            {
                return true;
            }
        }

        public override bool CanExportRTF
        {
            get
            {
                return false;
            }
        }

        public override void ExportRTF(string FileName)
        {

        }

        /// <summary>
        /// Renders the grid as one XHTML page and returns it together with a separate fixed-header
        /// page and the x positions of the column borders. Each grid row becomes a table row,
        /// followed by nested detail rows for the relations, schedules and notes that Compute
        /// attached. The embedded getRowsBounds script returns the bottom coordinate of every tr,
        /// joined with commas, so detail rows are counted alongside grid rows.
        /// </summary>
        public override ReportBase.ReportAsHtmlPackage AsHtmlPackage(MPPSize pageContentSizeInPixels)
        {
            ReportBase.ReportAsHtmlPackage _RARP = new ReportAsHtmlPackage();
            // The table's min-width is the page content width, and table-layout fixed makes the td
            // widths written below take effect.
            StringBuilder _HTML = new StringBuilder(@"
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
			.detailRow{
				column-span: all;
			}

			td{
				white-space: nowrap;
				padding: 0 " + cellPadding.ToString() + @"px;
				font-size: 13px;
			}

			.detailRow table{
				border-collapse: collapse;
				font-style: italic;
				font-size: 11px;				
			}
			
			.detailHeader td{
				border-bottom: 1px solid black;
			}
		</style>
	</head>
	<body style='margin: 0; padding: 0;'>
		<table style='border-collapse:collapse; table-layout:fixed; align: center; min-width: " + pageContentSizeInPixels.Width.ToString() + @"px;'>");

            foreach (RRow _RRow in mGrid.TRows)
            {
                // Each td is the column width plus padding on both sides. The inner div is exactly
                // the column width with overflow hidden, which clips longer text. With width 80
                // and padding 10, the td is 100px and the div 80px.
                _HTML.Append("<tr style='height: ").Append(_RRow.Height).Append("px'>");
				foreach (RCell _RCell in _RRow.Cells)
                {	
					_HTML.Append("<td style='");
					_HTML.Append("width: ").Append(_RCell.PColumn.Width + (cellPadding * 2)).Append("px;");
					_HTML.Append(" height: ").Append(_RRow.Height).Append("px;");
					_HTML.Append(" text-align: ");
					// An alignment value outside these three cases leaves text-align without a
					// value in the style.
					switch (_RCell.PColumn.AlignData)
					{
						case RColumn.Align.ALIGN_LEFT:
							_HTML.Append("left;");
							break;
						case RColumn.Align.ALIGN_CENTER:
							_HTML.Append("center;");
							break;
						case RColumn.Align.ALIGN_RIGHT:
							_HTML.Append("right;");
							break;
                    }
					_HTML.Append("'><div style='");
					_HTML.Append("width: ").Append(_RCell.PColumn.Width).Append("px;");
					_HTML.Append(" height: ").Append(_RRow.Height).Append("px;");
					_HTML.Append(" overflow: hidden;'>");
					// Indicator cells render one image per name from the Images/Indicators folder
					// instead of text. A cell without images stays empty.
					if (!_RCell.UseImages) 
					{
						if (_RCell.Text != null) 
							_HTML.Append(EncodeHtml(_RCell.Text));
					}
					else
					{
						if (_RCell.Images != null && _RCell.Images.Count > 0)
						{
							foreach (string str in _RCell.Images) 
								_HTML.Append("<img src='Images/Indicators/") .Append(EncodeHtml(str))  .Append("'/>");
						}
					}
					_HTML.Append("</div></td>");
				}
				// A trailing empty cell ends each row, matching the fixed header, so both tables
				// have the same number of cells per row.
				_HTML.Append("<td></td>");
				_HTML.Append("</tr>");

				// Details render in the same order as in the CSV: predecessors, successors,
				// schedules, then notes.
				if (_RRow.Tag is ValdeTra.Mpp.Task)
                {
					if (_RRow._RepPredecessors.Count > 0)
						AddRepRelationsList(_RRow._RepPredecessors, _HTML);
					if (_RRow._RepSuccessors.Count > 0)
						AddRepRelationsList(_RRow._RepSuccessors, _HTML);
				}
				if (_RRow._RepSchedules.Count > 0)
					AddRepSchedulesList(_RRow._RepSchedules, _HTML);
				if (_RRow._Notes != "")
					AddNotes(_RRow._Notes, _HTML);
			}
			_HTML.Append("</table>");
			_HTML.Append("</body></html>");
			_RARP.contentHtml = _HTML.ToString();
			// The fixed header is rendered as its own page with the same width, and its cell
			// height is passed as TColumns.Height minus 2.
			_RARP.fixedHeaderHtml = HtmlFixedHeader(new MPPSize(pageContentSizeInPixels.Width, mGrid.TColumns.Height - 2));

			// Border positions are cumulative right edges including padding. Columns of width 80
			// and 120 give 100 and then 240.
			_RARP.columnsBorders = new System.Collections.Generic.List<int>();
			int currentX = 0;
			foreach (RColumn col in mGrid.TColumns)
			{
				currentX = currentX + col.Width + (cellPadding * 2);
				_RARP.columnsBorders.Add(currentX);
			}
			return _RARP;
        }

		/// <summary>
		/// Appends one row holding a nested table. The first cell is empty so the detail starts
		/// under the second column, and colspan covers the remaining columns, for example 5 when
		/// the grid has 6. The header row uses the list's own labels, and each relation adds one
		/// row; sID is inserted without encoding.
		/// </summary>
		private void AddRepRelationsList(RepRelationsList repList, StringBuilder sb)
		{
			sb.Append(string.Format("<tr><td></td><td class='detailRow' colspan='" + (mGrid.TColumns.Count - 1).ToString() + "'><table><tr class='detailHeader'><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>",
					   repList.sID, EncodeHtml(repList.sName), EncodeHtml(repList.sType), EncodeHtml(repList.sLag)));
			foreach (RepRelation _RR in repList)
            {
				sb.Append(string.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>",
					   _RR.sID, EncodeHtml(_RR.sName), EncodeHtml(_RR.sType), EncodeHtml(_RR.sLag)));
			}
			sb.Append("</table></td></tr>");
		}

		/// <summary>
		/// Same layout as the relation list, with seven cells per row for ID, name, units, work,
		/// delay, start and finish.
		/// </summary>
		private void AddRepSchedulesList(RepSchedulesList repList, StringBuilder sb)
		{
			sb.Append(string.Format("<tr><td></td><td class='detailRow' colspan='" + (mGrid.TColumns.Count - 1).ToString() + "'><table><tr class='detailHeader'><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td></tr>",
							repList.sID, EncodeHtml(repList.sName), EncodeHtml(repList.sUnits), EncodeHtml(repList.sWork), EncodeHtml(repList.sDelay), EncodeHtml(repList.sStart), EncodeHtml(repList.sFinish)));
			foreach (RepSchedule _RS in repList)
			{
				sb.Append(string.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td></tr>",
									_RS.sID, EncodeHtml(_RS.sName), EncodeHtml(_RS.sUnits), EncodeHtml(_RS.sWork), EncodeHtml(_RS.sDelay), EncodeHtml(_RS.sStart), EncodeHtml(_RS.sFinish)));
			}
			sb.Append("</table></td></tr>");
		}

		/// <summary>
		/// Notes go in a single nested table headed by the localized text stored in HPVDictionary
		/// under kReports_Simple_Notes. Wrapping is turned back on here, overriding the nowrap set
		/// for every td, and the table is capped at 300px wide.
		/// </summary>
		private void AddNotes(String _Notes, StringBuilder sb)
        {
			sb.Append(string.Format(@"
<tr>
	<td></td>
	<td class='detailRow' colspan = '{0}' style='white-space: normal'>
		<table style='max-width: 300px;'>
			<tr class='detailHeader'><td>{1}</td></tr>
			<tr><td style='white-space: normal'>{2}</td></tr>
		</table>
	</td>
</tr>", mGrid.TColumns.Count - 1, EncodeHtml(Global.lang.HPVDictionary["kReports_Simple_Notes"].ToString()), EncodeHtml(_Notes)));
		}

		/// <summary>
		/// Ampersands are replaced first, so the entities produced by the later replacements are
		/// not encoded a second time. Null yields an empty string.
		/// </summary>
		private static string EncodeHtml(string _input)
		{
			if (_input == null) return "";
			return _input.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
				.Replace("\"", "&quot;").Replace("'", "&#39;");
		}

		/// <summary>
		/// Builds the column header as a standalone page with the same padding and width rules as
		/// AsHtmlPackage, so its cells line up with the body columns.
		/// </summary>
		public string HtmlFixedHeader(MPPSize pageContentSizeInPixels)
		{
			StringBuilder _HTML = new StringBuilder(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">
<html lang=""en"" xml:lang=""en"" xmlns=""http://www.w3.org/1999/xhtml"">
	<head>
		<title></title>
		<meta content=""text/html;charset=utf-8"" http-equiv=""Content-Type""/>
		<style type=""text/css"">
			td{
				white-space: nowrap;
				padding: 0 " + cellPadding.ToString() + @"px;
				font-size: 13px;
			}
		
			.detailHeader td{
				border-bottom: 2px solid black;
				font-weight: bold;
			}
		</style>
	</head>
	<body style='margin:0; padding:0;'>
		<table style='border-collapse:collapse; table-layout:fixed; align: center; min-width: " + pageContentSizeInPixels.Width.ToString() + @"px;'>
			<tr class='detailHeader'>");
			// One header cell per column, with the td width computed exactly as in the body rows.
			foreach (RColumn _RCol in mGrid.TColumns)
			{
				_HTML.Append("<td style='");
				_HTML.Append("width: ").Append(_RCol.Width + (cellPadding * 2)).Append("px;");
				// The td height comes from the argument, while the inner div uses the grid's full
				// column header height.
				_HTML.Append(" height: ").Append(pageContentSizeInPixels.Height).Append("px;");
				_HTML.Append(" text-align: ");
				switch (_RCol.AlignData)
				{
					case RColumn.Align.ALIGN_LEFT:
						_HTML.Append("left;");
						break;
					case RColumn.Align.ALIGN_CENTER:
						_HTML.Append("center;");
						break;
					case RColumn.Align.ALIGN_RIGHT:
						_HTML.Append("right;");
						break;
				}
				_HTML.Append("'><div style='");
				_HTML.Append("width: ").Append(_RCol.Width).Append("px;");
				_HTML.Append(" height: ").Append(mGrid.TColumns.Height).Append("px;");
				_HTML.Append(" overflow: hidden;'>");
				// Both indicator field types show the single shared indicators image instead of a
				// title. Other columns show their encoded title, or nothing if Title is null.
				if (_RCol.FieldType == HPVDefinitions.HPVFields_Enum.IndicatorFlag || _RCol.FieldType == HPVDefinitions.HPVFields_Enum.IndicatorLastPub)
				{
					_HTML.Append("<img src='Images/Indicators/indicators.gif'/>");
				}
				else if (_RCol.Title != null)
					_HTML.Append(EncodeHtml(_RCol.Title.ToString()));
				_HTML.Append("</div></td>");
			}
			// Matches the trailing empty cell of each body row.
			_HTML.Append("<td></td>");
			_HTML.Append("</tr></table>");
			_HTML.Append("</body></html>");
			return _HTML.ToString();
		}

        /// <summary>
        /// Value-type holder for report settings. Each assignment copies it, so changing a copy
        /// leaves the report's Definition field unchanged.
        /// </summary>
        public struct rpDefinition
        {
            private String mReportName;
            private rpDurationEnum mReportDuration;
            private int mCount;
            private String mReportTable;
            private String mReportFilter;
            private bool mHilight;
            private bool mShowSummary;
            private bool mShowGrayBands;

            public String Name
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

            public rpDurationEnum Period
            {
                get
                {
                    return mReportDuration;
                }
                set
                {
                    mReportDuration = value;
                }
            }

            public int Count
            {
                get
                {
                    return mCount;
                }
                set
                {
                    mCount = value;
                }
            }

            public String Table
            {
                get
                {
                    return mReportTable;
                }
                set
                {
                    mReportTable = value;
                }
            }

            public String Filter
            {
                get
                {
                    return mReportFilter;
                }
                set
                {
                    mReportFilter = value;
                }
            }

            public bool Highlight
            {
                get
                {
                    return mHilight;
                }
                set
                {
                    mHilight = value;
                }
            }

            public bool ShowSummaryTasks
            {
                get
                {
                    return mShowSummary;
                }
                set
                {
                    mShowSummary = value;
                }
            }

            public bool GrayBands
            {
                get
                {
                    return mShowGrayBands;
                }
                set
                {
                    mShowGrayBands = value;
                }
            }
        }

        /// <summary>
        /// Value-type set of switches for report details. In this class only TaskNotes,
        /// TaskPredecessors, TaskSuccessors and AssignmentsSchedule change the output; the other
        /// switches are stored but not read here.
        /// </summary>
        public struct rpDetails
        {
            private bool mTaskNotes;
            private bool mTaskObjects;
            private bool mTaskPredecessors;
            private bool mTaskSuccesors;
            private bool mAssignmentsNotes;
            private bool mAssignmentsSchedule;
            private bool mAssignmentCost;
            private bool mAssignmentsWork;
            private bool mBorderAroundDetails;
            private bool mGridlinesBetwDetails;
            private bool mShowTotals;

            public bool TaskNotes
            {
                get
                {
                    return mTaskNotes;
                }
                set
                {
                    mTaskNotes = value;
                }
            }

            public bool TaskObjects
            {
                get
                {
                    return mTaskObjects;
                }
                set
                {
                    mTaskObjects = value;
                }
            }

            public bool TaskPredecessors
            {
                get
                {
                    return mTaskPredecessors;
                }
                set
                {
                    mTaskPredecessors = value;
                }

            }

            public bool TaskSuccessors
            {
                get
                {
                    return mTaskSuccesors;
                }
                set
                {
                    mTaskSuccesors = value;
                }
            }

            public bool AssignmentNotes
            {
                get
                {
                    return mAssignmentsNotes;
                }
                set
                {
                    mAssignmentsNotes = value;
                }
            }

            public bool AssignmentsSchedule
            {
                get
                {
                    return mAssignmentsSchedule;
                }
                set
                {
                    mAssignmentsSchedule = value;
                }
            }

            public bool AssignmentCost
            {
                get
                {
                    return mAssignmentCost;
                }
                set
                {
                    mAssignmentCost = value;
                }
            }
            public bool AssignmentsWork
            {
                get
                {
                    return mAssignmentsWork;
                }
                set
                {
                    mAssignmentsWork = value;
                }
            }

            public bool BorderAroundDetails
            {
                get
                {
                    return mBorderAroundDetails;
                }
                set
                {
                    mBorderAroundDetails = value;
                }
            }

            public bool GridlinesBetweenDetails
            {
                get
                {
                    return mGridlinesBetwDetails;
                }
                set
                {
                    mGridlinesBetwDetails = value;
                }
            }

            public bool ShowTotals
            {
                get
                {
                    return mShowTotals;
                }
                set
                {
                    mShowTotals = value;
                }
            }
        }
    }
}
