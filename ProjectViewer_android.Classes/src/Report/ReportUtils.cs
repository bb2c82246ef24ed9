/*
 * Starts report generation from the app's report catalogue and builds the HTML page that a WebView
 * shows for a report. GenerateReport lets the user pick filters for the chosen report. It then
 * either warns that there is nothing to print, or hands the report to ReportFragment and switches
 * the current screen to the reports view. GenerateReportOnCreate lays the report out for a paper
 * size divided by printScale and wraps its content and optional fixed header in a page with a
 * three-line title. It then loads that page into the given WebView. paperSize and printScale are
 * static and shared by every call.
 */
using System.Text;
using CylaNex;
using Android.Widget;
using Android.Webkit;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Dialogs.Filter;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.AndroidHelper;
using System.Linq;
using System;

namespace ProjectViewer_android.Classes.Report
{
    /// <summary>
    /// A value type, so assigning it to another variable copies the width and height.
    /// </summary>
    public struct Size{
        public int Width { get; set;}
        public int Height { get; set;}
        public Size(int width, int height){
            this.Width = width;
            this.Height = height;
        }
    }

    public class ReportUtils
    {
        public static Size paperSize = new Size(595, 842);
        /// <summary>
        /// Set once by the static constructor, to 0.7 on tablets and 0.4 on phones. Because the
        /// paper size is divided by it, a smaller value gives the report a larger layout size.
        /// </summary>
        public static float printScale;

        static ReportUtils()
        {
            if (Application.IsTablet)
            {
                printScale = 0.7f; ;
            }
            else
            {
                printScale = 0.4f;
            }
        }



        public static void GenerateReport(ReportsStandardEnum reportType)
        {
            ReportBase report = null;
            report = AppActivity.m_Reports.GetReport(reportType);
            
            FilterValues filterValues = new FilterValues(report.GetFilterForReport(AppActivity.MPPFile), AppActivity.MPPFile);
            // The active view data is cloned and replaced by the report's own, so the filter
            // dialog works against the report's view. The original is put back only inside the
            // dialog callback.
            ViewData previousViewData = (ViewData)AppActivity.MPPFile.ActiveViewData.Clone();            
            AppActivity.MPPFile.ActiveViewData = report.PageSettings.ViewData;            

            FilterValuesDialog.ShowDialog(filterValues, () =>
            {
                AppActivity.MPPFile.ActiveViewData = previousViewData;
                
                // Init runs after the previous view data is back and the filters were chosen. A
                // simple report with no grid or no rows then counts as empty.
                if (report is SimpleReport)
                {
                    (report as SimpleReport).Init();
                }

                if (report == null || 
                    ((report is SimpleReport) && 
                    (((SimpleReport)report).mGrid == null || 
                    ((SimpleReport)report).mGrid.TRows.Count == 0)))
                {
                    if (Application.IsTablet)
                    {
                        // The stored message holds a literal backslash-n, which is turned into a
                        // real line break here.
                        Toast.MakeText(AppActivity.TabletActivity, Global.lang.ValueForKey("kFRMMain_MessageNoDataPrint").Replace("\\n", "\n"), ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(
                                AppActivity.PhoneActivity,
                                Global.lang.ValueForKey("kFRMMain_MessageNoDataPrint").Replace("\\n", "\n"),
                                ToastLength.Long)
                            .Show();
                    }
                    return;
                }

                // Both branches set the static ReportFragment.Report before switching the current
                // view; phones also have to bring the views screen forward.
                if (Application.IsTablet)
                {
                    ReportFragment.Report = report;
                    AppActivity.TabletActivity.ViewsScreen.CurrentView = Fragments.Tablet.ViewsFragment.Views.Reports;
                }
                else
                {
                    ReportFragment.Report = report;
                    AppActivity.PhoneActivity.ViewsScreen.CurrentView = Fragments.Phone.Content.ViewsFragment.Views.Reports;
                    AppActivity.PhoneActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);
                }
            });
        }

