using System;
using System.Globalization;
using AlveTra.Gantt_Chart;
using AlveTra.Common.DrawShape;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ValdeTra.Mpp;

namespace Velvario.HPV_Solo.Support_Classes
{
	/// <summary>
	/// The timephased half of a usage screen: for each row of its grid, the work in each period
	/// of the timescale's bottom tier. An assignment row shows its own work, a task or resource row
	/// the sum of the assignments under it. An assignment's work in a period is its units times
	/// the working time of its calendar inside both the period and the assignment.
	/// </summary>
	public class ResourceUsageGen
	{
		/// <summary>
		/// The first period shown before scrolling.
		/// </summary>
		public class Unit
		{
			public DateTime hDate;
		}

		static readonly Font ValueFont = new Font("Arial", 8f);
		static readonly Brush TextBrush = new Brush(Color.Black);
		static readonly Pen LinePen = new Pen(Color.FromArgb(208, 208, 208));

		readonly AlveTra.GridControl.GridControl m_Grid;
		public MPPFile mFile;
		public ViewData mView;
		public Timescale mTimescale;
		public Unit unit = new Unit();
		/// <summary>
		/// Periods scrolled past hDate.
		/// </summary>
		public int hScroll;
		public HScrollBarAdv hScrollBar = new HScrollBarAdv();
		public PanelDB panelHeader = new PanelDB();
		public DrawHeader mHeader;

		public ResourceUsageGen(AlveTra.GridControl.GridControl grid)
		{
			m_Grid = grid;
			hScrollBar.ValueChanged += delegate
			{
				hScroll = hScrollBar.Value;
				mHeader?.SetDate(PeriodStart(0));
				panelHeader.Invalidate();
			};
		}

		/// <summary>
		/// Takes the file's view and starts at the project's earliest start.
		/// </summary>
		public void Init(MPPFile file, ViewData view)
		{
			mFile = file;
			mView = view;
			mTimescale = view.Timescale;
			unit.hDate = new DateTime(file.EarliestStart.Ticks);
			hScroll = 0;
			mHeader = new DrawHeader(view, mTimescale, PeriodStart(0), file.EarliestStart, file.ProjectHeader.FinishDate, file.DatePattern, this);
		}

		Timescale.Tier Tier { get { return mTimescale.BottomTier; } }

		/// <summary>
		/// Width of one period column.
		/// </summary>
		public float PeriodWidth
		{
			get { return ScreenGantt.UnitWidth(Tier.Units) * mTimescale.Size / 100f; }
		}

		/// <summary>
		/// Start of the shown period with this index (0 is the first column on screen).
		/// </summary>
		public DateTime PeriodStart(int index)
		{
			DateTime first = ScreenGantt.UnitStart(unit.hDate, Tier.Units);
			return ScreenGantt.AddUnits(first, Tier.Units, Math.Max(1, Tier.Count) * (hScroll + index));
		}

		/// <summary>
		/// Width of the periods from the project's start to the one of its finish.
		/// </summary>
		public float PrintWidth
		{
			get
			{
				int periods = 1;
				while (PeriodStart(periods - hScroll) <= mFile.ProjectHeader.FinishDate)
					periods++;
				return periods * PeriodWidth;
			}
		}

		/// <summary>
		/// Work of the row between the two dates.
		/// </summary>
		public TimeSpan GetWork(TRow row, DateTime from, DateTime to)
		{
			ResourceAssignment assignment = row.Tag2 as ResourceAssignment;
			if (assignment != null)
				return GetWork(assignment, from, to);
			TimeSpan sum = TimeSpan.Zero;
			foreach (TRow child in row.Children)
				sum += GetWork(child, from, to);
			return sum;
		}

		static TimeSpan GetWork(ResourceAssignment assignment, DateTime from, DateTime to)
		{
			DateTime start = assignment.Start.Date > from ? assignment.Start.Date : from;
			DateTime finish = assignment.Finish.Date < to ? assignment.Finish.Date : to;
			if (finish <= start || (assignment.Resource != null && !assignment.Resource.IsWork()))
				return TimeSpan.Zero;
			MPXCalendar calendar = assignment.Calendar ?? (assignment.Resource != null ? assignment.Resource.GetCalendar() : assignment.ParentFile.GetProjectCalendar());
			TimeSpan working = calendar.getTimeSpan(start, finish, true);
			return TimeSpan.FromTicks((long)(working.Ticks * assignment.Units.Percent / 100m));
		}

		/// <summary>
		/// The text of a period cell: the work in hours, blank when there is none.
		/// </summary>
		public string GetText(TRow row, DateTime from, DateTime to)
		{
			TimeSpan work = GetWork(row, from, to);
			if (work <= TimeSpan.Zero)
				return string.Empty;
			return Math.Round(work.TotalHours, 2).ToString(CultureInfo.CurrentCulture) + "h";
		}

		/// <summary>
		/// Paints the period cells of the visible rows, aligned with the grid's rows.
		/// </summary>
		public void Draw(Graphics g)
		{
			if (mTimescale == null)
				return;
			DrawPart(g, 0, 0, g.Clip.Width, g.Clip.Height, Math.Max(0, m_Grid.vScrollBar_Value), int.MaxValue);
		}

		/// <summary>
		/// Prints the timescale over the period cells of the rows from firstRow up to endRow, from the
		/// x of shift after the project's start on, clipped to the page's part.
		/// </summary>
		internal void Print(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, float shift)
		{
			shift -= hScroll * PeriodWidth;
			g.Save();
			g.SetClip(new AlveTra.RectangleF(ox, oy, width, height));
			mHeader?.DrawAt(g, ox, oy, width, true, shift);
			DrawPart(g, ox, oy + m_Grid.TColumns.Height, width, height - m_Grid.TColumns.Height, firstRow, endRow, shift);
			g.Restore();
		}

		/// <summary>
		/// Paints the period cells of the visible rows from firstRow up to (not including) endRow,
		/// from (ox, oy), from the x of shift after the first period shown on.
		/// </summary>
		internal void DrawPart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, float shift = 0)
		{
			StringFormat format = new StringFormat { Alignment = StringAlignment.Far };
			float periodWidth = PeriodWidth;
			float y = oy;
			for (int i = firstRow; i < m_Grid.TRows.Count && i < endRow && y < oy + height; i++)
			{
				TRow row = m_Grid.TRows[i];
				if (!row.Visible)
					continue;
				for (int c = (int)Math.Floor(shift / periodWidth); c * periodWidth - shift < width; c++)
				{
					AlveTra.RectangleF cell = new AlveTra.RectangleF(ox + c * periodWidth - shift, y, periodWidth, row.Height);
					g.DrawRectangle(LinePen, cell);
					string text = GetText(row, PeriodStart(c), PeriodStart(c + 1));
					if (text.Length > 0)
						g.DrawString(text, ValueFont, TextBrush, cell, format);
				}
				y += row.Height;
			}
		}
	}
}
