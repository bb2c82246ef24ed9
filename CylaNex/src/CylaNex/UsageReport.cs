/*
 * Builds a weekly work-usage crosstab from a loaded project file and renders it as paged HTML or
 * as CSV. The constructor fills Items with rows and HItems with columns, one per Sunday-started
 * week plus a final Total column. Rows are either tasks with their resource assignments or
 * resources with their tasks. Each row's values array holds one cell per HItems entry, and the
 * last row holds the column totals. AsHtmlPackage and ExportCSV only read these lists, so the
 * constructor must finish filling them first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Velvario.Print;
using ValdeTra.Mpp;
using System.IO;
using System.Globalization;
using ValdeTra.Support.Collections;

namespace CylaNex
{
	public class UsageReport : ReportBase
	{
		#region Publics
		/// <summary>
		/// Carries the name and company given by the caller; the constructor copies Name into the
		/// report's Name, and since this is a struct, the Definition field holds its own copy.
		/// </summary>
		public struct rpDefinition
		{
			private string mReportName;
			private string mCompany;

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

			public string Company
			{
				get { return mCompany; }
				set { mCompany = value; }
			}
		}

		public rpDefinition Definition;

		private string sTReportName;
		private string sTCompany;
		private DateTime dtStartDate;
		private DateTime dtFinishDate;

		/// <summary>
		/// The Sunday on which the first week column starts, set by ProcessFile or ProcessResource;
		/// FinishDate is the Sunday that ends the last week and is itself excluded.
		/// </summary>
		public DateTime StartDate
		{
			get { return dtStartDate; }
		}

		public DateTime FinishDate
		{
			get { return dtFinishDate; }
		}

		/// <summary>
		/// One grid row: a task row, an assignment or resource row, or the Total row, which has
		/// both task and resource null; values is sized to HItems.Count and is indexed like HItems.
		/// </summary>
		public class CFItem
		{
			public ValdeTra.Mpp.Task task;
			public string name;         // name
			public decimal[] values; // usage
			public bool hidden;       // true - summary
			public bool isResource;
			public ResourceAssignment assignment;
			public Resource resource;
		}

		/// <summary>
		/// One grid column; the Total column keeps the default date DateTime.MinValue, which is how
		/// every loop tells it from a week column.
		/// </summary>
		public class CFHItem
		{
			public DateTime date;            // timescale
			public string name;         // date
		}

		public class URItemResource
		{
			public ValdeTra.Mpp.Task task;
			public CFItem cfItem;
			public ValdeTra.Mpp.ResourceAssignment resource;
			public bool hidden;           // true - summary
			public string name;              // name
			public decimal[] values;
		}

		/// <summary>
		/// Grid rows in display order, with the Total row last when any rows exist; the paging code
		/// indexes it directly by row number.
		/// </summary>
		public ValdeTra.Support.Collections.ArrayList Items;

		public ValdeTra.Support.Collections.ArrayList RItems;

		/// <summary>
		/// Grid columns: week starts in order, then Total; SetPages and DrawTimescale index it by
		/// column number.
		/// </summary>
		public ValdeTra.Support.Collections.ArrayList HItems;

		private ValdeTra.Mpp.MPPFile mReportFile = null;

		public float TaskHeight { get; set; }
		/// <summary>
		/// Width taken by the name column; MakeCalculations subtracts it from the page width before
		/// fitting 100-pixel week columns.
		/// </summary>
		public float TaskWidth { get; set; }
		#endregion


		/// <summary>
		/// Sets up report metadata and fresh page settings, then fills the grid at once. When the
		/// class type's string form is "TASK", ProcessFile runs; otherwise ProcessResource runs.
		/// </summary>
		public UsageReport(ValdeTra.Mpp.MPPFile _file, Velvario.Print.AdvancedPrintSettings _APS, UsageReport.rpDefinition _Definition, ValdeTra.Mpp.ClassType _ClassType = ValdeTra.Mpp.ClassType.Task)
			: base(_file)
		{
			mReportFile = _file;

			ReportType = ReportTypesEnum.rtCrosstab;
			ReportDest = ReportDestinationEnum.rdWin;
			ReportImg = ReportImageEnum.riCrossTab;
			Name = _Definition.Name;
			ParentFile = _file;
			ValdeTra.Mpp.ViewData _viewData = new ValdeTra.Mpp.ViewData();
			_viewData.mFile = _APS.mFile;
			// The page settings get a new ViewData that carries only the file taken from _APS; the
			// header and footer RTF below are set on that same ViewData, which is then linked back
			// to these settings.
			PageSettings = new Velvario.Print.AdvancedPrintSettings(SettingType.Report, ScreenTypes.Report, _viewData);
			PageSettings.ReportName = Name;
			PageSettings.ViewName = Name;
			PageSettings.HasBorder = true;
			PageSettings.HasTimescale = false;
			PageSettings.HasPrintButton = true;
			PageSettings.HasPrintPreviewButton = true;
			PageSettings.HasScaling = true;
			PageSettings.HasScalingFitInto = false; //'Fit slice into
			PageSettings.Borders = Velvario.Print.BordersType.None;

			string AsOf = Global.lang.HPVDictionary["kReports_AsOf"].ToString();

			_viewData.AdvancedPrintSettings = PageSettings;
			_viewData.Header_RTF_Left = "";
			_viewData.Header_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16&[Report] &[AsOf] &[Date]\\par&[Project Title]\\par&[Manager]\\par\\par}";
			_viewData.Header_RTF_Right = "";
			_viewData.Footer_RTF_Left = "";
			_viewData.Footer_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16 Page &[Page]\\par}";
			_viewData.Footer_RTF_Right = "";

			Definition = _Definition;
			ReportClassType = _ClassType;

			// The lists are created before processing so they exist even when processing throws.
			Items = new ValdeTra.Support.Collections.ArrayList();
			HItems = new ValdeTra.Support.Collections.ArrayList();
			RItems = new ValdeTra.Support.Collections.ArrayList();

			// Any exception from processing is discarded, so the report keeps whatever rows and
			// columns were added before the failure.
			try
			{
				if (ReportClassType.ToString() == "TASK")
					ProcessFile();
				else
					ProcessResource();
			}
			catch (Exception)
			{
			}
		}

		#region Report implementation
		/// <summary>
		/// Builds task-mode rows: each task hidden by no collapsed ancestor, followed by one row
		/// per named resource assignment, then a Total row. It then builds the week columns, fills
		/// each row's weekly work and row total, and finally fills the Total row from all visible
		/// non-summary tasks.
		/// </summary>
		public virtual void ProcessFile()
		{
			sTReportName = mReportFile.ProjectHeader.ProjectTab;
			sTCompany = mReportFile.ProjectHeader.Company;

			// GetSunday moves back to the week's Sunday. Adding 7 days to the finish before that
			// keeps the finish week: a finish on Thursday of the second week (start Sunday plus 11
			// days) becomes plus 18, then plus 14, so two week columns are made.
			dtStartDate = GetSunday(mReportFile.EarliestStart);
			dtFinishDate = GetSunday(mReportFile.ProjectHeader.FinishDate.AddDays(7));

			CFItem aItem32 = null;
			foreach (ValdeTra.Mpp.Task aTask in mReportFile.AllTasks)
			{
				bool v = true;
				ValdeTra.Mpp.Task aParent = aTask.ParentTask;

				// Tasks with a UniqueID of zero or less, or null tasks, get no row; the climb
				// below stops at such a parent as well.
				if (aTask.UniqueID > 0 && !aTask.IsNull)
				{
					while (aParent != null && aParent.UniqueID > 0)
					{
						if (aParent.Collapsed)
						{
							v = false;
							break;
						}
						aParent = aParent.ParentTask;
					}
					if (v)
					{
						aItem32 = new CFItem();
						aItem32.task = aTask;
						aItem32.name = "";
						// Names are indented five spaces per outline level, and assignment rows
						// one level more: a level-2 task gets 10 spaces and its resources 15. The
						// HTML cells use white-space: pre so the spaces show.
						for (int k = 0; k < aTask.OutlineLevel; k++)
							aItem32.name += "     ";
						aItem32.name += aTask.Name;
						aItem32.isResource = false;
						Items.Add(aItem32);

						for (int r = 0; r < aTask.ResourceAssignments.Count; r++)
						{
							ResourceAssignment RA = (ResourceAssignment)aTask.ResourceAssignments[r];
							// Assignments with an empty resource name get no row.
							if (RA.ResourceName == "")
							{
								continue;
							}
							aItem32 = new CFItem();
							aItem32.task = aTask;
							aItem32.name = "     ";
							for (int k = 0; k < aTask.OutlineLevel; k++)
								aItem32.name += "     ";
							aItem32.name += RA.ResourceName;
							aItem32.isResource = true;
							aItem32.assignment = RA;
							Items.Add(aItem32);
						}
					}
				}
			}
			// The Total row is added only when there are other rows; it is recognised later
			// because task and resource are both null.
			if (Items.Count > 0)
			{
				aItem32 = new CFItem();
				aItem32.name = "Total";
				Items.Add(aItem32);
			}

			CFHItem nc = null;

			string aDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

			// Shortens four-digit years in the column titles, so a pattern of M/d/yyyy becomes
			// M/d/yy.
			aDatePattern = aDatePattern.Replace("yyyy", "yy");

			DateTime date = dtStartDate;
			while (date < dtFinishDate)
			{
				nc = new CFHItem();
				nc.date = date;
				nc.name = date.ToString(aDatePattern);
				date = date.AddDays(7);
				HItems.Add(nc);
			}
			// The Total column is added last, so each row's running sum is complete by the time
			// the loop reaches it.
			nc = new CFHItem();
			nc.name = "       Total";
			HItems.Add(nc);

			int k1 = 0;
			decimal aSum, aSum2;

			foreach (CFItem aC in Items)    // All tasks
			{
				aSum = 0.0m;
				// The Total row has no task, so its cells stay zero here and are filled in the
				// next pass.
				aC.values = new decimal[HItems.Count];
				k1 = 0;
				foreach (CFHItem h in HItems)
				{
					if (aC.task != null)
					{
						if (h.date > DateTime.MinValue)  //   If not total
						{
							// Each week runs from its Sunday up to, but not including, the next
							// Sunday; a task counts only if it overlaps that span.
							DateTime date1 = h.date.AddDays(7);
							// A task's work is booked to the weeks it is done in, as its
							// assignments' time-phased data gives it.
							if (aC.task.Start < date1 && aC.task.Finish > h.date)      //  if the task works in the week
							{
								// A task row passes a null assignment, which sums all of the
								// task's work assignments; an assignment row passes its own
								// assignment.
								if (aC.isResource == false)
									aC.values[k1] = WorkInWeek(aC.task, null, h.date, date1);
								else
									aC.values[k1] = WorkInWeek(aC.task, aC.assignment, h.date, date1);
								// Rows on summary tasks, including their assignment rows, are
								// marked hidden and left out of the row total. The flag is set
								// only in an overlapping week, so a summary task that overlaps no
								// week stays unhidden.
								aC.hidden = aC.task.Summary;
								if (!aC.hidden)
									aSum += aC.values[k1];
							}
						}
						else
						{
							// Reaches here only on the Total column, which is last, so aSum
							// already holds every non-hidden week value for this row.
							aC.values[k1] = aSum;
						}
					}
					k1 += 1;
				}
			}

			// Column totals are recomputed from all tasks instead of summed from rows, which
			// avoids counting a task and its assignment rows twice. aSum2 adds up the week totals
			// for the grand total cell.
			aSum2 = 0.0m;
			k1 = 0;
			foreach (CFHItem h2 in HItems)
			{
				aSum = 0.0m;
				if (h2.date > DateTime.MinValue)  //   If not total
				{
					DateTime date1 = h2.date.AddDays(7);
					foreach (ValdeTra.Mpp.Task aTask in mReportFile.AllTasks)
					{
						// Unlike the row pass, there is no overlap test here; WorkInWeek relies on
						// the time-phased data for the interval.
						if (!aTask.IsNull && aTask.UniqueID > 0 && !aTask.Summary && IsVisible(aTask))
						{
							aSum += WorkInWeek(aTask, null, h2.date, date1);
						}
					}
					if (Items.Count > 0)
					{
						aSum2 += aSum;
						((CFItem)Items[Items.Count - 1]).values[k1] = aSum;
					}
				}
				else
				{
					((CFItem)Items[Items.Count - 1]).values[k1] = aSum2;
				}


				k1 += 1;
			}
		}

		/// <summary>
		/// Builds resource-mode rows: each resource followed by the tasks it is assigned to, then a
		/// Total row. Columns and totals follow the same scheme as ProcessFile, but resource rows
		/// sum work across all tasks, and the grand total includes every non-summary task whether
		/// or not it is visible.
		/// </summary>
		private void ProcessResource()
		{
			sTReportName = mReportFile.ProjectHeader.ProjectTab;
			sTCompany = mReportFile.ProjectHeader.Company;

			dtStartDate = GetSunday(mReportFile.EarliestStart);
			dtFinishDate = GetSunday(mReportFile.ProjectHeader.FinishDate.AddDays(7));

			CFItem item32 = null;
			foreach (ValdeTra.Mpp.Resource aResource in mReportFile.AllResources)
			{
				item32 = new CFItem();
				item32.isResource = true;
				item32.name = "";
				item32.name += aResource.Name;
				item32.task = null;
				item32.assignment = null;
				item32.hidden = false;
				item32.resource = aResource;
				Items.Add(item32);
				foreach (ValdeTra.Mpp.Task aTask in mReportFile.AllTasks)
				{
					// Tasks are matched by resource name, so two resources with the same name each
					// list the other's tasks as well.
					if (HasResource(aTask, aResource))
					{
						item32 = new CFItem();
						item32.isResource = false;
						item32.name = "     ";
						item32.task = aTask;
						item32.name += aTask.Name;
						item32.hidden = aTask.Summary;
						item32.resource = aResource;
						// The row keeps only the first assignment whose name matches, so a second
						// assignment of the same resource on one task adds no work to this task
						// row.
						foreach (ResourceAssignment aRA in aTask.ResourceAssignments)
						{
							if (aRA.ResourceName == aResource.Name)
							{
								item32.assignment = aRA;
								break;
							}
						}
						Items.Add(item32);
					}
				}
			}
			if (Items.Count > 0)
			{
				item32 = new CFItem();
				item32.name = "Total";
				Items.Add(item32);
			}


			CFHItem nc = null;

			string aDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			aDatePattern = aDatePattern.Replace("yyyy", "yy");

			DateTime date = dtStartDate;
			while (date < dtFinishDate)
			{
				nc = new CFHItem();
				nc.date = date;
				nc.name = date.ToString(aDatePattern);
				date = date.AddDays(7);
				HItems.Add(nc);
			}
			nc = new CFHItem();
			nc.name = "       Total";
			HItems.Add(nc);

			int k1 = 0;
			decimal aSum, aSum2;

			foreach (CFItem aC in Items)    // All resources and their tasks
			{
				aSum = 0.0m;
				aC.values = new decimal[HItems.Count];
				k1 = 0;
				foreach (CFHItem h in HItems)
				{
					if (aC.resource != null)
					{
						if (h.date > DateTime.MinValue)  //   If not total
						{
							DateTime date1 = h.date.AddDays(7);

							// A resource row is filled in every week column, with no task overlap
							// test, from each matching assignment across all tasks.
							if (aC.isResource)
							{
								// A resource row adds up the work of every assignment for that
								// resource in the week, including summary tasks.
								decimal summa = 0;
								foreach (ValdeTra.Mpp.Task aTask in mReportFile.AllTasks)
								{
									foreach (ResourceAssignment aRA in aTask.ResourceAssignments)
									{
										if (aRA.ResourceName == aC.resource.Name)
											summa += WorkInWeek(aTask, aRA, h.date, date1);
									}
								}
								aC.values[k1] = summa;
								aSum += summa;
							}
							else
							{
								// Task rows are not skipped when hidden, so summary task rows also
								// add to this row total.
								if (aC.task.Start < date1 && aC.task.Finish > h.date)      //  if the task works in the week
								{
									aC.values[k1] = WorkInWeek(aC.task, aC.assignment, h.date, date1);
									aSum += aC.values[k1];
								}
							}
						}
						else
						{
							// The Total column for both resource rows and task rows: the sum of
							// this row's week cells.
							aC.values[k1] = aSum;
						}
					}
					k1 += 1;
				}
			}

			aSum2 = 0.0m;
			k1 = 0;
			foreach (CFHItem h2 in HItems)
			{
				aSum = 0.0m;
				if (h2.date > DateTime.MinValue)  //   If not total
				{
					DateTime date1 = h2.date.AddDays(7);
					foreach (ValdeTra.Mpp.Task aTask in mReportFile.AllTasks)
					{
						// No IsVisible check here, so collapsed subtasks still count toward the
						// weekly totals in resource mode.
						if (!aTask.IsNull && aTask.UniqueID > 0 && !aTask.Summary)
						{
							aSum += WorkInWeek(aTask, null, h2.date, date1);
						}
					}
					if (Items.Count > 0)
					{
						aSum2 += aSum;
						((CFItem)Items[Items.Count - 1]).values[k1] = aSum;
					}
				}
				else
				{
					((CFItem)Items[Items.Count - 1]).values[k1] = aSum2;
				}


				k1 += 1;
			}
		}

		/// <summary>
		/// The hours of work from start until next of the assignment (null: of all the task's work
		/// assignments), as the time-phased data gives them at the assignment's units.
		/// </summary>
		static decimal WorkInWeek(ValdeTra.Mpp.Task task, ResourceAssignment assignment, DateTime start, DateTime next)
		{
			decimal work = 0;
			// Each matching assignment adds its time-phased duration for the interval times its
			// peak units: a duration of 8 at peak units of 0.5 adds 4. Assignments without a
			// resource, or whose resource is not a work resource, add nothing.
			foreach (ResourceAssignment aRA in task.ResourceAssignments)
				if ((aRA == assignment || assignment == null) && aRA.Resource != null && aRA.Resource.IsWork())
					work += (decimal)aRA.TPDList.GetDurationForInterval(start, next, false).Duration * aRA.AssignmentPeakUnits;
			return work;
		}

		/// <summary>
		/// Returns false when any ancestor with a positive UniqueID is collapsed; the task itself
		/// being collapsed does not matter. Tasks with a UniqueID of zero or less, or null tasks,
		/// count as visible.
		/// </summary>
		private bool IsVisible(ValdeTra.Mpp.Task task)
		{
			bool res = true;
			ValdeTra.Mpp.Task aParent = task.ParentTask;
			if (task.UniqueID > 0 && !task.IsNull)
			{
				while (aParent != null && aParent.UniqueID > 0)
				{
					if (aParent.Collapsed)
					{
						res = false;
						break;
					}
					aParent = aParent.ParentTask;
				}
			}
			return res;
		}

		/// <summary>
		/// True as soon as any assignment on the task carries the resource's name.
		/// </summary>
		private bool HasResource(ValdeTra.Mpp.Task task, Resource resource)
		{
			bool result = false;
			foreach (ResourceAssignment aRA in task.ResourceAssignments)
			{
				if (aRA.ResourceName == resource.Name)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps the text in double quotes for a CSV field; quotes inside the text are left as they
		/// are.
		/// </summary>
		public string CEscape(string _input)
		{
			return "\"" + _input + "\"";
		}

		public override bool CanExportCSV { get { return true; } }
		/// <summary>
		/// Writes a header line of column titles after an empty first cell, then one line per row
		/// with the quoted name and one cell per column. The separator comes from
		/// CommaInternational.
		/// </summary>
		public override void ExportCSV(Stream FileName)
		{
			string c = this.CommaInternational;
			StreamWriter stream = new StreamWriter(FileName);
			stream.Write(c);
			foreach (CFHItem hItem in HItems)
			{
				stream.Write(hItem.name + c);
			}
			stream.WriteLine();
			// Hidden rows, and rows without values, get only their name cell.
			foreach (Object item32 in Items)
			{
				string aName = ((CFItem)item32).name;
				stream.Write(CEscape(aName) + c);
				if (((CFItem)item32).hidden == false)
					if (((CFItem)item32).values != null)
					{
						for (int i = 0; i < ((CFItem)item32).values.Length; i++)
						{
							decimal itemValue = ((CFItem)item32).values[i];
							// Zero and negative values become empty cells, so only the separator
							// is written.
							if (itemValue > 0.0m)
							{
								MPPWork aWork = new MPPWork(this.ParentFile, itemValue);
								// In task mode, assignment rows are written as whole numbers:
								// Convert.ToInt32 rounds 2.5 to 2 and 3.5 to 4. All other rows are
								// written through MPPWork's text.
								if (ReportClassType.ToString() == "TASK")
								{
									if (((CFItem)item32).isResource == false)
									{
										stream.Write(aWork);
									}
									else
									{
										stream.Write(Convert.ToInt32(itemValue).ToString());
									}
								}
								else
								{
									stream.Write(aWork);
								}
							}
							stream.Write(c);
						}
					}
				stream.WriteLine();
			}
			// The writer is flushed but not disposed, so closing the stream is left to the caller.
			stream.Flush();
		}

		public override bool CanExportXML { get { return false; } }
		public override void ExportXML(string FileName)
		{
		}

		public override bool CanExportRTF { get { return false; } }
		public override void ExportRTF(string FileName)
		{
		}

		#endregion

		/// <summary>
		/// DayOfWeek counts from Sunday as 0, so a Wednesday goes back 3 days; the time of day is
		/// kept.
		/// </summary>
		public DateTime GetSunday(DateTime date)
		{
			return date.AddDays(-1 * (int)date.DayOfWeek);
		}


		int cellPadding = 10;

		/// <summary>
		/// Produces one HTML document with a table per page. The embedded script returns the bottom
		/// edge of every table row as a comma-joined list. Paging state is reset, MakeCalculations
		/// sizes the pages, SetPages splits the grid, and DrawPage then renders each page in order.
		/// </summary>
		public override ReportAsHtmlPackage AsHtmlPackage(MPPSize pageContentSizeInPixels)
		{
			ReportAsHtmlPackage reportHtml = new ReportAsHtmlPackage();
			// heads
			StringBuilder sb = new StringBuilder();
			sb.Append(@"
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
                white-space: pre;
                padding: 0 " + cellPadding + @"px;
                font-size: 13px;
            }
        </style>
    </head>
    <body style='margin: 0; padding: 0;'>");

			// MakeCalculations adds to _rowsOnPage, and SetPages appends to _pagesInfo, so both
			// must be reset here or a second call would build on the first.
			_rowsOnPage = 0;
			_pageIndex = 0;
			_padding = 29;
			_pagesInfo.Clear();
			MakeCalculations(pageContentSizeInPixels);

			// SetPages divides by the counts that MakeCalculations just set, so the two must run
			// in this order.
			SetPages();

			// DrawPage relies on _pageIndex and _padding, which are instance fields reset above
			// before each rendering.
			for (int i = 0; i < _pagesInfo.Count; i++)
				DrawPage(sb, i, pageContentSizeInPixels);

			sb.Append("</body></html>");
			reportHtml.contentHtml = sb.ToString();

			return reportHtml;
		}

		/// <summary>
		/// Paging state shared by the rendering methods and reset at the start of each
		/// AsHtmlPackage call.
		/// </summary>
		private int _rowsOnPage = 0;
		private int _columnsOnPage = 0;
		int _pageIndex = 0;
		float _padding = 29;
		List<PageInfo> _pagesInfo = new List<PageInfo>();


		/// <summary>
		/// Renders one page as its own table: a timescale header, the page's rows, and then blank
		/// rows that pad every page to _rowsOnPage table rows.
		/// </summary>
		public void DrawPage(StringBuilder sb, int pageNumber, MPPSize pageContentSizeInPixels)
		{
			// Each index pair is inclusive: first and last column, and first and last row, as set
			// by SetPages.
			int itemStartDate = _pagesInfo[pageNumber].GridColumnsIndexes[0];
			int itemFinishDate = _pagesInfo[pageNumber].GridColumnsIndexes[1];
			int itemStart = _pagesInfo[pageNumber].GridRowsIndexes[0];
			int itemFinish = _pagesInfo[pageNumber].GridRowsIndexes[1];
			// append table tag
			if (_pageIndex == 0)
				sb.Append("<table style ='margin-left: 5px; margin-top: 20px; border-collapse:collapse; table-layout:fixed; min-width: " + (pageContentSizeInPixels.Width - 13).ToString() + "px;' >");
			else
				sb.Append("<table style ='margin-left: 5px; margin-top: " + _padding + "px; border-collapse:collapse; table-layout:fixed; min-width: " + (pageContentSizeInPixels.Width - 13).ToString() + "px;' >");
			// Each later table's top margin shrinks by 0.4 pixels per page in task mode and 0.6
			// otherwise, counted by pages already drawn.
			_pageIndex++;
			if (ReportClassType.ToString() == "TASK")
				_padding -= 0.4f;
			else
				_padding -= 0.6f;
			// The timescale takes one of the page's _rowsOnPage table rows, which is why SetPages
			// gives each page one fewer data row.
			DrawTimescale(itemStartDate, itemFinishDate, itemFinish - itemStart + 2, sb);
			// Items
			for (int j = itemStart; j <= itemFinish; j++)
			{
				sb.Append("<tr>");
				// The last data row is flagged as last only when no padding rows follow. With 10
				// rows per page, a full page of 9 rows plus the header gets the flag; a 7-row page
				// does not, and the last padding row gets it instead.
				if (j == itemStart)
					DrawItem(Items[j], itemStartDate, itemFinishDate, sb, false, true, false);
				else if (j == itemFinish && _rowsOnPage - (itemFinish - itemStart + 2) == 0)
					DrawItem(Items[j], itemStartDate, itemFinishDate, sb, false, false, true);
				else
					DrawItem(Items[j], itemStartDate, itemFinishDate, sb, false, false, false);
				sb.Append("</tr>");
			}
			// append empty lines
			for (int i = 0; i < _rowsOnPage - (itemFinish - itemStart + 2); i++)
			{
				sb.Append("<tr>");
				// The final padding row is drawn as the last row on the page.
				if (i == _rowsOnPage - (itemFinish - itemStart + 2) - 1)
					DrawItem("    ", itemStartDate, itemFinishDate, sb, true, false, true);
				else
					DrawItem("    ", itemStartDate, itemFinishDate, sb, true, false, false);
				sb.Append("</tr>");
			}

			sb.Append("</table>");
		}

		/// <summary>
		/// Appends the cells of one row: the name cell, then one value cell for each column from
		/// itemStartDate to itemFinishDate. Borders depend on the row kind and its place on the
		/// page. For padding rows, item is only a placeholder and is not read.
		/// </summary>
		public void DrawItem(Object item, int itemStartDate, int itemFinishDate, StringBuilder sb, bool isEmptyRow, bool isFirstRowOnPage, bool isLastRowOnPage)
		{
			string name = "";
			int cellsCount = itemFinishDate - itemStartDate + 1;
			if (!isEmptyRow)
				name = HtmlText(((CFItem)item).name);
			if (!isEmptyRow)
			{
				// The Total row is boxed on all sides in both modes.
				if (((CFItem)item).resource == null && ((CFItem)item).task == null)
				{
					sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;  border-bottom: 1px solid black;'>" + name + "</td>");
				}
				else if (ReportClassType.ToString() == "TASK")
				{
					// In task mode, task rows open with a top border, and their assignment rows
					// continue the box below them without one.
					if (!((CFItem)item).isResource)
					{
						if (isLastRowOnPage)
							sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;  border-bottom: 1px solid black;'>" + name + "</td>");
						else
							sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'>" + name + "</td>");
					}
					else
					{
						if (isFirstRowOnPage)
							sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'>" + name + "</td>");
						else if (isLastRowOnPage)
							sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + name + "</td>");
						else
							sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'>" + name + "</td>");
					}
				}
				else
				{
					if (((CFItem)item).isResource)
					{
						if (isLastRowOnPage)
							sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + name + "</td>");
						else
							sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'>" + name + "</td>");
					}
					else
					{
						if (isFirstRowOnPage)
							sb.Append("<td style='padding-left: 20px; border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'>" + name + "</td>");
						else if (isLastRowOnPage)
							sb.Append("<td style='padding-left: 20px; border-left: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + name + "</td>");
						else
							sb.Append("<td style='padding-left: 20px; border-left: 1px solid black; border-right: 1px solid black;'>" + name + "</td>");
					}
				}
			}
			if (!isEmptyRow)
			{
				// Hidden rows (summary tasks) show no values, only empty bordered cells.
				if (((CFItem)item).hidden == false)
				{
					for (int i = itemStartDate; i <= itemFinishDate; i++)
					{
						// Column indexes match values indexes, since each values array is sized to
						// HItems.Count.
						decimal itemValue = ((CFItem)item).values[i];
						if (((CFItem)item).resource == null && ((CFItem)item).task == null)
						{
							if (itemValue > 0.0m)
							{
								MPPWork aWork = new MPPWork(this.ParentFile, itemValue);
								sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + aWork + "</td>");
							}
							else
								sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'></td>");
						}
						else
						{
							if (itemValue > 0.0m)
							{
								MPPWork aWork = new MPPWork(this.ParentFile, itemValue);
								// Non-positive values leave the cell empty. Otherwise, as in the
								// CSV export, task-mode assignment rows show a rounded whole
								// number and all other rows show MPPWork's text.
								if (ReportClassType.ToString() == "TASK")
								{
									if (((CFItem)item).isResource == false)
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + aWork + "</td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'>" + aWork + "</td>");
									}
									else
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + Convert.ToInt32(itemValue).ToString() + "</td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'>" + Convert.ToInt32(itemValue).ToString() + "</td>");
									}
								}
								else
								{
									if (((CFItem)item).isResource == false)
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + aWork + "</td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'>" + aWork + "</td>");
									}
									else
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'>" + aWork + "</td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'>" + aWork + "</td>");
									}
								}
							}
							else
							{
								if (ReportClassType.ToString() == "TASK")
								{
									if (((CFItem)item).isResource == false)
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'></td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'></td>");
									}
									else
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;''></td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'></td>");
									}
								}
								else
								{
									if (((CFItem)item).isResource == false)
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'></td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-right: 1px solid black;'></td>");
									}
									else
									{
										if (isLastRowOnPage)
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black; border-bottom: 1px solid black;'></td>");
										else
											sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'></td>");
									}
								}
							}
						}
					}
				}
				else
				{
					for (int i = itemStartDate; i <= itemFinishDate; i++)
					{
						sb.Append("<td style='border-left: 1px solid black; border-top: 1px solid black; border-right: 1px solid black;'></td>");
					}
				}
			}
			// A padding row gets one borderless cell for the name column and one per shown week,
			// so its width matches the data rows.
			if (isEmptyRow)
			{
				AppendEmptyRow(sb);
				for (int i = itemStartDate; i <= itemFinishDate; i++)
				{
					AppendEmptyRow(sb);
				}
			}
		}

		/// <summary>
		/// The ampersand is replaced first so the entities added after it are not escaped again;
		/// "a&lt;b" becomes "a&amp;lt;b", and null becomes an empty string.
		/// </summary>
		private static string HtmlText(string text)
		{
			if (text == null)
				return string.Empty;
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
		}

		private void AppendEmptyRow(StringBuilder sb)
		{
			if (ReportClassType.ToString() == "TASK")
				sb.Append("<td style='height: 16.8px; border: none'></td>");
			else
				sb.Append("<td style='height: 16.3px; border: none'></td>");
		}

		/// <summary>
		/// Draws the header row: an empty corner cell, then one bordered title per column in the
		/// page's range; itemsCount is not read.
		/// </summary>
		public void DrawTimescale(int itemStartDate, int itemFinishDate, int itemsCount, StringBuilder sb)
		{
			sb.Append("<tr><td style='border: none'></td>");
			for (int i = itemStartDate; i <= itemFinishDate; i++)
			{
				sb.Append("<td style='border: 1px solid black'>" + HtmlText(((CFHItem)HItems[i]).name) + "</td>");
			}
			sb.Append("</tr>");
		}

		/// <summary>
		/// Fits as many 100-pixel columns as the width left after TaskWidth allows, with at least
		/// one. Rows are then counted by adding a fixed row height from 45 pixels until the page
		/// height is reached. At a height of 200 and 16.4-pixel rows, this gives 10 rows, since the
		/// tenth step reaches 209.
		/// </summary>
		private void MakeCalculations(MPPSize pageContentSizeInPixels)
		{
			// find maximum of rows
			int columnWidth = 100;
			_columnsOnPage = Math.Max(1, (int)((pageContentSizeInPixels.Width - TaskWidth) / columnWidth));
			float currentPageSize = (ReportClassType.ToString() == "TASK") ? 16.4f : 16.1f;
			float padding = 45;

			while (padding < pageContentSizeInPixels.Height)
			{
				padding += currentPageSize;
				_rowsOnPage++;
			}
		}

		/// <summary>
		/// Splits the grid into pages in row-major order: every column page of the first row band
		/// comes first, then the next band. Each page holds up to _rowsOnPage - 1 data rows and
		/// _columnsOnPage columns.
		/// </summary>
		private void SetPages()
		{
			int totalHorizontalPages = (HItems.Count) / _columnsOnPage + ((HItems.Count) % (_columnsOnPage) == 0 ? 0 : 1);
			// Ceiling division: 25 rows with 10 rows per page leave 9 data rows per page, so there
			// are 3 vertical pages covering rows 0-8, 9-17 and 18-24. With no rows, no pages are
			// made.
			int totalVerticalPages = (Items.Count) / (_rowsOnPage - 1) + (Items.Count % (_rowsOnPage - 1) == 0 ? 0 : 1);
			int startOfArray = 0;
			for (int i = 0; i < totalVerticalPages; i++)
			{
				for (int j = 0; j < totalHorizontalPages; j++)
				{
					PageInfo page = new PageInfo();
					page.PageIndex = ((totalHorizontalPages * i) + j + 1);
					page.ColumnIndex = j + 1;

					page.GridColumnsIndexes = new List<int>();
					// The last column page is clipped to the final column: 14 columns at 6 per
					// page give ranges 0-5, 6-11 and 12-13.
					page.GridColumnsIndexes.Add(j * _columnsOnPage);
					if ((j + 1) * _columnsOnPage > HItems.Count)
						page.GridColumnsIndexes.Add(HItems.Count - 1);
					else
						page.GridColumnsIndexes.Add(((j + 1) * _columnsOnPage) - 1);

					page.GridRowsIndexes = new List<int>();
					page.GridRowsIndexes.Add(i * (_rowsOnPage - 1));
					if ((i + 1) * (_rowsOnPage - 1) > Items.Count)
						page.GridRowsIndexes.Add(Items.Count - 1);
					else
						page.GridRowsIndexes.Add(((i + 1) * (_rowsOnPage - 1)) - 1);

					_pagesInfo.Add(page);
				}
			}
		}
	}
}