        public static void GenerateReportOnCreate(ReportBase report, WebView reportView)
        {
            // Simple reports use the paper size swapped to landscape orientation for this call only.
            var pageSize = paperSize;
            if(report is SimpleReport){
                pageSize = new Size(paperSize.Height, paperSize.Width);
            }

            // Example: a simple report on a tablet is laid out at 842 / 0.7 ≈ 1202.9 by 595 / 0.7
            // = 850. On a phone the same report is laid out at 2105 by 1487.5.
            var htmlPackage = report.AsHtmlPackage(new MPPSize(pageSize.Width / printScale, pageSize.Height / printScale));
            var indicatorImagesPath = "file:///android_asset/Indicators/";

            // Relative indicator image paths become absolute asset URLs, so they point into the
            // app's assets even though the page is loaded below with a null base URL.
            htmlPackage.contentHtml = htmlPackage.contentHtml.Replace("Images/Indicators/", indicatorImagesPath);
            if (htmlPackage.fixedHeaderHtml != null)
            {
                htmlPackage.fixedHeaderHtml = htmlPackage.fixedHeaderHtml.Replace("Images/Indicators/", indicatorImagesPath);
            }
            // The centre header is converted from RTF to text, its fields are filled in, and it is
            // split on line breaks. The next statement reads entries 0 to 2, so the title must
            // have at least three lines.
            var reportTitle = report.PageSettings.UpdateFields(MPPFile.RtfToText(report.Header_RTF_Center),report.ParentFile).Split(new string[] {"\r\n", "\n"}, StringSplitOptions.None);
            var valueDivClosing = "</div>";
            var pageClosing = "</body></html>";
            var headerIntro = new StringBuilder(
                "\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n    <html lang=\"en\" xml:lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\">\r\n\t    <head>\r\n\t\t    <title></title>\r\n\t\t    <meta content=\"text/html;charset=utf-8;\" http-equiv=\"Content-Type\"/>\r\n        </head>\r\n        <body>\r\n            <div id=\"header\" style=\"position: relative; background-color: white; padding: 36px; padding-bottom: 0px; margin: 0 auto;\">\r\n                <div id=\"title\" style=\"padding-bottom: 20px;\">\r\n                    <p id=\"reportType\" style=\"width: 100%; margin:0; text-align: center;\">")
                .Append(reportTitle[0])
                .Append("</p>       \r\n                    <p id=\"projectName\" style=\"width: 100%; margin:0; text-align: center;\">")
                .Append(reportTitle[1])
                .Append("</p>            \r\n                    <p id=\"velvario\" style=\"width: 100%; margin:0; text-align: center;\">")
                .Append(reportTitle[2])
                .Append("</p>\r\n                </div>");

            if(htmlPackage.fixedHeaderHtml != null)
            {
                headerIntro.Append(htmlPackage.fixedHeaderHtml);
            }          
            
            // Closes the header div opened in headerIntro, after the title and any fixed header.
            headerIntro.Append(valueDivClosing);
            headerIntro.Append("<div id=\"content\" style=\"padding: 36px; padding-top: 0px;\">");
            headerIntro.Append(htmlPackage.contentHtml);            
            headerIntro.Append(valueDivClosing);
            // After load, the script sets the header width to the width of the first table in the
            // content div, so header and table line up. Without a table the header keeps its
            // default width.
            headerIntro.Append(
                "\r\n<script>\r\n    window.onload = function()\r\n    {\r\n        var i = 0;\r\n        var child;\r\n        var children = document.getElementById(\"content\").children;\r\n        for (i = 0; i < children.length; i++)\r\n        {\r\n            if (children[i].tagName === \"TABLE\")\r\n            {\r\n                document.getElementById(\"header\").style.width = children[i].offsetWidth + \"px\";\r\n                break;\r\n            }\r\n        }\r\n    };\r\n</script>");
            headerIntro.Append(pageClosing);
            
            reportView.LoadDataWithBaseURL(null, headerIntro.ToString(), "text/html", "utf-8", null);
        }

    }
}
