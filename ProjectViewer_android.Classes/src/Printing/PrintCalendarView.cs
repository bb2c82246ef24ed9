/*
 * Lays out a calendar view off screen at print size and turns it into PDF pages, each calendar
 * page followed by pages listing its overflow tasks. Setting PrintAttributes converts the paper
 * size to points, subtracts the app's print margins to get the content rectangle and runs
 * ComputePages, so it must be set before PagesCount or printing are used. ComputePages splits the
 * project's weeks into blocks that fit one page and stores one drawing action per output page.
 * PrintToPdf starts one page per action and PrintToPdfPage runs the action whose index equals the
 * page number. The calendar view is shared by all actions, so each one rebuilds and scrolls it
 * before drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.Print;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.OS;
using ValdeTra.Mpp;
using AlveTra;
using ProjectViewer_android.Classes.Views.CalendarView;
using ProjectViewer_android.Classes.Views.GanttChartView;
using Rect = Android.Graphics.Rect;
using AndroidX.Core.App;
using Orientation = Android.Widget.Orientation;
using CalendarView = ProjectViewer_android.Classes.Views.CalendarView.CalendarView;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Printing
{
    public class PrintCalendarView : PrintView
    {
        /// <summary>
        /// Splits a list of tasks into pages of a four-column table (ID, name, start, end) inside a
        /// given rectangle, wrapping long names over several lines.
        /// </summary>
        public class OverflowTasksTable
        {
            private readonly Task[] tasks;

            float idWidth;
            float startWidth;
            float endWidth;
            float taskNameWidth;

            Rect contentRect = new Rect();
            /// <summary>
            /// One wrapped layout per task, in the same order as tasks.
            /// </summary>
            private readonly List<StaticLayout> textLayouts = new List<StaticLayout>();
            Android.Text.TextPaint mTextPaint = new Android.Text.TextPaint();
            string idLabel = "ID", taskNameLabel = "Task Name", startLabel = "Start", endLabel = "End";
            Paint textPaint = new Paint
            {
                Color = Color.Black,
                TextSize = 10
            };
            /// <summary>
            /// One drawing action per table page, filled by ComputePages.
            /// </summary>
            List<Action<Canvas>> drawActions = new List<Action<Canvas>>();

            public OverflowTasksTable(Task[] overflowTasks, int l, int t, int r, int b)
            {
                tasks = overflowTasks;

                contentRect.Left = l;
                contentRect.Top = t;
                contentRect.Right = r;
                contentRect.Bottom = b;

                ComputePages();
            }

            public float IdOffsetX { get; private set; }
            public float IdOffsetY { get; private set; }
            public float TaskNameOffsetX { get; private set; }
            public float StartOffsetX { get; private set; }
            public float EndOffsetX { get; private set; }

            private void ComputePages()
            {
                drawActions.Clear();

                // The ID column is its label width plus 10, start and end are fixed at 70 and 80,
                // and the name column takes the rest of the rectangle's width.
                idWidth = textPaint.MeasureText(idLabel) + 10;
                startWidth = 70;
                endWidth = 80;
                taskNameWidth = contentRect.Width() - idWidth - startWidth - endWidth;

                // Compute label offsets
                IdOffsetX = 10;
                // Each column starts after the previous one plus a gap; with a 30-unit ID column
                // in a 400-unit rectangle, names start at 45, start dates at 45 + 220 + 10 = 275
                // and end dates at 355.
                TaskNameOffsetX = idWidth + 15;
                StartOffsetX = TaskNameOffsetX + taskNameWidth + 10;
                EndOffsetX = StartOffsetX + startWidth + 10;

                foreach (Task task in tasks)
                {
                    mTextPaint.Color = Color.Black;
                    mTextPaint.TextSize = 10;
                    // Names wrap to the name column width; the layout's height decides how much
                    // vertical space the row needs.
                    StaticLayout layout = new StaticLayout(task.Name, mTextPaint, (int)taskNameWidth, Layout.Alignment.AlignNormal, 1, 0, false);
                    textLayouts.Add(layout);
                }

                // Vertical space taken by the title, rules and header before the first row; with
                // both text sizes at 10 this is 10+10+2+5+10+5+2+15 = 59.
                int tableTitleOffsetY = (int)(mTextPaint.TextSize + 10 + 2 + 5 + textPaint.TextSize + textPaint.TextSize / 2 + 2 + textPaint.TextSize * 1.5);
                int taskCount = tasks.Length;
                int taskIndex = 0;
                while (taskCount > 0)
                {
                    // Each page starts with the content height minus the header block and 25 more
                    // units; each row then costs its text height plus half the text size.
                    int availableRowsSpace = contentRect.Height() - tableTitleOffsetY - 25;
                    List<int> indexes = new List<int>();
                    while (availableRowsSpace > 0 && taskCount > 0)
                    {
                        StaticLayout textLayout = textLayouts[taskIndex];
                        // A row that does not fit ends this page and opens the next one.
                        if (textLayout.Height > availableRowsSpace)
                        {
                            break;
                        }
                        availableRowsSpace -= textLayout.Height + (int)(textPaint.TextSize * 0.5);
                        indexes.Add(taskIndex);
                        taskIndex++;
                        taskCount--;
                    }

                    // If not even one row fits on an empty page the loop stops, leaving the
                    // remaining tasks without a page instead of looping forever.
                    if (indexes.Count == 0)
                        break;

                    // Each page's lambda captures its own index list.
                    drawActions.Add(canvas =>
                    {
                        Draw(canvas, indexes.ToArray());
                    });
                }
            }

            /// <summary>
            /// Draws one table page; the canvas is moved down after each part so later coordinates
            /// stay relative to the current line.
            /// </summary>
            private void Draw(Canvas canvas, int[] indexes)
            {
                // draw title
                StaticLayout titleLayout = new StaticLayout("Overflow tasks", mTextPaint, contentRect.Width(), Layout.Alignment.AlignCenter, 1, 0, false);

                canvas.Save();
                canvas.ClipRect(contentRect);
                canvas.Translate(contentRect.Left, contentRect.Top);

                canvas.Translate(0, 10);
                titleLayout.Draw(canvas);
                canvas.Translate(0, titleLayout.Height);


                canvas.DrawLine(0, 2, contentRect.Width(), 2, new Paint { Color = Color.Black });
                // Header labels use DrawText, whose y is the text baseline.
                canvas.Translate(0, 5 + textPaint.TextSize);
                // draw table header
                canvas.DrawText(idLabel, IdOffsetX, 0, textPaint);
                canvas.DrawText(taskNameLabel, TaskNameOffsetX, 0, textPaint);
                canvas.DrawText(startLabel, StartOffsetX, 0, textPaint);
                canvas.DrawText(endLabel, EndOffsetX, 0, textPaint);

                canvas.Translate(0, textPaint.TextSize / 2);
                canvas.DrawLine(0, 2, contentRect.Width(), 2, textPaint);
                canvas.Translate(0, textPaint.TextSize * 1.5f);

                foreach (int index in indexes)
                {
                    Task task = tasks[index];
                    StaticLayout textLayout = textLayouts[index];

                    // task id
                    canvas.Save();
                    canvas.Translate(IdOffsetX, 0);
                    canvas.DrawText(task.ID.ToString(), 0, 0, textPaint);
                    canvas.Restore();

                    // task name
                    canvas.Save();
                    // The name layout draws from its top while the other cells draw at their
                    // baseline, so it is moved up by one text size to line up.
                    canvas.Translate(TaskNameOffsetX, -textPaint.TextSize);
                    textLayout.Draw(canvas);
                    canvas.Restore();

                    // task start
                    canvas.Save();
                    canvas.Translate(StartOffsetX, 0);
                    canvas.DrawText(task.Start.ToShortDate(), 0, 0, textPaint);
                    canvas.Restore();

                    // task end
                    canvas.Save();
                    canvas.Translate(EndOffsetX, 0);
                    canvas.DrawText(task.Finish.ToShortDate(), 0, 0, textPaint);
                    canvas.Restore();

                    // Advances by the wrapped name's height plus the same half-text-size gap
                    // ComputePages reserved.
                    canvas.Translate(0, textLayout.Height + textPaint.TextSize * 0.5f);
                }
                canvas.Restore();

                titleLayout.Dispose();
            }

            public int PagesCount => drawActions.Count;

            /// <summary>
            /// Runs the stored action for a zero-based page index.
            /// </summary>
            public void Draw(Canvas canvas, int page)
            {
                if (page > drawActions.Count)
                    throw new Java.Lang.IndexOutOfBoundsException("Invalid page number: " + page + ", maximum page number: " + drawActions.Count);

                drawActions[page](canvas);
            }
        }

        private PaperSize paperSize;
        readonly CalendarView calendarView;
        PrintAttributes printAttributes;
        readonly Rect _contentRect = new Rect();
        List<PagePosition> pagePositions = new List<PagePosition>();
        /// <summary>
        /// The calendar is laid out three times larger than the content area and drawn at a third
        /// of that size.
        /// </summary>
        readonly float scaleFactor = 3;
        readonly List<Action<PdfDocument.Page>> printActions = new List<Action<PdfDocument.Page>>();

        public PrintCalendarView(CalendarView  calendarView)
            : base(null, null)
        {
            this.calendarView = calendarView;            
        }

        public override int PagesCount => printActions.Count;

        public override PrintAttributes PrintAttributes
        {
            get => printAttributes;
            set
            {
                printAttributes = value;
                var pMediaSize = printAttributes.GetMediaSize();

                // Media sizes are in thousandths of an inch; times 72 gives points, e.g. 8268 mils
                // becomes 595.
                paperSize = new PaperSize(pMediaSize.Id, (int)(pMediaSize.WidthMils * 0.001 * 72), (int)(pMediaSize.HeightMils * 0.001 * 72));

                var margins = AppActivity.PrintMargins;
                _contentRect.Left = (int)margins.LeftPts;
                _contentRect.Top = (int)margins.TopPts;
                _contentRect.Right = paperSize.Width - (int)margins.RightPts;
                _contentRect.Bottom = paperSize.Height - (int)margins.BottomPts;

                ComputePages();
            }
        }

        private void ComputePages()
        {
            printActions.Clear();
            pagePositions.Clear();

            int width = (int)(_contentRect.Width() * scaleFactor);
            int height = (int)(_contentRect.Height() * scaleFactor);

            calendarView.LayoutParameters = new LinearLayout.LayoutParams(width, height);

            // Measure view for desired layout
            int widthSpec = View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost);
            int heightSpec = View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost);
            // Earlier content is cleared before the first layout pass.
            if (calendarView.CalendarAdapter != null)
            {
                calendarView.Depopulate();
            }
            calendarView.Measure(widthSpec, heightSpec);
            calendarView.Layout(0, 0, width, height);

            // Populate and SetLayout run once the view has its size; the second pass lays out the
            // new content, after which HeaderHeight and dayHeight are read.
            calendarView.Populate();
            calendarView.SetLayout();

            // Measure view for desired layout
            calendarView.Measure(widthSpec, heightSpec);
            calendarView.Layout(0, 0, width, height);

            int headerHeight = calendarView.HeaderHeight;
            int dayHeight = calendarView.CalendarAdapter.dayHeight;
            // Divide view into pages, Height must be at least equal to header height + maximum task height (if there is only one task per page)
            int availableWeeks = (height - headerHeight) / (dayHeight);

            int totalWeeks = calendarView.CalendarAdapter.TotalProjectWeeks;
            int currentPosition = 0;
            int pageNumber = 0;
            while (totalWeeks > 0)
            {
                int currentWeek = currentPosition;
                // The expression reduces to the smaller of availableWeeks and the weeks left, e.g.
                // 6 and 4 give 4.
                int weekCount = Math.Min(availableWeeks, availableWeeks + (totalWeeks - availableWeeks));

                // The view is rebuilt and scrolled to the block's first week before its size and
                // overflow list are read.
                calendarView.Depopulate();
                calendarView.Measure(widthSpec, heightSpec);
                calendarView.Layout(0, 0, width, height);

                calendarView.Populate();
                calendarView.SetLayout();

                calendarView.CalendarLayoutManager.ScrollToPosition(currentWeek);
                calendarView.Measure(widthSpec, heightSpec);
                calendarView.Layout(0, 0, width, height);

                int pageWidth = calendarView.Width;
                // At print time the clip keeps only the header and this block's week rows.
                int pageHeight = headerHeight + weekCount * (dayHeight);

                // The action repeats the rebuild and scroll because later blocks leave the shared
                // view scrolled elsewhere; currentWeek, pageWidth and pageHeight are captured per
                // block.
                printActions.Add(page =>
                {
                    calendarView.Depopulate();
                    calendarView.Measure(widthSpec, heightSpec);
                    calendarView.Layout(0, 0, width, height);

                    calendarView.Populate();
                    calendarView.SetLayout();

                    calendarView.CalendarLayoutManager.ScrollToPosition(currentWeek);
                    calendarView.Measure(widthSpec, heightSpec);
                    calendarView.Layout(0, 0, width, height);

                    Canvas canvas = page.Canvas;
                    canvas.Save();
                    canvas.Translate(_contentRect.Left, _contentRect.Top);
                    // Scales the 3x layout back down into the content rectangle.
                    canvas.Scale(1 / scaleFactor, 1 / scaleFactor);
                    canvas.ClipRect(0, 0, pageWidth, pageHeight);
                    calendarView.Draw(canvas);
                    canvas.Restore();
                });

                // OverflowTasks is read after this block's layout, then sorted by start date and
                // then finish date.
                Task[] tasks = new Task[calendarView.OverflowTasks.Count];
                calendarView.OverflowTasks.CopyTo(tasks);

                var orderedOverflowTasks = tasks.OrderBy(task => task.Start.Date)
                                                .ThenBy(task => task.Finish.Date).ToArray();
                if (orderedOverflowTasks.Any())
                {
                    var overflowTable = new OverflowTasksTable(orderedOverflowTasks, _contentRect.Left, _contentRect.Top,
                                                               _contentRect.Width(), _contentRect.Height());

                    for (int i = 0; i < overflowTable.PagesCount; i++)
                    {
                        // A copy of i, so each lambda keeps its own page index.
                        int overflowPageIndex = i;
                        printActions.Add(page =>
                        {
                            overflowTable.Draw(page.Canvas, overflowPageIndex);
                        });
                    }
                }

                currentPosition += weekCount;
                pageNumber++;
                // Subtracts a full page of weeks even after a shorter last block, which takes
                // totalWeeks to zero or below and ends the loop.
                totalWeeks -= availableWeeks;
            }
        }

        public override void PrintToPdf(PdfDocument doc)
        {
            for (int pageNr = 0; pageNr < PagesCount; pageNr++)
            {
                // Page numbers given to PageInfo equal the action index, which PrintToPdfPage
                // relies on.
                PdfDocument.PageInfo pageInfo = new PdfDocument.PageInfo.Builder(paperSize.Width, paperSize.Height, pageNr).Create();
                PdfDocument.Page page = doc.StartPage(pageInfo);
                PrintToPdfPage(page);
                doc.FinishPage(page);
            }
        }

        public override void Dispose()
        {
        }

        public override void PrintToPdfPage(PdfDocument.Page page)
        {
            printActions[page.Info.PageNumber](page);
        }
    }
}
