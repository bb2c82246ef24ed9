/*
 * Drives the app's Gantt, resource usage and print screens without a window, against the plan in
 * Data/project.xml. Load imports the plan and hands it a hand-built view of the chosen screen
 * type, while MeasureGraphics makes text sizes fixed. Gantt fills a chart from that file, and Row
 * finds a grid row by its task's name. Each test then acts on the grid, the scroll bar, the zoom
 * hook or the print calls, and checks the task model, the cell texts or the texts drawn on a page.
 */
using System;
using System.IO;
using System.Linq;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ValdeTra.Mpp;
using Velvario.HPV_Solo.Screens.Resource_Usage;
using Velvario.Print;
using Xunit;
using Rectangle = AlveTra.Rectangle;
using RectangleF = AlveTra.RectangleF;

namespace Tests
{
    // Data/project.xml: summary "Planning" with Survey (3-4 March 2025, Anna 16 h) and Layout
    // (6-11 March, Anna 50%, 12 h, after Survey), the milestone Move (11 March).
    public class AlveTraScreenTests
    {
        /// <summary>Measures text as 6 px per character, 10 px high; keeps the texts drawn in boxes.</summary>
        internal class MeasureGraphics : Graphics
        {
            /// <summary>
            /// Only the RectangleF overload of DrawString adds to this list, so a test that reads
            /// Texts sees only text drawn in boxes.
            /// </summary>
            public readonly System.Collections.Generic.List<string> Texts = new System.Collections.Generic.List<string>();
            /// <summary>
            /// Width is six per character and null counts as empty, so "Layout" measures 36 by 10.
            /// </summary>
            public override SizeF MeasureString(string text, Font font) => new SizeF((text ?? "").Length * 6, 10);
            /// <summary>
            /// The width, size and format overloads ignore their limits and return the unwrapped
            /// size, so no text ever wraps here.
            /// </summary>
            public override SizeF MeasureString(string text, Font font, int width) => MeasureString(text, font);
            public override SizeF MeasureString(string text, Font font, float width) => MeasureString(text, font);
            public override SizeF MeasureString(string text, Font font, int maxValue, StringFormat format) => MeasureString(text, font);
            /// <summary>
            /// Chars and lines always come back as 0.
            /// </summary>
            public override SizeF MeasureString(string text, Font font, SizeF size, StringFormat format, out int chars, out int lines) { chars = lines = 0; return MeasureString(text, font); }
            public override int MeasureHeight(Font font) => 10;
            public override float MeasureHeightFloat(Font font, bool forPrinting = false) => 10;
            /// <summary>
            /// The drawing calls below do nothing, because the tests check layout and the boxed
            /// texts, not pixels.
            /// </summary>
            public override void Dispose() { }
            public override void Clear(Color color) { }
            public override void DrawEllipse(Pen pen, int x, int y, int w, int h) { }
            public override void DrawEllipse(Pen pen, float x, float y, float w, float h) { }
            public override void FillEllipse(Brush brush, int x, int y, int w, int h) { }
            public override void FillEllipse(Brush brush, float x, float y, float w, float h) { }
            public override void DrawImage(Image image, int x, int y) { }
            public override void DrawImage(Image image, float x, float y) { }
            public override void DrawImage(Image image, float x, float y, float w, float h) { }
            public override void DrawImage(Image image, int x, int y, Rectangle src, GraphicsUnit unit) { }
            public override void DrawImage(Image image, float x, float y, RectangleF src, GraphicsUnit unit) { }
            public override void DrawImageUnscaled(Bitmap image, int x, int y) { }
            public override void DrawLine(Pen pen, float x1, float y1, float x2, float y2) { }
            public override void DrawLines(Pen pen, Point[] points) { }
            public override void DrawLines(Pen pen, PointF[] points) { }
            public override void DrawPolygon(Pen pen, Point[] points) { }
            public override void DrawPolygon(Pen pen, PointF[] points) { }
            public override void FillPolygon(Brush brush, Point[] points) { }
            public override void FillPolygon(Brush brush, PointF[] points) { }
            public override void DrawRectangle(Pen pen, Rectangle rect) { }
            public override void DrawRectangle(Pen pen, RectangleF rect) { }
            public override void FillRectangle(Brush brush, Rectangle rect) { }
            public override void FillRectangle(Brush brush, RectangleF rect) { }
            public override void DrawString(string text, Font font, Brush brush, Point point) { }
            public override void DrawString(string text, Font font, Brush brush, PointF point) { }
            public override void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format, int forPrinting = 0, bool printFont = false) => Texts.Add(text);
            public override void DrawString(string text, Font font, Brush brush, float x, float y, float w, float h, StringFormat format = null) { }
            public override void FillPie(Brush brush, Rectangle rect, float start, float sweep) { }
            public override void FillPie(Brush brush, RectangleF rect, float start, float sweep) { }
            public override void DrawArc(Pen pen, Rectangle rect, float start, float sweep) { }
            public override void DrawArc(Pen pen, RectangleF rect, float start, float sweep) { }
            public override void DrawPath(Pen pen, GraphicsPath path) { }
            public override void FillPath(Brush brush, GraphicsPath path) { }
            /// <summary>
            /// Both FromImage overloads return this same instance, so text drawn into a bitmap is
            /// also recorded.
            /// </summary>
            public override Graphics FromImage(Bitmap bitmap) => this;
            public override Graphics FromImage(Image image) => this;
            public override void SetClip(RectangleF clip) { }
            public override void SetClip(Rectangle clip, CombineMode mode = CombineMode.Replace) { }
            public override void TranslateTransform(int x, int y) { }
            public override void TranslateTransform(float x, float y) { }
            public override void RotateTransform(float angle) { }
            public override void Save() { }
            public override void Restore() { }
        }

