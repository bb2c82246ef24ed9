/*
 * Sequences WebView loads so that PDF drawing starts only after the report content, and its fixed
 * header if present, have finished loading. It also collects row border positions returned from
 * JavaScript. The content view's client loads the header into the header view next. The header's
 * client then loads a blank page into a throwaway WebView, whose own finish finally invokes
 * drawPDF. WebViewJsCallBack replaces PrintReportView.rowsBorders with the parsed positions and
 * then runs its callback.
 */
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using ProjectViewer_android.Classes.Printing;
using System.Security.Cryptography;
using ProjectViewer_android.Classes.Dialogs;
using Exception = System.Exception;
using CylaNex;
using ValdeTra.Mpp;

namespace ProjectViewer_android.Classes.Report
{
    /*Custom ViewClient so  that PDF drawing is only initiated once pages have loaded*/
    public class ReportWebViewClient : WebViewClient
    {
        private Action drawPDF;
        private bool isHeader;
        private WebView header;
        private ReportBase.ReportAsHtmlPackage htmlPackage;
        /// <summary>
        /// Set only for the header client created after the content has finished; it adds the extra
        /// blank-page load before drawing.
        /// </summary>
        private bool assureHeaderLoading;
        
        public ReportWebViewClient(Action drawPDF, bool isHeader, ReportBase.ReportAsHtmlPackage htmlPackage, WebView header = null, bool assureHeaderLoading = false)
        {
            this.drawPDF = drawPDF;
            this.isHeader = isHeader;
            this.header = header;
            this.htmlPackage = htmlPackage;
            this.assureHeaderLoading = assureHeaderLoading;
        }

        public override
        void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            if (!isHeader)
            {
                if (header == null)
                {
                    drawPDF?.Invoke();
                }
                else
                {
                    // The header client carries the same drawPDF and package but no header of its
                    // own, so the chain does not load another header.
                    header.SetWebViewClient(new ReportWebViewClient(drawPDF, true, htmlPackage, null, true));
                    header.LoadDataWithBaseURL("file:///android_asset/Indicators/", htmlPackage.fixedHeaderHtml,
                        "text/html", "utf-8", null );


                }
            }
            else
            {
                if (assureHeaderLoading)
                {
                    //Ugly way to make sure header will have same width as content if the header was loaded last, and thus session width may have changed
                    var dummyWebView = new WebView(view.Context);
                    // The throwaway client has assureHeaderLoading false, so its finish calls
                    // drawPDF instead of starting another load.
                    dummyWebView.SetWebViewClient(new ReportWebViewClient(drawPDF, true, htmlPackage,
                        null));
                    dummyWebView.LoadUrl("about:blank");
                }
                else
                {
                    drawPDF?.Invoke();
                }
            }
        }
    }

    public class WebViewJsCallBack : Java.Lang.Object, IValueCallback
    {
        private Action computePDF;

        public WebViewJsCallBack(Action callBack)
        {
            computePDF = callBack;
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
            // Example: "[12.5,340]" splits to "[12.5" and "340]", which clean to 12.5 and 340 and
            // are stored as 13 and 341. Duplicates collapse into one entry in the sorted set.
            var theReceivedValue = ((Java.Lang.String) value).ToString();
            PrintReportView.rowsBorders = new SortedSet<int>();
            var entries = theReceivedValue.Split(',');
            foreach (string entry in entries)
            {
                try
                {
                    // Strips everything but digits and the decimal point, so minus signs are
                    // lost. Entries left empty fail to parse and are skipped.
                    string cleaned = GetNumbers(entry);
                    PrintReportView.rowsBorders.Add((int) double.Parse(cleaned, CultureInfo.InvariantCulture) + 1); //Js uses 0 indexed, and we 1. Hence +1
                }
                catch (Exception e)
                {
                }
            }
            
            computePDF?.Invoke();

        }
        
        private static string GetNumbers(string input)
        {
            return new String(input.Where(c => Char.IsDigit(c) || c == '.').ToArray());
        }
    }
}
