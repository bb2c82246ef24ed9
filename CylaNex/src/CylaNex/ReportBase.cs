using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ValdeTra.Mpp;
using Velvario.Print;

namespace CylaNex
{
	/// <summary>
	/// What every report has: its file, name, page settings and kind, the grid and table of the
	/// list reports, and the exports each report offers.
	/// </summary>
	public abstract class ReportBase
	{
		public MPPFile ParentFile;
		public string Name;
		public AdvancedPrintSettings PageSettings;
		public ReportTypesEnum ReportType;
		public ReportDestinationEnum ReportDest;
		public ReportImageEnum ReportImg;
		public ClassType ReportClassType;
		public Sort Sort;

		// The grid and table of the list reports; null for the others
		public RGridControl mGrid;
		public Table mTable;

		public ReportBase(MPPFile _file)
		{
			ParentFile = _file;
		}

		/// <summary>
		/// The report as HTML pages sized for a page of the given content size.
		/// </summary>
		public abstract ReportAsHtmlPackage AsHtmlPackage(MPPSize pageContentSizeInPixels);

		public virtual bool CanExportCSV { get { return false; } }
		public virtual bool CanExportXML { get { return false; } }
		public virtual bool CanExportRTF { get { return false; } }

		public virtual void ExportCSV(Stream FileName)
		{
			throw new NotSupportedException(Name);
		}

		/// <summary>
		/// Writes the report's XHTML content, laid out for an A4 page (595 x 842 points).
		/// </summary>
		public virtual void ExportXML(string FileName)
		{
			File.WriteAllText(FileName, AsHtmlPackage(new MPPSize(595, 842)).contentHtml);
		}

		public virtual void ExportRTF(string FileName)
		{
			throw new NotSupportedException(Name);
		}

		/// <summary>
		/// The field separator of the exports: the culture's list separator, so that it differs
		/// from the decimal mark.
		/// </summary>
		public string CommaInternational
		{
			get { return CultureInfo.CurrentCulture.TextInfo.ListSeparator; }
		}

		/// <summary>
		/// The " as of" text that follows the report name in a title.
		/// </summary>
		public string KeyAsOf
		{
			get { return " " + Global.lang.ValueForKey("kReports_AsOf"); }
		}

		/// <summary>
		/// The project's current date, as the reports show it in their title.
		/// </summary>
		public string GetMPPCurrentDate()
		{
			return new MPPDate(ParentFile, ParentFile.ProjectHeader.CurrentDate).ToString();
		}

		/// <summary>
		/// The file's task table (or resource table) with this name, or null.
		/// </summary>
		public Table GetTableByName(string _Name, bool _Resource)
		{
			foreach (Table t in ParentFile.Tables)
			{
				if (t.Name == _Name && t.ResourceFlag == _Resource)
					return t;
			}
			return null;
		}

		public Filter GetFilterForReport(MPPFile mFile)
		{
			return HReports.GetFilterForReport(this, mFile);
		}

		public string Header_RTF_Center
		{
			get { return PageSettings.ViewData.Header_RTF_Center; }
		}

		public string Footer_RTF_Center
		{
			get { return PageSettings.ViewData.Footer_RTF_Center; }
		}

		/// <summary>
		/// A report laid out as HTML: the content, the column header that stays above it (list
		/// reports only) and the x positions of the column borders (list reports only).
		/// </summary>
		public class ReportAsHtmlPackage
		{
			public string contentHtml;
			public string fixedHeaderHtml;
			public List<int> columnsBorders;
		}
	}
}