        /// <summary>
        /// The resources flag goes only to the Table constructor; the resource usage test passes
        /// true.
        /// </summary>
        static MPPFile Load(ScreenTypes screen, bool resources)
        {
            // Global.lang and Measurement.Graphics are static, so each test sets them again before
            // any screen measures text.
            AlveTra.Global.lang = new Lang();
            Measurement.Graphics = new MeasureGraphics();
            MPPFile.SetEditMode(true);
            // No global file is given here, so the view is built by hand below instead of being
            // taken from the file's views.
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml")))
                file.ImportFromXML(stream);
            file.PostProcessing();
            // Later Fill calls pass the name "View", so they must match this Name.
            var view = new ViewData { mFile = file, Name = "View", ScreenType = screen, Table = new Table("Entry", resources, file.Lang) };
            file.ActiveViewData = view;
            // The app lists the view's items (filtered and sorted) before a screen is filled.
            view.Fill(file, view.Name);
            // The filtered and sorted list that Fill built becomes the view's AllTasks.
            view.AllTasks = view.AllFiltredTasks;
            return file;
        }

        static SGanttChart Gantt(MPPFile file)
        {
            var chart = new SGanttChart { View = file.ActiveViewData };
            // The grid gets its size before Fill, so the rows are laid out at 800 by 600.
            chart.gridControl.Size = new Size(800, 600);
            chart.Fill(file, "View");
            return chart;
        }

        /// <summary>
        /// First throws when no row's Tag is a Task with that name, and rows whose Tag is not a
        /// Task are skipped.
        /// </summary>
        static TRow Row(GridControl grid, string name) => grid.TRows.First(r => (r.Tag as Task)?.Name == name);

