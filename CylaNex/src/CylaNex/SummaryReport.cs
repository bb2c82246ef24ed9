/*
 * Builds a project summary from an MPP file and renders it as CSV or as an HTML page. The
 * constructor sets up page, header and footer settings, stores the definition, and then calls
 * ProcessFile. ProcessFile treats the first entry of AllTasks as the project-level task and turns
 * its date, duration, work and cost fields into display strings. It also tallies resources and
 * tasks into public counters. ExportCSV and AsHtmlPackage only read those cached strings and
 * counters and never re-read the file, so they depend on the constructor having finished.
 * AddAHtmlHeadline and AddAHtmlRow append table rows to one shared StringBuilder in the order
 * AsHtmlPackage calls them.
 */
using System;

using ValdeTra.Mpp;
using Velvario.Print;
using Support = ValdeTra.Support;

namespace CylaNex 
{
	/// <summary>
	/// Summary Report 
	/// </summary>
	public class SummaryReport : ReportBase
	{
       
        /// <summary>
        /// Value-type bundle of report name, company and font list supplied by the caller; because
        /// it is a struct, Definition holds its own copy, though ArrFonts in that copy still refers
        /// to the same list object as the caller's.
        /// </summary>
        public struct rpDefinition
        {

            string mReportName;

            public string Name
            {
                get { return mReportName; }
                set { mReportName = value; }
            }
            string mCompany;

            public string Company
            {
                get { return mCompany; }
                set { mCompany = value; }
            }

            Support.Collections.ArrayList mArrFonts;

            public Support.Collections.ArrayList ArrFonts
            {
                get { return mArrFonts; }
                set { mArrFonts = value; }
            }
        }


        // Definition of this report ---------------------------------------
        public rpDefinition Definition;



        /// <summary>
        /// Project file given to the constructor; ProcessFile reads its header, tasks and
        /// resources, and ExportCSV reads the manager name from its header.
        /// </summary>
        private MPPFile mReportFile = null;
		/// <summary>
		/// Entry at index 0 of AllTasks, the single source for every date, duration, work and cost
		/// string produced by ProcessFile.
		/// </summary>
		private Task mInitialTask = null;

		
		// vars for the table -- to be filled in Process File and read from table call
		public string sTReportName, sTCompany, sDateStartDate, sDateFinishDate, sDateBaseLineStart,
				sDateBaseLineFinish, sDateActualStart, sDateActualFinish, sDateStartVariance, 
				sDateFinishVariance, sDurScheduleFrom, sDurRemaining, sDurDateBaseline, 
				sDurDateActual, sDurDateVariance, sDurPercentComplete, sWScheduleFrom, 
				sWScheduleRemaining, sWBaselineStart, sWBaselineWork, sWWorkVariance, 
				sWPercentageComplete, sCScheduleFrom, sCScheduleRemaining, sCBaselineStart,
				sCBaselineWork, sCWorkVariance, sCPercentageComplete;

		/// <summary>
		/// Counters filled by ProcessFile; each total is the sum of the other counters in its
		/// group, so an item that no branch counts is also missing from the total.
		/// </summary>
		public int mRes_Overallocated, mRes_Work, mRes_Material, mRes_Total, mTask_NotStarted, mTask_Completed, mTask_InProgress, mTask_Total;

