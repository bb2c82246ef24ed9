/*
 * A base for page renderers that print to PDF. A subclass supplies the print attributes, the page
 * count and the drawing of each page. PrintToPdf builds a PrintedPdfDocument from these by
 * starting, drawing and finishing each page in order. PagePosition holds a page's origin, size and
 * row count for such renderers.
 */
using System;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.Print.Pdf;
using Android.Util;
using AlveTra;
using AlveTra.Screens;
using Math = System.Math;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public abstract class PrintView
    {
        protected PrintPageEventArgs eventArgs;
        protected ScreenControl screenControl;
        protected IPrintable printableScreen;

        protected PrintView(ScreenControl screenControl, IPrintable printableScreen)
        {
            this.screenControl = screenControl;
            this.printableScreen = printableScreen;
        }
        public abstract Android.Print.PrintAttributes PrintAttributes { get; set; }

        public PdfDocument PrintToPdf()
        {
            new Android.Print.PrintAttributes.Builder();
            PrintedPdfDocument document = new PrintedPdfDocument(AppActivity.GlobalContext, PrintAttributes);
            // PagesCount is read on each pass, and zero gives a document with no pages. Each page
            // is finished before the next one starts, because a PdfDocument allows only one open
            // page at a time.
            for (int i = 0; i < PagesCount; i++)
            {
                Android.Graphics.Pdf.PdfDocument.Page page = document.StartPage(i);
                PrintToPdfPage(page);
                document.FinishPage(page);
            }
            // The caller receives the open document and is responsible for closing it.
            return document;
        }
        public abstract void PrintToPdfPage(Android.Graphics.Pdf.PdfDocument.Page page);
        public abstract void PrintToPdf(Android.Graphics.Pdf.PdfDocument doc);
        public abstract void Dispose();

        public abstract int PagesCount { get; }
    }

    class PagePosition
    {
        public int UnscaledStartX = 0;
        public int UnscaledStartY = 0;

        public int StartX = 0;
        public int StartY = 0;

        /// <summary>
        /// The end edges are the start plus the size. For example, StartX 100 with PageWidth 500
        /// gives EndXX 600.
        /// </summary>
        public int EndXX => StartX + PageWidth;
        public int EndYY => StartY + PageHeight;

        public int PageWidth = 0;
        public int PageHeight = 0;
        public int NumberOfRows = 0;
    }
}