        [Fact]
        public void TappingTheMinusBoxOfASummaryHidesItsSubTasks()
        {
            var grid = Gantt(Load(ScreenTypes.GanttChart, false)).gridControl;
            TRow planning = Row(grid, "Planning");
            TCell name = planning.Cells.First(c => c.PColumn.FieldType == FieldConstants.TASK_NAME);
            Point at = grid.GetCellLocation(name);

            // The click is 5 px left of the name's indent and 7 px down, e.g. a cell at x 40 with
            // indent 20 is clicked at x 55, which aims at the summary's minus box rather than its
            // text.
            grid.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, at.X + name.Indent - 5, at.Y + 7, 0));

            // Collapsing shows in both places: the row is not expanded and the task is marked
            // Collapsed, while the summary's own row stays visible.
            Assert.False(planning.Expanded);
            Assert.True(((Task)planning.Tag).Collapsed);
            Assert.False(Row(grid, "Survey").Visible);
            Assert.False(Row(grid, "Layout").Visible);
            Assert.True(planning.Visible);
        }

        [Fact]
        public void EditingADurationCellChangesTheTaskAndItsFinish()
        {
            var grid = Gantt(Load(ScreenTypes.GanttChart, false)).gridControl;
            Task survey = (Task)Row(grid, "Survey").Tag;
            TCell duration = Row(grid, "Survey").Cells.First(c => c.PColumn.FieldType == FieldConstants.TASK_DURATION);

            // The order matters: the cell is focused, its editor opened, the typed text made to
            // read "3d", and HideEditControl then commits that text to the task.
            grid.FocusedCell = duration;
            grid.ShowEditControl(duration, 0);
            grid.GetTextEditControl = () => "3d";
            grid.HideEditControl();

            // Survey starts on 3 March, so three working days end on 5 March at 17:00.
            Assert.Equal(new DateTime(2025, 3, 5, 17, 0, 0), survey.Finish.Date);
            // The cell shows the duration text that the task itself reports after the change.
            Assert.Equal(survey.Duration.ToString(), duration.Text);
        }

        [Fact]
        public void ABarMovesLeftWhenTheTimescaleStartsOneUnitLater()
        {
            var chart = Gantt(Load(ScreenTypes.GanttChart, false));
            Task layout = (Task)Row(chart.gridControl, "Layout").Tag;
            // The same task and arguments are used before and after, so only the scroll moves the
            // X.
            float before = chart.ganttControl.gantt.GetBarRectangle(layout, 0, 18).X;

            chart.ganttControl.hScrollBar.Value = 1;

            float after = chart.ganttControl.gantt.GetBarRectangle(layout, 0, 18).X;
            // One scroll unit is one day here: the bar moves left by PixelsPerDay, compared to
            // three decimal places.
            Assert.Equal(before - chart.ganttControl.gantt.PixelsPerDay, after, 3);
        }

        [Fact]
        public void ZoomKeepsTheScrollUntilItsDialogIsAnswered()
        {
            var chart = Gantt(Load(ScreenTypes.GanttChart, false));
            chart.ganttControl.hScrollBar.Value = 2;
            // The zoom dialog is not modal: it answers int.MinValue until its OK hands on an offset.
            chart.ganttControl.ShowZoomGantt = (timescale, pattern, tasks, start, finish, width, usage) => int.MinValue;

            // The hook answers int.MinValue, so no offset is handed on and the scroll must stay at
            // 2.
            chart.ShowZoom();

            Assert.Equal(2, chart.ganttControl.hScrollBar.Value);
        }

        [Fact]
        public void ResourceUsageShowsAnAssignmentsWorkPerDay()
        {
            MPPFile file = Load(ScreenTypes.ResourceUsage, true);
            var usage = new SResourceUsage { View = file.ActiveViewData };
            usage.mppTree.Size = new Size(800, 600);
            usage.Fill(file, "View");

            // An assignment row carries the task in Tag and something in Tag2, which sets it apart
            // from a task row; its parent is the resource row for Anna.
            TRow layout = usage.mppTree.TRows.First(r => (r.Tag as Task)?.Name == "Layout" && r.Tag2 != null);
            TRow anna = layout.Parent;
            // Layout is at 50%, so 6 March holds 4h of its 12h; the test expects 7 March to show
            // nothing.
            Assert.Equal("4h", usage.resUsage.GetText(layout, new DateTime(2025, 3, 6), new DateTime(2025, 3, 7)));
            Assert.Equal("", usage.resUsage.GetText(layout, new DateTime(2025, 3, 7), new DateTime(2025, 3, 8)));
            // Anna's row sums her work for the day: Survey's 16h over 3 and 4 March gives 8h on 3
            // March.
            Assert.Equal("8h", usage.resUsage.GetText(anna, new DateTime(2025, 3, 3), new DateTime(2025, 3, 4)));
        }

        [Fact]
        public void PrintingAGanttPutsTheRowsThatDoNotFitOnTheNextPage()
        {
            var chart = Gantt(Load(ScreenTypes.GanttChart, false));
            chart.gridControl.Size = new Size(300, 600); // the chart fits beside the grid
            // Margins take 72 pt and the column header 30, so 140 pt leaves room for two 18 pt rows.
            chart.PageSettings = new AdvancedPrintSettings(SettingType.kColSetting, ScreenTypes.GanttChart, chart.View);
            chart.PageSettings.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize("test", 800, 140);
            var page = new MeasureGraphics();

            // PrintStart runs before PrintPage so the pages are counted before any page is drawn.
            chart.PrintStart(this, new PrintEventArgs());
            // The margin box is 68 pt high (140 less 72), and after the 30 pt header two 18 pt
            // rows fit. The four rows Planning, Survey, Layout and Move so make two pages, and
            // index 1 draws the second: Layout and Move.
            chart.PrintPage(new PrintPageEventArgs { Graphics = page, MarginBounds = new RectangleF(36, 36, 728, 68) }, 1);

            Assert.Equal(2, chart.NumberOfPages);
            Assert.Contains("Layout", page.Texts);
            Assert.Contains("Move", page.Texts);
            Assert.DoesNotContain("Survey", page.Texts);
        }
    }
}