        /// <summary>
        /// Only the mFile member of _APS is used; the page settings are built new here, not copied
        /// from _APS.
        /// </summary>
        public SummaryReport(MPPFile _file, Velvario.Print.AdvancedPrintSettings _APS, rpDefinition _Definition, ClassType _ClassType = ClassType.Task)
            : base(_file)
        {
            mReportFile = _file;
            // Indexing throws if AllTasks is empty, and the cast throws if index 0 does not hold a
            // Task, so construction requires at least one task in the file.
            mInitialTask = (Task)mReportFile.AllTasks[0];

            ReportType = ReportTypesEnum.rtSummary;
            ReportDest = ReportDestinationEnum.rdWin;
            ReportImg = ReportImageEnum.riSummary;

            Name = _Definition.Name;
            ParentFile = _file;


            // ViewData carries the file reference, print settings and RTF header/footer text for
            // this report.
            ViewData _VD = new ViewData();
            _VD.mFile = _APS.mFile;


            // Settings describe a bordered, scalable report with print and preview buttons and no
            // timescale; plain scaling is on while fit-into scaling is off, and the border type is
            // None.
            PageSettings = new AdvancedPrintSettings(SettingType.Report, ScreenTypes.All, _VD);
            PageSettings.ReportName = Name;
            PageSettings.ViewName = Name;

            PageSettings.HasBorder = true;
            PageSettings.HasTimescale = false;
            PageSettings.HasPrintButton = true;
            PageSettings.HasPrintPreviewButton = true;
            PageSettings.HasScaling = true;
            PageSettings.HasScalingFitInto = false;

            PageSettings.Borders = BordersType.None;

            _VD.AdvancedPrintSettings = PageSettings;

            _VD.Header_RTF_Left = "";
            // Centered header, with the &[Report], &[AsOf], &[Date], &[Project Title] and
            // &[Manager] tokens kept as literal text inside the RTF; the left and right slots are
            // empty strings.
            _VD.Header_RTF_Center = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}}{\*\generator Riched20 5.50.30.2002;}\viewkind4\uc1\pard\qc\f0\fs16&[Report] &[AsOf] &[Date]\par&[Project Title]\par&[Manager]\par\par}";
            _VD.Header_RTF_Right = "";

            _VD.Footer_RTF_Left = "";
            // Footer holds only the centered &[Page] token, with the same font table as the
            // header.
            _VD.Footer_RTF_Center = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}}{\*\generator Riched20 5.50.30.2002;}\viewkind4\uc1\pard\qc\f0\fs16 Page &[Page]\par}";
            _VD.Footer_RTF_Right = "";



            Definition = _Definition;

            // ProcessFile must run after ParentFile and mInitialTask are set, because its fallback
            // values are built against ParentFile and all its task fields come from mInitialTask.
            ReportClassType = _ClassType;
            
            // all of the information from the file is processed
			ProcessFile();
		}

		// this function is used to convert the enum into an appropriate text for output
		private string GetUnitsByType(TimeUnitsEnum ut)
		{
			string uni;

			// Maps a time unit to a short label, so units_Hours gives "hrs" and units_Percentage
			// gives "%"; any unit not listed falls to the default and gives an empty string
			// instead of throwing.
			switch (ut)
			{
				case(TimeUnitsEnum.units_Minutes):
					uni = "mins";
					break;

				case(TimeUnitsEnum.units_Hours):
					uni = "hrs";
					break;

				case(TimeUnitsEnum.units_Days):
					uni = "days";
					break;

				case(TimeUnitsEnum.units_Weeks):
					uni = "wks";
					break;

				case(TimeUnitsEnum.units_Years):
					uni = "yrs";
					break;

				case(TimeUnitsEnum.units_Percentage):
					uni = "%";
					break;

				case(TimeUnitsEnum.units_Months):
					uni = "mths";
					break;

				default:
					uni = "";
					break;
			}

			return uni;
		}

		/// <summary>
		/// Runs once, from the constructor, and fills every public string and counter that the
		/// export methods read.
		/// </summary>
		private void ProcessFile()
		{
			// all of the processing is done here.
			sTReportName = mReportFile.ProjectHeader.ProjectTab;
			sTCompany = mReportFile.ProjectHeader.Company;

			// Dates use the default ToString with no language argument, unlike the variance and
			// duration strings below, which are formatted with Global.lang.
			sDateStartDate = mInitialTask.Start.ToString();
			sDateFinishDate = mInitialTask.Finish.ToString();
			sDateBaseLineStart = mInitialTask.BaselineStart.ToString();
			sDateBaseLineFinish = mInitialTask.BaselineFinish.ToString();
			sDateActualStart = mInitialTask.ActualStart.ToString();
			sDateActualFinish = mInitialTask.ActualFinish.ToString();

            sDateStartVariance = mInitialTask.StartVariance.ToString(Global.lang);
			sDateFinishVariance = mInitialTask.FinishVariance.ToString(Global.lang);

            // Each duration that is null falls back to a zero-valued MPPDuration created for
            // ParentFile, so a missing field still produces a formatted value through the same
            // ToString(Global.lang) call instead of a null reference.
            sDurScheduleFrom = mInitialTask.Duration != null ? mInitialTask.Duration.ToString(Global.lang) : new MPPDuration(ParentFile, 0, -1).ToString(Global.lang);
			sDurRemaining = mInitialTask.RemainingDuration != null ? mInitialTask.RemainingDuration.ToString(Global.lang) : new MPPDuration(ParentFile, 0, -1).ToString(Global.lang);
	        sDurDateBaseline = mInitialTask.BaselineDuration != null ? mInitialTask.BaselineDuration.ToString(Global.lang) : new MPPDuration(ParentFile, 0, -1).ToString(Global.lang);
	        sDurDateActual = mInitialTask.ActualDuration != null ? mInitialTask.ActualDuration.ToString(Global.lang) : new MPPDuration(ParentFile, 0, -1).ToString(Global.lang);
	        sDurDateVariance = mInitialTask.DurationVariance != null ? mInitialTask.DurationVariance.ToString(Global.lang) : new MPPDuration(ParentFile, 0, -1).ToString(Global.lang);
	        // The percent fallback is a zero MPPPercent, formatted without a language argument.
	        sDurPercentComplete = mInitialTask.PercentComplete != null ? mInitialTask.PercentComplete.ToString() : new MPPPercent(ParentFile, 0).ToString();

            // The work fallbacks are a zero MPPWork built from a long literal and formatted with
            // Global.lang, like the durations.
            sWScheduleFrom = mInitialTask.Work != null ? mInitialTask.Work.ToString(Global.lang) : new MPPWork(ParentFile, 0L).ToString(Global.lang);
			sWScheduleRemaining = mInitialTask.RemainingWork != null ? mInitialTask.RemainingWork.ToString(Global.lang) : new MPPWork(ParentFile, 0L).ToString(Global.lang);
			sWBaselineWork = mInitialTask.BaselineWork != null ? mInitialTask.BaselineWork.ToString(Global.lang) : new MPPWork(ParentFile, 0L).ToString(Global.lang);
			// sWBaselineStart receives ActualWork, and both exports print it under the Actual
			// label, so its name does not describe its content.
			sWBaselineStart = mInitialTask.ActualWork != null ? mInitialTask.ActualWork.ToString(Global.lang) : new MPPWork(ParentFile, 0L).ToString(Global.lang);
			sWWorkVariance = mInitialTask.WorkVariance != null ? mInitialTask.WorkVariance.ToString(Global.lang) : new MPPWork(ParentFile, 0L).ToString(Global.lang);
            sWPercentageComplete = mInitialTask.PercentWorkComplete != null ? mInitialTask.PercentWorkComplete.ToString() : new MPPPercent(ParentFile, 0).ToString();


            // Cost strings use ToString without a language argument; a null cost becomes a zero
            // MPPCost for ParentFile.
            sCScheduleFrom = mInitialTask.Cost != null ? mInitialTask.Cost.ToString() : new MPPCost(ParentFile, 0L).ToString();
            sCScheduleRemaining = mInitialTask.RemainingCost != null ? mInitialTask.RemainingCost.ToString() : new MPPCost(ParentFile, 0L).ToString();
            sCBaselineStart = mInitialTask.BaselineCost != null ? mInitialTask.BaselineCost.ToString() : new MPPCost(ParentFile, 0L).ToString();
            // sCBaselineWork receives ActualCost and is printed under the Actual label in both
            // exports.
            sCBaselineWork = mInitialTask.ActualCost != null ? mInitialTask.ActualCost.ToString() : new MPPCost(ParentFile, 0L).ToString();
            sCWorkVariance = mInitialTask.CostVariance != null ? mInitialTask.CostVariance.ToString() : new MPPCost(ParentFile, 0L).ToString();
            // Filled from PhysicalPercentComplete; ExportCSV pads this cell with separators and
            // AsHtmlPackage passes an empty string for it, so neither export prints this value.
            sCPercentageComplete = mInitialTask.PhysicalPercentComplete != null ? mInitialTask.PhysicalPercentComplete.ToString() : new MPPPercent(ParentFile, 0).ToString();


			// resource information
			Support.Collections.ArrayList allResources = mReportFile.AllResources;

			// Resource counters are reset before counting; mRes_Total is recomputed from them
			// after the loop.
			mRes_Work = mRes_Overallocated = mRes_Total = mRes_Material = 0;


			// we need to loop through all of the resources, and get: work resources, oa resources, other resources, total resources
			for (int i = 0; i < allResources.Count; i++)
			{
                Resource r = allResources[i] as Resource;

                // Entries flagged IsNull are skipped; every other resource that is not a work
                // resource counts as material.
                if (!r.IsNull)
                {
                    if (r.IsWork())
                    {
                        // A work resource counts as overallocated or as plain work, never both,
                        // and one whose Overallocated is null counts in neither. For example, one
                        // overallocated work resource, one plain work resource and one material
                        // resource give 1, 1 and 1, with a total of 3.
                        if (!r.IsNull && r.Overallocated != null)
                        {
                            if (r.Overallocated.Bool)
                                mRes_Overallocated++;
                            else
                                mRes_Work++;
                        }
                    }
                    else mRes_Material++;
                }
			}

			// calculate the total resources
			mRes_Total = mRes_Work + mRes_Overallocated + mRes_Material;


			// now that we are done with that, lets go after the task information.
			Support.Collections.ArrayList allTasks = mReportFile.AllTasks;

			// Holds the percent of the task currently examined and is reset at the start of each
			// iteration.
			float PercentComplete = 0;

			mTask_Total = mTask_NotStarted = mTask_InProgress = mTask_Completed = 0;

			// just loop through the list of tasks and determine what percent they are complete.  
			for (int i = 0; i < allTasks.Count; i++)
			{
                // The reset ensures that a null entry, an IsNull task or a missing PercentComplete
                // leaves the value at 0, so the task counts as not started.
                PercentComplete = 0;
                if (allTasks[i] != null && !((Task)allTasks[i]).IsNull && ((Task)allTasks[i]).PercentComplete != null)
                    PercentComplete = Convert.ToSingle(((Task)allTasks[i]).PercentComplete.Percent);

                // Exact comparisons: 0 is not started, exactly 100 is completed, and any other
                // value, such as 45 or 99.5, is in progress.
                if (PercentComplete == 0)
                    mTask_NotStarted++;
                else if (PercentComplete == 100)
                    mTask_Completed++;
                else
                    mTask_InProgress++;
			}

			// calculate the total tasks

			mTask_Total = mTask_NotStarted + mTask_InProgress + mTask_Completed;

		}
        /// <summary>
        /// Returns true unconditionally, which enables the ExportCSV override below.
        /// </summary>
        public override bool CanExportCSV
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Writes a fixed grid in which most rows hold two label/value pairs separated by one empty
        /// cell and end with a trailing separator; c is the base class's CommaInternational, not a
        /// literal comma. The writer is flushed but not closed or disposed, so the caller's stream
        /// stays open.
        /// </summary>
        public override void ExportCSV(System.IO.Stream FileName)
        {
            string line, line2;
            string c = CommaInternational;

            System.IO.StreamWriter sw = new System.IO.StreamWriter(FileName);
            // Title row: report name, KeyAsOf and the current time, formatted as an MPPDate for
            // ParentFile.
            sw.WriteLine(c + c + Name + KeyAsOf + " " + new MPPDate(ParentFile, System.DateTime.Now).ToString() + c + c + c);
            sw.WriteLine(c + c + sTReportName + c + c + c);

            // Commas in the manager name are replaced with spaces so that the name stays in one
            // cell.
            line = mReportFile.ProjectHeader.Manager.Replace(",", " ");
            sw.WriteLine(c + c + line + c + c + c);
            sw.WriteLine("");
            sw.WriteLine("");

            sw.WriteLine("Dates" + c + c + c + c);

            line = "Start:" + c + sDateStartDate;
            line2 = "Finish:" + c + sDateFinishDate;
            // Row layout: label, value, empty cell, label, value, trailing separator; the date
            // rows below follow the same pattern.
            sw.WriteLine(line + c + c+ line2 +c);

            line = "Baseline start:" + c + sDateBaseLineStart;
            line2 = "Baseline finish:" + c + sDateBaseLineFinish;
            sw.WriteLine(line + c + c + line2 + c);

            line = "Actual start:" + c + sDateActualStart;
            line2 = "Actual finish:" + c + sDateActualFinish;
            sw.WriteLine(line + c + c + line2 + c);

            line = "Start variance:" + c + sDateStartVariance;
            line2 = "Finish variance:" + c + sDateFinishVariance;
            sw.WriteLine(line + c + c + line2 + c);

            sw.WriteLine("");


            // Section headings are padded with separators so that they span the same number of
            // columns as the data rows.
            sw.WriteLine("Duration" + c + c + c + c+c);

            line = "Schedule from:" + c + sDurScheduleFrom;
            line2 = "Remaining:" + c + sDurRemaining;
            sw.WriteLine(line + c + c + line2 + c);

            line = "Baseline start:" + c + sDurDateBaseline;
            line2 = "Actual:" + c + sDurDateActual;
            sw.WriteLine(line + c + c + line2 + c);

            line = "Variance:" + c + sDurDateVariance;
            line2 = "Percent complete:" + c + sDurPercentComplete;
            sw.WriteLine(line + c + c + line2 + c);

            sw.WriteLine("");


            sw.WriteLine("Work" + c + c + c + c+c);

            line = "Schedule from:" + c + sWScheduleFrom;
            line2 = "Remaining:" + c + sWScheduleRemaining;
            sw.WriteLine(line + c + c + line2 + c);

            // The Work rows pair the baseline label with sWBaselineWork and the Actual label with
            // sWBaselineStart, which holds ActualWork.
            line = "Baseline start:" + c + sWBaselineWork;
            line2 = "Actual:" + c + sWBaselineStart;
            sw.WriteLine(line + c + c + line2 + c);

            line = "Variance:" + c + sWWorkVariance;
            line2 = "Percent complete:" + c + sWPercentageComplete;
            sw.WriteLine(line + c + c + line2 + c);

            sw.WriteLine("");

            sw.WriteLine("Costs" + c + c + c + c + c);

            line = "Schedule from:" + c + sCScheduleFrom;
            line2 = "Remaining:" + c + sCScheduleRemaining;
            sw.WriteLine(line + c + c + line2 + c);

            line = "Baseline start:" + c + sCBaselineStart;
            line2 = "Actual:" + c + sCBaselineWork;
            sw.WriteLine(line + c + c + line2 + c);

            line = "Variance:" + c + sCWorkVariance;
            // The cost variance row has no right-hand pair and pads with separators in its place.
            sw.WriteLine(line + c + c + c + c + c);

            sw.WriteLine("");

            // Task and resource headings sit side by side, so each row below pairs one task
            // counter with one resource counter.
            sw.WriteLine("Task status"+ c + c + c+ "Resource status" + c + c);

            line = "Tasks not yet started:" + c + mTask_NotStarted.ToString();
            line2 = "Work resources:" + c + mRes_Work.ToString();
            sw.WriteLine(line + c + c+ line2 + c);

            line = "Tasks in progress:" + c + mTask_InProgress.ToString();
            line2 = "Overallocated work resources:" + c + mRes_Overallocated.ToString();
            sw.WriteLine(line + c + c + line2 + c);

            line = "Tasks completed:" + c + mTask_Completed.ToString();
            line2 = "Material resources:" + c + mRes_Material.ToString();
            sw.WriteLine(line + c + c + line2 + c);

            line = "Total tasks:" + c + mTask_Total.ToString();
            line2 = "Total resources:" + c + mRes_Total.ToString();
            sw.WriteLine(line + c + c + line2 + c);

            // Flushing pushes the buffered text into the stream; without it, output could remain
            // in the writer's buffer.
            sw.Flush();
        }

       


        /// <summary>
        /// Returns true unconditionally, as CanExportCSV and CanExportRTF do.
        /// </summary>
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
				return true;
			}
		}

		#region AsHtml
		/// <summary>
		/// Builds a standalone XHTML page that holds one four-column table. Labels come from
		/// Global.lang.HPVDictionary, so they follow the current language, while the values are the
		/// strings cached by ProcessFile. Only contentHtml is set on the returned package.
		/// </summary>
		public override ReportAsHtmlPackage AsHtmlPackage(MPPSize pageContentSizeInPoints)
		{

            ReportAsHtmlPackage package = new ReportAsHtmlPackage();
			// The CSS gives each td a width of 25% so the four columns are equal, and marks
			// categHeader cells bold with a bottom border. The table appended next gets the page
			// content width minus 20, written with a px unit; for example, a width of 600 points
			// gives width: 580px.
			System.Text.StringBuilder htmlText = new System.Text.StringBuilder(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">
<html lang=""en"" xml:lang=""en"" xmlns=""http://www.w3.org/1999/xhtml"">
	<head>
		<title></title>
		<meta content=""text/html;charset=utf-8"" http-equiv=""Content-Type""/>
		<style type=""text/css"">
			.categHeader{
				height: 30px;
				border-bottom: 2px solid black;
				-webkit-column-span: all;
				column-span: all;
				font-weight: bold;
			}

			td{
				height: 20px;
				width: 25%;
			}
		</style>
	</head>
	<body style='maring: 0; padding: 0;'>");

			//setting the table for the columns required
			htmlText.Append("<table style='border-collapse: collapse; table-layout:fixed; align: center; margin: 0 auto; width: " + (pageContentSizeInPoints.Width - 20) +"px'>");

			//Dates
			AddAHtmlHeadline(htmlText, Global.lang.HPVDictionary["kReports_Summary_Dates"].ToString());
			// Each call adds one row of two label/value pairs; the date values are the plain
			// ToString strings set in ProcessFile.
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_Start"].ToString(), sDateStartDate, Global.lang.HPVDictionary["kReports_Summary_Finish"].ToString(), sDateFinishDate);
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_BaselineStart"].ToString(), sDateBaseLineStart, Global.lang.HPVDictionary["kReports_Summary_BaselineFinish"].ToString(), sDateBaseLineFinish);
            AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_ActualStart"].ToString(), sDateActualStart, Global.lang.HPVDictionary["kReports_Summary_ActualFinish"].ToString(), sDateActualFinish);
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_StartVariance"].ToString(), sDateStartVariance, Global.lang.HPVDictionary["kReports_Summary_FinishVariance"].ToString(), sDateFinishVariance);

			// An empty row acts as a spacer between sections; the same spacer follows each of the
			// next sections.
			htmlText.Append("<tr><td></td></tr>");

			//Duration
			AddAHtmlHeadline(htmlText, Global.lang.HPVDictionary["kReports_Summary_Duration"].ToString());
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_DurationScheduled"].ToString(), sDurScheduleFrom, Global.lang.HPVDictionary["kReports_Summary_DurationRemaining"].ToString(), sDurRemaining);
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_DurationBaseline"].ToString(), sDurDateBaseline, Global.lang.HPVDictionary["kReports_Summary_DurationActual"].ToString(), sDurDateActual);
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_DurationVariance"].ToString(), sDurDateVariance, Global.lang.HPVDictionary["kReports_Summary_DurationPercentComplete"].ToString(), sDurPercentComplete);

			htmlText.Append("<tr><td></td></tr>");

			//Work
			AddAHtmlHeadline(htmlText, Global.lang.HPVDictionary["kReports_Summary_Work"].ToString());
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_WorkScheduled"].ToString(), sWScheduleFrom, Global.lang.HPVDictionary["kReports_Summary_WorkRemaining"].ToString(), sWScheduleRemaining);
			// The Actual work cell shows sWBaselineStart, which holds ActualWork.
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_WorkBaseline"].ToString(), sWBaselineWork, Global.lang.HPVDictionary["kReports_Summary_WorkActual"].ToString(), sWBaselineStart);
            AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_WorkVariance"].ToString(), sWWorkVariance, Global.lang.HPVDictionary["kReports_Summary_WorkPercentComplete"].ToString(), sWPercentageComplete);

			htmlText.Append("<tr><td></td></tr>");

			//Costs
            AddAHtmlHeadline(htmlText, Global.lang.HPVDictionary["kReports_Summary_Costs"].ToString());
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_CostsScheduled"].ToString(), sCScheduleFrom, Global.lang.HPVDictionary["kReports_Summary_CostsRemaining"].ToString(), sCScheduleRemaining);
			// The Actual cost cell shows sCBaselineWork, which holds ActualCost.
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_CostsBaseline"].ToString(), sCBaselineStart, Global.lang.HPVDictionary["kReports_Summary_CostsActual"].ToString(), sCBaselineWork);
			// The cost percent-complete label is printed with an empty value cell.
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_CostsVariance"].ToString(), sCWorkVariance, Global.lang.HPVDictionary["kReports_Summary_CostsPercentComplete"].ToString(), "");

			htmlText.Append("<tr><td></td></tr>");

			//Task status
			AddAHtmlHeadline(htmlText, Global.lang.HPVDictionary["kReports_Summary_TaskStatus"].ToString(), Global.lang.HPVDictionary["kReports_Summary_ResourceStatus"].ToString());
			// The preceding headline, given two texts, splits into two halves, so task counts
			// appear under the left heading and resource counts under the right one.
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_Tasksnotyetstarted"].ToString(), mTask_NotStarted.ToString(), Global.lang.HPVDictionary["kReports_Summary_Workresources"].ToString(), mRes_Work.ToString());
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_Tasksinprogress"].ToString(), mTask_InProgress.ToString(), Global.lang.HPVDictionary["kReports_Summary_Overallocatedworkresources"].ToString(), mRes_Overallocated.ToString());
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_Taskscompleted"].ToString(), mTask_Completed.ToString(), Global.lang.HPVDictionary["kReports_Summary_Materialresources"].ToString(), mRes_Material.ToString());
			AddAHtmlRow(htmlText, Global.lang.HPVDictionary["kReports_Summary_Totaltasks"].ToString(), mTask_Total.ToString(), Global.lang.HPVDictionary["kReports_Summary_Totalresources"].ToString(), mRes_Total.ToString());

			htmlText.Append("</table>");
			htmlText.Append("</body></html>");

			package.contentHtml = htmlText.ToString();


			// The package carries only the HTML string; nothing is written to disk here.
			return package;
		}

		/// <summary>
		/// creates a headline on the html table that is attached to the stringbuilder
		/// </summary>
		private void AddAHtmlHeadline(System.Text.StringBuilder sb, string text, string text2 = null)
		{
			// With a second text, the headline becomes two cells of two columns each, which line
			// up above the left and right label/value pairs produced by AddAHtmlRow.
			sb.Append("<tr>");
			if (text2 == null)// span all four columns so that there is only the one headline
				sb.Append("<td colspan='4' class='categHeader'>").Append(text).Append("</td>");
			else
				sb.Append("<td colspan='2' class='categHeader'>").Append(text).Append("</td>").Append("<td colspan='2' class='categHeader'>").Append(text2).Append("</td>");
			sb.Append("</tr>");
		}

		/// <summary>
		/// creates a working row for the html table - will have two pairs of information
		/// </summary>
		private void AddAHtmlRow(System.Text.StringBuilder sb, string label1, string text1, string label2, string text2)
		{
			// Each row always emits four cells, matching the four-column colspan totals of the
			// headlines. Values are right-aligned and padded on the inner side so the two pairs
			// stay visually apart.
			sb.Append("<tr>");

			//first part of the row
			sb.Append("<td>").Append(label1).Append("</td>");
			sb.Append("<td style='text-align: right; padding-right: 10px'>").Append(text1).Append("</td>");

			//second part of row
			sb.Append("<td style='padding-left: 10px'>").Append(label2).Append("</td>");
			sb.Append("<td style='text-align: right;'>").Append(text2).Append("</td>");


			sb.Append("</tr>");
		}
		#endregion


	}


}
