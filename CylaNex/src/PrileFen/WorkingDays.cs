/*
 * Builds an XHTML page that lists, for each base calendar of the project, the working hours of
 * each weekday followed by the calendar's exceptions. The constructor fixes the report kind and
 * gives the report its own print settings, with RTF title and page-number lines. AsHtmlPackage
 * walks ParentFile.BaseCalendars and writes every row through AddRow, which HTML-encodes both
 * cells. HoursText turns a set of calendar hours into up to three intervals joined by AddInterval,
 * or into the localized non-working text. Only contentHtml of the package is filled.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;
using CylaNex;
using ValdeTra.Mpp;
using Velvario.Print;

namespace PrileFen
{
	/// <summary>
	/// Working days report: for every base calendar of the project, the working hours of each day
	/// of the week, then the calendar's exceptions.
	/// </summary>
	public class WorkingDays : ReportBase
	{
		public struct rpDefinition
		{
			private string mReportName;
			private string mCompany;

			public string Name
			{
				get { return mReportName; }
				set { mReportName = value; }
			}

			public string Company
			{
				get { return mCompany; }
				set { mCompany = value; }
			}
		}

		public rpDefinition Definition;

		public WorkingDays(MPPFile _file, AdvancedPrintSettings _APS, rpDefinition _Definition) : base(_file)
		{
			ReportType = ReportTypesEnum.rtSimple;
			ReportDest = ReportDestinationEnum.rdWin;
			ReportImg = ReportImageEnum.riSimpleOneLev;
			Name = _Definition.Name;
			Definition = _Definition;

			ViewData _VD = new ViewData();
			_VD.mFile = _APS.mFile;
			// Only the file is taken from _APS; the report builds its own ViewData and settings
			// object.
			PageSettings = new AdvancedPrintSettings(SettingType.Report, ScreenTypes.Null, _VD);
			PageSettings.ReportName = Name;
			PageSettings.ViewName = Name;
			PageSettings.Borders = BordersType.None;
			_VD.AdvancedPrintSettings = PageSettings;

			// The title lines the report view and print show
			_VD.Header_RTF_Center = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}}{\*\generator Riched20 5.50.30.2002;}\viewkind4\uc1\pard\qc\f0\fs16&[Report] &[AsOf] &[Date]\par&[Project Title]\par&[Manager]\par\par}";
			_VD.Footer_RTF_Center = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}}{\*\generator Riched20 5.50.30.2002;}\viewkind4\uc1\pard\qc\f0\fs16 Page &[Page]\par}";
		}

		public override ReportBase.ReportAsHtmlPackage AsHtmlPackage(MPPSize pageContentSizeInPixels)
		{
			ReportAsHtmlPackage _Package = new ReportAsHtmlPackage();
			StringBuilder _HTML = new StringBuilder(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">
<html lang=""en"" xml:lang=""en"" xmlns=""http://www.w3.org/1999/xhtml"">
	<head>
		<title></title>
		<meta content=""text/html;charset=utf-8"" http-equiv=""Content-Type""/>
		<style type=""text/css"">
			.categHeader{
				height: 30px;
				border-bottom: 2px solid black;
				font-weight: bold;
			}

			td{
				height: 20px;
				font-size: 13px;
			}
		</style>
	</head>
	<body style='margin: 0; padding: 0;'>");
			// The table is 20 px narrower than the content and is centred by the auto margins. For
			// example, 800 px of content gives a 780 px table with 10 px free on each side.
			_HTML.Append("<table style='border-collapse: collapse; margin: 0 auto; width: " + (pageContentSizeInPixels.Width - 20) + "px'>");

			// DayNames starts at Sunday and follows the current culture, not Global.lang, so index
			// _Day - 1 turns 1 into Sunday and 7 into Saturday.
			string[] _DayNames = CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
			foreach (MPXCalendar _Cal in ParentFile.BaseCalendars)
			{
				_HTML.Append("<tr><td colspan='2' class='categHeader'>").Append(WebUtility.HtmlEncode(_Cal.Name)).Append("</td></tr>");
				// Days 1 (Sunday) to 7 (Saturday)
				for (int _Day = 1; _Day <= 7; _Day++)
					AddRow(_HTML, _DayNames[_Day - 1], HoursText(_Cal.getCalendarHours(_Day)));

				foreach (MPXCalendarException _Ex in _Cal.Exceptions)
				{
					// Dates are compared without their times. An exception from the 3rd to the 3rd
					// shows one date, while one from the 3rd to the 5th shows "first - last".
					string _Dates = _Ex.FromDate.ToShortDateString() + (_Ex.ToDate.Date > _Ex.FromDate.Date ? " - " + _Ex.ToDate.ToShortDateString() : "");
					// A non-working exception passes null, which HoursText turns into the
					// non-working text. A working one passes the exception itself as its hours.
					AddRow(_HTML, (string.IsNullOrEmpty(_Ex.Name) ? "" : _Ex.Name + " ") + _Dates, _Ex.IsWorking ? HoursText(_Ex) : HoursText(null));
				}
				_HTML.Append("<tr><td></td></tr>");
			}

			_HTML.Append("</table>");
			_HTML.Append("</body></html>");
			_Package.contentHtml = _HTML.ToString();
			return _Package;
		}

		private static void AddRow(StringBuilder _HTML, string _Label, string _Text)
		{
			_HTML.Append("<tr><td>").Append(WebUtility.HtmlEncode(_Label)).Append("</td><td>").Append(WebUtility.HtmlEncode(_Text)).Append("</td></tr>");
		}

		/// <summary>
		/// The working intervals of a day, as "8:00 - 12:00, 13:00 - 17:00", or the non-working
		/// text when it has none.
		/// </summary>
		private static string HoursText(MPXCalendarHours _Hours)
		{
			if (_Hours == null || _Hours.IntervalTotal <= 0)
				return Global.lang.ValueForKey("kNonworking");

			StringBuilder _Text = new StringBuilder();
			// Each of the three slots is written only when its length is positive, so an empty
			// middle slot leaves no gap or stray comma.
			AddInterval(_Text, _Hours.Interval1, _Hours.FromTime1, _Hours.ToTime1);
			AddInterval(_Text, _Hours.Interval2, _Hours.FromTime2, _Hours.ToTime2);
			AddInterval(_Text, _Hours.Interval3, _Hours.FromTime3, _Hours.ToTime3);
			return _Text.ToString();
		}

		private static void AddInterval(StringBuilder _Text, double _Length, DateTime _From, DateTime _To)
		{
			if (_Length <= 0)
				return;
			if (_Text.Length > 0)
				_Text.Append(", ");
			_Text.Append(_From.ToShortTimeString()).Append(" - ").Append(_To.ToShortTimeString());
		}
	}
}
