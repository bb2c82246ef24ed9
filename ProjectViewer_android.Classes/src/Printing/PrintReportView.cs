/*
 * Lays out the active report's HTML in off-screen web views and slices it into PDF pages, each
 * with a title, footer, optional fixed column header and one clipped piece of the content. Setting
 * PrintAttributes fixes the paper size in points and the content area inside the app's print
 * margins, then calls CalcPages. CalcPages loads the generated HTML; once it is ready, a layout
 * step measures the views, picks a zoom, stores one drawing action per page and raises
 * WriteAction. PagesCount is zero until then; PrintToPdf and PrintToPdfPage replay the actions by
 * page index.
 */
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.Graphics.Pdf.Models;
using Android.Print;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using ValdeTra.Mpp;
using AlveTra;
using CylaNex;
using static CylaNex.ReportBase;
using static ProjectViewer_android.Classes.Fragments.Views.ReportFragment;
using ProjectViewer_android.Classes.Report;
using ProjectViewer_android.Classes.Views;
using ProjectViewer_android.Classes.Views.GanttChartView;
using System;
using System.Collections.Generic;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Printing
{
    public class PrintReportView : PrintView
    {
        private PrintAttributes _printAttributes;
        private PaperSize _paperSize;

        private Android.Graphics.Rect gridHeaderRect, titleRect, footerRect, dataContentRect;

        public override int PagesCount { get { return printActions.Count; } }

        public override PrintAttributes PrintAttributes
        {
            get
            {
                return _printAttributes;
            }
            set
            {
                _printAttributes = value;
                var mediaSize = _printAttributes.GetMediaSize();
                // Paper size is in plain points, unlike the enlarged points of the PCL view: 8500
                // mils gives 612.
                _paperSize = new PaperSize(mediaSize.Id, (int)(mediaSize.WidthMils * 0.001 * 72.0), (int)(mediaSize.HeightMils * 0.001 * 72.0));
                var printMargins = AppActivity.PrintMargins;
                // pageContentRect is the paper minus the margins; the title, header, footer and
                // data rectangles are all placed inside it.
                pageContentRect.Left = (int)(printMargins.LeftPts);
                pageContentRect.Top = (int)(printMargins.TopPts);
                pageContentRect.Right = _paperSize.Width - (int)printMargins.RightPts;
                pageContentRect.Bottom = _paperSize.Height - (int)printMargins.BottomPts;
                // Every change of attributes rebuilds the pages from scratch and starts a new
                // asynchronous web load.
                CalcPages();
            }
        }

        public Action WriteAction { get; set; }
        /// <summary>
        /// Static, so shared by every instance, and cleared before each load. printAction reads it
        /// as sorted bottom edges of table rows, multiplying each by browserZoom before comparing
        /// it with content positions.
        /// </summary>
        public static SortedSet<int> rowsBorders;
        /// <summary>
        /// Holds one entry per output page, in row-band then column order; the list index is the
        /// PDF page number.
        /// </summary>
        private readonly List<Action<PdfDocument.Page>> printActions = new List<Action<PdfDocument.Page>>();
        private Android.Graphics.Rect pageContentRect = new Android.Graphics.Rect();
        /// <summary>
        /// First used to size the generated HTML (0.7 on tablets, 0.4 otherwise). The layout step
        /// then resets it to the scale that fits the widest column, or the whole content, into the
        /// data area. The drawing actions read this field when they run.
        /// </summary>
        private float zoom = 1.0f;
        /// <summary>
        /// The web views' initial scale in percent is this value times 100, that is 80.
        /// </summary>
        private float browserZoom = 0.8f;

        public PrintReportView() : base(null, null) { }

        private static double InchToPt(double inches)
        {
            return inches * 72;
        }

        private void CalcPages()
        {
            // Stale actions are dropped at once, so PagesCount stays zero until the new layout
            // step has run.
            printActions.Clear();

            Action printAction = null;
            // This layout step runs only after the web content has loaded, because it measures the
            // web views' content sizes.
            printAction = () =>
            {
                // At 72 points per inch, 0.5 in gives the 36 pt gap used below the title and above
                // the footer.
                double margin = InchToPt(0.5);

                // The title band runs from the content top down by twice the header height plus
                // the 36 pt gap.
                titleRect = new Android.Graphics.Rect(pageContentRect.Left, pageContentRect.Top,
                                                      pageContentRect.Right, (int)(2 * Fragments.Views.ReportFragment.Report.PageSettings.HeaderHeight + pageContentRect.Top + margin));

                // The grid column header sits directly under the title and is as tall as the
                // grid's column header row.
                gridHeaderRect = new Android.Graphics.Rect(pageContentRect.Left, titleRect.Bottom, pageContentRect.Right,
                                                           Fragments.Views.ReportFragment.Report.mGrid == null ? 0 : (int)(Fragments.Views.ReportFragment.Report.mGrid.TColumns.Height) + titleRect.Bottom);

                // The footer band ends at the content bottom, since its bottom expression reduces
                // to pageContentRect.Bottom; it starts the footer height plus 36 pt above that.
                footerRect = new Android.Graphics.Rect(pageContentRect.Left, (int)(pageContentRect.Bottom - Fragments.Views.ReportFragment.Report.PageSettings.FooterHeight - margin), pageContentRect.Right,
                                                        Fragments.Views.ReportFragment.Report.PageSettings.FooterHeight + pageContentRect.Bottom - Fragments.Views.ReportFragment.Report.PageSettings.FooterHeight);

                // The data area lies between the grid header (or the title when there is no grid)
                // and the footer, leaving one point free at each edge.
                dataContentRect = Fragments.Views.ReportFragment.Report.mGrid != null ? new Android.Graphics.Rect(pageContentRect.Left, gridHeaderRect.Bottom + 1,
                                                            pageContentRect.Right, footerRect.Top - 1)
                                                        : new Android.Graphics.Rect(pageContentRect.Left, titleRect.Bottom + 1,
                                                            pageContentRect.Right, footerRect.Top - 1);

                // Lays out both web views at their full content size, so their sizes are known and
                // each page can clip its own piece.
                if (htmlPackage.fixedHeaderHtml != null)
                {
                    fixedHeader.Measure(fixedHeader.GetContentWidth(), fixedHeader.GetContentHeight());
                    fixedHeader.Layout(0, 0, fixedHeader.GetContentWidth(), fixedHeader.GetContentHeight());
                }

                this.content.Measure(this.content.GetContentWidth(), this.content.GetContentHeight());
                this.content.Layout(0, 0, this.content.GetContentWidth(), this.content.GetContentHeight());

                var pageCount = 1;
                Android.Graphics.Rect aux;
                var heightAux = 0.0f;
                var heightContent = 0.0f;
                var processingRows = true;

                this.zoom = 1.0f;

                // Appending the content width as a final border gives the last column a right
                // edge.
                if (htmlPackage.columnsBorders != null)
                {
                    if (htmlPackage.columnsBorders[htmlPackage.columnsBorders.Count - 1] < content.Width)
                    {
                        htmlPackage.columnsBorders.Add(content.Width);
                    }

                    // Zoom is the smallest ratio of data width to any single column's width,
                    // capped at 1, so the widest column fits across one page: a 540 pt data area
                    // and a widest column of 900 give 0.6.
                    for (int i = 0; i < htmlPackage.columnsBorders.Count - 1; i++)
                    {
                        zoom = Math.Min(zoom, ((float)dataContentRect.Width() / (float)(htmlPackage.columnsBorders[i + 1] - htmlPackage.columnsBorders[i])));

                    }
                }
                else
                {
                    // Without column borders, the whole content width is fitted into the data
                    // width.
                    zoom = Math.Min(zoom, ((float)dataContentRect.Width() / (float)(content.Width)));
                }

                this.title = new TextView(AppActivity.GlobalContext);
                this.title.LayoutParameters = new ViewGroup.LayoutParams(titleRect.Width(), titleRect.Height());
                this.title.Measure(this.title.LayoutParameters.Width, this.title.LayoutParameters.Height);
                this.title.Layout(0, 0, this.title.LayoutParameters.Width, this.title.LayoutParameters.Height);
                this.title.Gravity = GravityFlags.CenterHorizontal;
                // Title and footer text shrink with the zoom: 6 sp at zoom 1 becomes 3.6 at 0.6.
                this.title.SetTextSize(Android.Util.ComplexUnitType.Sp, 6 * zoom);
                textTitle = Fragments.Views.ReportFragment.Report.PageSettings.UpdateFields(MPPFile.RtfToText(Fragments.Views.ReportFragment.Report.Header_RTF_Center), Fragments.Views.ReportFragment.Report.ParentFile);
                this.title.Text = textTitle;

                // Each pass cuts one horizontal band, from heightContent down to heightAux, in
                // content coordinates.
                while (processingRows)
                {
                    // With row borders, the band ends at the last row edge reached before the
                    // first one that would overflow one page height (data height divided by zoom),
                    // so rows are not cut. Finding an overflowing edge means more bands follow;
                    // running through the whole set ends the loop.
                    if (rowsBorders != null && rowsBorders.Count > 0)
                    {
                        processingRows = false;

                        foreach (var height in rowsBorders)
                        {

                            if (height * browserZoom < heightContent + dataContentRect.Height() / zoom)
                            {
                                heightAux = height * browserZoom;
                            }
                            else
                            {
                                processingRows = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without row borders, bands are fixed steps: a data height of 600 at zoom
                        // 0.6 gives bands 0 to 1000, 1000 to 2000, and so on.
                        heightAux = heightContent + dataContentRect.Height() / zoom;
                    }

                    // Stops once the band runs past the content's bottom.
                    if (heightAux > content.Height)
                    {
                        processingRows = false;
                    }

                    aux = new Android.Graphics.Rect(0, (int)heightContent, dataContentRect.Width(), (int)heightAux);
                    heightContent = heightAux;
                    float widthContent = 0.0f;
                    float widthAux = 0.0f;
                    bool processingColumns = true;

                    // Each pass cuts one page-wide slice from widthAux to widthContent, so pages
                    // run across a band before moving down to the next.
                    while (processingColumns)
                    {
                        if (htmlPackage.columnsBorders != null)
                        {
                            processingColumns = false;

                            foreach (var width in htmlPackage.columnsBorders)
                            {
                                // Keeps the last column border reached before the first one that
                                // would overflow one page width from the slice's left edge; the
                                // extra 1 tolerates rounding.
                                if (width * browserZoom < (widthAux + dataContentRect.Width() / zoom + 1))
                                {
                                    widthContent = width * browserZoom;
                                }
                                else
                                {
                                    processingColumns = true;
                                    break;
                                }
                            }

                            if (!processingColumns && widthContent < dataContentRect.Width() / zoom)
                            { 
                                //is possible the first column be greater that print width
                                widthContent = dataContentRect.Width() / zoom * browserZoom;
                            }
                        }
                        else
                        {
                            // Without column borders, the slice ends one page width past widthAux,
                            // and the sum is scaled by browserZoom.
                            widthContent = (widthAux + dataContentRect.Width() / zoom) * browserZoom;
                        }

                        // The last slice is the one that reaches the content's right edge.
                        if (widthContent + 1 > content.Width)
                        {
                            processingColumns = false;
                        }
                        aux = new Android.Graphics.Rect((int)widthAux, aux.Top, (int)(widthContent), aux.Bottom);

                        widthAux = widthContent;
                        // A fresh copy is captured because aux is reassigned for the next slice,
                        // and this closure must keep its own slice's bounds.
                        var auxRect = new Android.Graphics.Rect(aux.Left, aux.Top, aux.Right, aux.Bottom);
                        printActions.Add((PdfDocument.Page page) =>
                        {
                            var canvas = page.Canvas;
                            canvas.Save();
                            canvas.Translate(titleRect.Left, titleRect.Top);
                            this.title.Draw(canvas);
                            canvas.Restore();

                            // pageCount is one variable shared by all the actions and advanced on
                            // each call, so page numbers follow the order the actions run in, not
                            // their index. It is set before UpdateFields builds the footer text.
                            Fragments.Views.ReportFragment.Report.PageSettings.Current_Page = pageCount;
                            pageCount++;
                            var footerString = Fragments.Views.ReportFragment.Report.PageSettings.UpdateFields(MPPFile.RtfToText(Fragments.Views.ReportFragment.Report.Footer_RTF_Center), Fragments.Views.ReportFragment.Report.ParentFile);

                            this.footer = new TextView(AppActivity.GlobalContext);
                            this.footer.LayoutParameters = new ViewGroup.LayoutParams(footerRect.Width(), footerRect.Height());
                            this.footer.Measure(this.footer.LayoutParameters.Width, this.footer.LayoutParameters.Height);
                            this.footer.Layout(0, 0, this.footer.LayoutParameters.Width, this.footer.LayoutParameters.Height);
                            this.footer.SetTextSize(Android.Util.ComplexUnitType.Sp, 6 * zoom);
                            this.footer.Text = footerString;
                            this.footer.Gravity = GravityFlags.Center;

                            canvas.Save();
                            canvas.Translate(footerRect.Left, footerRect.Top);
                            this.footer.Draw(canvas);
                            canvas.Restore();

                            // After this scale, page coordinates are divided by zoom so they land
                            // on the intended page positions.
                            canvas.Scale(zoom, zoom);
                            if (htmlPackage.fixedHeaderHtml != null)
                            {
                                canvas.Save();
                                // Moves the header so the slice's left edge meets the data area's
                                // left edge and its top meets the grid header band; the clip keeps
                                // only this slice's columns at the header's height.
                                canvas.Translate(-auxRect.Left + dataContentRect.Left / zoom, gridHeaderRect.Top / zoom);
                                canvas.ClipRect(new Android.Graphics.Rect(auxRect.Left, 0, auxRect.Right, (int)(gridHeaderRect.Height() / zoom)));
                                this.fixedHeader.Draw(canvas);
                                canvas.Restore();
                            }
                            // Places the slice's top-left corner at the data area's top-left and
                            // clips to the slice, so only this page's piece of the content is
                            // drawn.
                            canvas.Translate(-auxRect.Left + dataContentRect.Left / zoom, -auxRect.Top + dataContentRect.Top / zoom);
                            canvas.ClipRect(auxRect);
                            this.content.Draw(canvas);
                        });
                    }
                }

                // Signals that printActions has been filled.
                WriteAction?.Invoke();
            };

            var size = new ProjectViewer_android.Classes.Report.Size(_paperSize.Width, _paperSize.Height);

            fixedHeader = new ReportWebView(AppActivity.GlobalContext);
            fixedHeader.Settings.JavaScriptEnabled = true;
            fixedHeader.SetInitialScale((int)(browserZoom * 100));
            this.content = new ReportWebView(AppActivity.GlobalContext);
            this.content.Settings.JavaScriptEnabled = true;
            this.content.SetInitialScale((int)(browserZoom * 100));


            if (AndroidHelper.Application.IsTablet)
            {
                zoom = 0.7f;
            }
            else
            {
                zoom = 0.4f;
            }

            // The HTML is generated for the paper size divided by zoom: letter at 612 by 792 with
            // zoom 0.4 becomes 1530 by 1980.
            htmlPackage = Fragments.Views.ReportFragment.Report.AsHtmlPackage(new ValdeTra.Mpp.MPPSize(size.Width / zoom, size.Height / zoom));
            var indicatorsURI = "file:///android_asset/Indicators/";

            // Indicator image paths are pointed at the app's bundled asset folder so the web views
            // can load the images.
            htmlPackage.contentHtml = htmlPackage.contentHtml.Replace("Images/Indicators/", indicatorsURI);
            if (htmlPackage.fixedHeaderHtml != null)
            {
                htmlPackage.fixedHeaderHtml = htmlPackage.fixedHeaderHtml.Replace("Images/Indicators/", indicatorsURI);
            }

            Action webReadyAction = null;
            // Passed to the web view client, which calls it when the content is ready.
            webReadyAction = () =>
            {
                rowsBorders = null;

                // For simple reports the page script getRowsBounds runs first and printAction is
                // handed to its callback; other reports lay out at once with no row borders.
                if (Fragments.Views.ReportFragment.Report is SimpleReport) 
                {
                    this.content.EvaluateJavascript("getRowsBounds()", new WebViewJsCallBack(printAction));
                }
                else
                {
                    printAction?.Invoke();
                }
            };

            this.content.SetWebViewClient(new ReportWebViewClient(webReadyAction, false, this.htmlPackage, this.fixedHeader, false));

            // Loading is asynchronous, so CalcPages returns before any page exists.
            this.content.LoadDataWithBaseURL(null, htmlPackage.contentHtml, "text/html", "utf-8", null);
        }

        public override void Dispose()
        {

        }

        private ReportWebView fixedHeader;
        private ReportWebView content;
        private TextView title, footer;
        private ReportAsHtmlPackage htmlPackage;
        private string textTitle;
        /// <summary>
        /// Writes one PDF page per stored action; each is the paper size in points and numbered
        /// from zero.
        /// </summary>
        public override void PrintToPdf(PdfDocument doc)
        {
            for (int pageNr = 0; pageNr < PagesCount; pageNr++)
            {
                var pageInfo = new PdfDocument.PageInfo.Builder(_paperSize.Width, _paperSize.Height, pageNr).Create();
                PdfDocument.Page page = doc.StartPage(pageInfo);
                PrintToPdfPage(page);
                doc.FinishPage(page);
            }
        }

        public override void PrintToPdfPage(PdfDocument.Page page)
        {
            // The page number must be below PagesCount; it selects the stored action for that
            // slice.
            printActions[page.Info.PageNumber].Invoke(page);
        }
    }
}
