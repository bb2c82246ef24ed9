/*
 * Splits a network diagram into a grid of PDF pages drawn at half size. Setting PrintAttributes
 * derives the paper size in points and the content rectangle inside the app's print margins, then
 * CalcPages lays out the diagram and records the top-left corner of each page. Printing translates
 * the diagram so that corner lands at the content origin, with pages ordered row by row, left to
 * right.
 */
using ProjectViewer_android.Classes.Views.GanttChartView;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Printing
{
    public class PrintNetworkDiagramView : ProjectViewer_android.Classes.Views.GanttChartView.PrintView
    {
        private readonly NetworkDiagramComponent _networkDiagramComponent;
        /// <summary>
        /// One page per grid cell recorded by CalcPages.
        /// </summary>
        public override int PagesCount => _pagePositions.Count;

        Android.Print.PrintAttributes _printAttributes;
        public override Android.Print.PrintAttributes PrintAttributes
        {
            get => _printAttributes;
            set
            {
                _printAttributes = value;
                var pMediaSize = _printAttributes.GetMediaSize();

                _paperSize = new global::Velvario.Print.PaperSize(pMediaSize.Id,
                                                         (int)(pMediaSize.WidthMils * 0.001 * 72),
                                                         (int)(pMediaSize.HeightMils * 0.001 * 72));

                var margins = AppActivity.PrintMargins;
                _contentRect.Left = (int)margins.LeftPts;
                _contentRect.Top = (int)margins.TopPts;
                _contentRect.Right = _paperSize.Width - (int)margins.RightPts;
                _contentRect.Bottom = _paperSize.Height - (int)margins.BottomPts;

                CalcPages();
            }
        }
        readonly Android.Graphics.Rect _contentRect = new Android.Graphics.Rect();
        readonly List<PagePosition> _pagePositions = new List<PagePosition>();
        private float scaleFactor = 0.5f;
        private global::Velvario.Print.PaperSize _paperSize;

        public PrintNetworkDiagramView(NetworkDiagramComponent networkdDiagramComponent)
            : base(null, null)
        {
            _networkDiagramComponent = networkdDiagramComponent;
        }

        /// <summary>
        /// Counts how many tasks fit along one side: each step takes a task plus spacing, and a
        /// task counts only if it fits in what is left. Example: 540 with task 150 and spacing 60
        /// counts 2 (540, then 330, then 120 which is too small).
        /// </summary>
        private int GetTasksInContainer(int containerSize, int taskSize, int taskSpacing)
        {
            int availableTasks = 0;
            while (containerSize > 0)
            {
                if (containerSize - taskSize > 0)
                    availableTasks++;
                containerSize -= taskSize + taskSpacing;
            }
            return availableTasks;
        }

        private void CalcPages()
        {
            _pagePositions.Clear();

            // Compute pages
            const int taskWidth = 420;
            const int taskHeight = 121;
            // Task size and spacing are scaled to page points; the unscaled pitch is 300 + 120 =
            // 420 across and 88 + 33 = 121 down, matching taskWidth and taskHeight.
            int taskCountX = GetTasksInContainer(_contentRect.Width(), (int)(300 * scaleFactor), (int)(120 * scaleFactor));
            int taskCountY = GetTasksInContainer(_contentRect.Height(), (int)(88 * scaleFactor), (int)(33 * scaleFactor));

            // The diagram is laid out at its layout-parameter size so Width and Height are known
            // before the grid is built.
            _networkDiagramComponent.Layout(0, 0, _networkDiagramComponent.LayoutParameters.Width, _networkDiagramComponent.LayoutParameters.Height);

            // The grid starts at the diagram's top edge.
            int posY = 0;
            int posY2 = posY;
            while (posY < _networkDiagramComponent.Height)
            {
                int posX = 0;
                int posX1 = posX;
                while (posX < _networkDiagramComponent.Width)
                {
                    _pagePositions.Add(new PagePosition
                    {
                        UnscaledStartX = posX1,
                        UnscaledStartY = posY2,
                        StartX = posX,
                        StartY = posY,
                        PageWidth = _contentRect.Width(),
                        PageHeight = _contentRect.Height()
                    });
                    // Each column advances by the counted tasks in diagram units, e.g. 2 * 420 =
                    // 840, which is 420 points at scale 0.5.
                    posX += taskCountX * taskWidth;
                    posX1 = posX;
                }
                posY += taskCountY * taskHeight;
                posY2 = posY;
            }
        }

        public override void PrintToPdf(Android.Graphics.Pdf.PdfDocument doc)
        {
            for (int pageNr = 0; pageNr < PagesCount; pageNr++)
            {
                var pageInfo = new Android.Graphics.Pdf.PdfDocument.PageInfo.Builder(_paperSize.Width, _paperSize.Height, pageNr).Create();
                Android.Graphics.Pdf.PdfDocument.Page page = doc.StartPage(pageInfo);
                PrintToPdfPage(page);
                doc.FinishPage(page);
            }
        }

        public override void Dispose() 
        {
        }

        public override void PrintToPdfPage(Android.Graphics.Pdf.PdfDocument.Page page)
        {
            Canvas canvas = page.Canvas;
            PagePosition position = _pagePositions[page.Info.PageNumber];
            canvas.Save();
            // The clip hides everything outside the content rectangle; scaling then shifting by
            // the page's start maps that region of the diagram onto it.
            canvas.ClipRect(_contentRect);
            canvas.Translate(_contentRect.Left, _contentRect.Top);
            canvas.Scale(scaleFactor, scaleFactor);
            canvas.Translate(-position.StartX, -position.StartY);
            _networkDiagramComponent.Draw(canvas);
            canvas.Restore();
        }
    }
}
