/*
 * Renders the printable screen into an Android PdfDocument. Setting PrintAttributes converts the
 * media size and the app's print margins into enlarged points (1.2 times true points). It then
 * starts the screen control's print run, builds the page event arguments and resets the printable
 * screen's page counters. PagesCount reports the printable screen's page total. PrintToPdf and
 * PrintToPdfPage read the paper size from those event arguments, so PrintAttributes has to be set
 * first. Each page is drawn at the enlarged size onto a canvas scaled by 0.8, which gives 0.96 of
 * the media's true size.
 */
using Android.Graphics.Pdf;
using Android.Print;
using AlveTra;
using AlveTra.PseudoDrawing;
using AlveTra.Screens;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.Views.GanttChartView;
using Rectangle = AlveTra.Rectangle;
using System;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Printing
{
    public class PrintPclView : PrintView
    {
        private PrintAttributes _printAttributes;
        private PrintEventArgs printEventArgs = new PrintEventArgs();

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
                // Mils are thousandths of an inch: 0.001 turns them into inches, 72 into points,
                // and 1.2 enlarges them. A media 8500 mils wide gives 8.5 in, 612 pt, then 734
                // after truncation.
                var paperSize = new PaperSize(mediaSize.Id, (int)(mediaSize.WidthMils * 0.001 * 72.0 * 1.2), (int)(mediaSize.HeightMils * 0.001 * 72.0 * 1.2));
                var printerSettings = new PrinterSettings();
                var advancedPrintSettings = screenControl.PageSettings;
                advancedPrintSettings.ViewData = screenControl.View;
                advancedPrintSettings.PrinterSettings = printerSettings;
                advancedPrintSettings.mFile = screenControl.View.mFile;
                advancedPrintSettings.Borders = BordersType.None;
                // Page Setup's margins, in the enlarged points of the paper size below.
                var margins = AppActivity.PrintMargins;
                advancedPrintSettings.PageMargins = new Margins((int)(margins.LeftPts * 1.2), (int)(margins.TopPts * 1.2), (int)(margins.RightPts * 1.2), (int)(margins.BottomPts * 1.2));
                screenControl.PrintStart(this, new PrintEventArgs());
                this.eventArgs = new PrintPageEventArgs();
                this.eventArgs.PageSettings = printerSettings.DefaultPageSettings;
                this.eventArgs.PageSettings.PaperSize = paperSize;
                // Orientation follows the media: a media size that is not portrait marks the view
                // as landscape.
                screenControl.PageSettings.ViewData.IsLandscape = !mediaSize.IsPortrait;

                // Resets the printable screen's page counters and gives it the same paper size as
                // the event arguments, so both work with the same enlarged page.
                this.printableScreen.ResetPagesCounters();
                this.printableScreen.PageSettings.PrinterSettings.DefaultPageSettings.PaperSize = paperSize;
            }
        }
        public override int PagesCount { get { return this.printableScreen.NumberOfPages; } }
        public PrintPclView(ScreenControl screenControl, IPrintable printable) : base(screenControl, printable) { }
        /// <summary>
        /// Draws one page, passing page.Info.PageNumber to the printable screen as the zero-based
        /// page index; PrintToPdf numbers its pages this way.
        /// </summary>
        public override void PrintToPdfPage(PdfDocument.Page page)
        {
            var width = eventArgs.PageSettings.PaperSize.Width;
            var height = eventArgs.PageSettings.PaperSize.Height;

            using (var graphics = new AndroidGraphics(page.Canvas) { scale = 1.0f, UseSetClip = true })
            {
                eventArgs.Graphics = graphics;

                var margins = screenControl.PageSettings.GetMargins();
                var left = margins.Left;
                var top = margins.Top;

                // Only the origin is clamped to zero; the width and height below still subtract
                // the raw margins, so a negative margin widens the bounds.
                if (left < 0)
                {
                    left = 0;
                }

                if (top < 0)
                {
                    top = 0;
                }

                eventArgs.MarginBounds = new RectangleF(left, top, width - margins.Left - margins.Right, height - margins.Top - margins.Bottom);

                // Page bounds and all clip settings cover the whole enlarged page rather than the
                // margin area.
                eventArgs.PageBounds = new RectangleF(0, 0, width, height);
                eventArgs.Graphics.Clip = new Rectangle(0, 0, width, height);
                eventArgs.Graphics.VisibleClipBounds = new Rectangle(0, 0, width, height);
                eventArgs.Graphics.ClipBounds = new Rectangle(0, 0, width, height);

                graphics.SetClip(new RectangleF(0, 0, width, height));
                page.Canvas.Save();
                // scale the pdf file so it's page layout 
                // and content are the same like we got from printabelScreen
                page.Canvas.Scale(0.8f, 0.8f);
                // A failing page is written to the console and left as drawn so far; finally
                // clears the graphics reference and restores the canvas in every case, and the
                // using block disposes the wrapper.
                try
                {
                    printableScreen.PrintPage(eventArgs, page.Info.PageNumber);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Exception: " + ex.Message);
                }
                finally 
                { 
                  eventArgs.Graphics = null; 
                  page.Canvas.Restore();
                }
            }
        }

        /// <summary>
        /// Loops the printable screen's pages with a one-based counter and gives each PDF page the
        /// zero-based number i - 1, sized at 0.8 of the enlarged paper: 734 by 950 becomes 587 by
        /// 760.
        /// </summary>
        public override void PrintToPdf(PdfDocument doc)
        {
            var width = eventArgs.PageSettings.PaperSize.Width;
            var height = eventArgs.PageSettings.PaperSize.Height;
            for (var i = 1; i <= printableScreen.NumberOfPages; i++)
            {
                var pageInfo = new PdfDocument.PageInfo.Builder((int)(width * 0.8f), (int)(height * 0.8f), i - 1).Create();
                var page = doc.StartPage(pageInfo);
                var graphics = new AndroidGraphics(page.Canvas) { scale = 1.0f, UseSetClip = true };

                eventArgs.Graphics = graphics;
                // Unlike PrintToPdfPage, the margin bounds here span the full page, so no
                // page-setup margins are applied.
                eventArgs.MarginBounds = (RectangleF)new Rectangle(0, 0, width, height);
                eventArgs.PageBounds = (RectangleF)new Rectangle(0, 0, width, height);
                eventArgs.Graphics.Clip = new Rectangle(0, 0, width, height);
                eventArgs.Graphics.VisibleClipBounds = new Rectangle(0, 0, width, height);
                eventArgs.Graphics.ClipBounds = new Rectangle(0, 0, width, height);

                page.Canvas.Save();
                // scale the pdf file so it's page layout 
                // and content are the same like we got from printabelScreen
                page.Canvas.Scale(0.8f, 0.8f);
                // On an error the message is logged and the page is still finished, so the
                // document keeps one PDF page per printable page.
                try
                {
                    printableScreen.PrintPage(eventArgs, i - 1);
                    page.Canvas.Restore();
                    doc.FinishPage(page);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Exception: " + ex.Message);
                    doc.FinishPage(page);
                }
            }
        }

        public override void Dispose() { }
    }
}
