/*
 * TimescaleView draws the timescale header of the active project view and lets the user drag it
 * sideways; a double tap opens the timescale dialog through TimescaleViewGestureListener. Populate
 * must run first: it reads the active file and view, aligns the first and last bottom-tier dates,
 * and derives the unit width, column count and total map width. A drag either moves TopLeftX in
 * whole units, shifting Start and mirroring to ViewToScroll, or, when Initialize supplied a scroll
 * bar, changes that scroll bar's value instead. OnDraw draws the external header given to
 * Initialize if there is one, else its own header set to Start.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using Velvario.Web;
using AlveTra.Gantt_Chart;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.Utils;
using ProjectViewer_android.Classes.AndroidHelper;
using Size = AlveTra.PseudoDrawing.Size;

namespace ProjectViewer_android.Classes.Views.ImageViews
{
	/// <summary>
	/// Reads the active file's timescale settings once, at construction, and hands that snapshot to
	/// the timescale dialog on double tap.
	/// </summary>
	public class TimescaleViewGestureListener : GestureDetector.SimpleOnGestureListener
	{
		private Context context;
		private MPPFile mFile;
		private DateTime mEarliestStart;
		private DateTime mProjectFinish;
		private MPPDatePattern mDatePattern;
		private Timescale mTimescale;
		private ViewData mView;
		private ArrayList mCalendars;
		private int mProjectCalendar;
		private DateTime mDate;
		private byte mTabToStart;

		public TimescaleViewGestureListener(Context context)
		{
			this.context = context;
			Init();
		}

		private void Init()
		{
			mFile = AppActivity.MPPFile;
			mView = mFile.ActiveViewData;
			mEarliestStart = mFile.EarliestStart;
			mProjectFinish = mFile.ProjectHeader.FinishDate;
			mDatePattern = mFile.DatePattern;
			mTimescale = mView.Timescale;
			mCalendars = mFile.BaseCalendars;
			mProjectCalendar = mFile.GetProjectCalendar().UniqueID;
			mTabToStart = 2;
			// Uses the same alignment call as TimescaleView.Populate, so the dialog gets the same
			// first date the view starts drawing from.
			mDate = Utils.GanttUnit.SetStartCount(mEarliestStart, mTimescale.BottomTier.Units,
				mTimescale.BottomYearStartMonth, mTimescale.WeekStart, mTimescale.BottomTier.Count);
		}

		public override bool OnDoubleTap(MotionEvent e)
		{
			TimescaleDialog.ShowDialog(mView, mTimescale, mCalendars, mProjectCalendar, mDate, mEarliestStart, mProjectFinish, mDatePattern, mTabToStart,
				mFile, context);
			return true;
		}

		/// <summary>
		/// Returning true makes the detector report Down as handled, so TimescaleView.OnTouchEvent
		/// returns true for it and keeps receiving the Move and Up events of that gesture.
		/// </summary>
		public override bool OnDown(MotionEvent e)
		{
			return true;
		}
	}

	public class TimescaleView : View
	{
		private GestureDetector gestureDetector;
		private bool gestureOn;
		private DateTime mFinish;
		private float scale = 1;
		private ViewData mView;
		private Timescale mTimescale;
		private MPPFile mFile;
		private DateTime mEarliestStart;
		private DateTime mProjectFinish;
		private MPPDatePattern mDatePattern;

		private DrawHeadBack header;
		private AndroidGraphics graph;
		private int mBSize;
		private int xZoom = 100;
		/// <summary>
		/// -1 makes Populate pass false as the fixed-size flag to GetUnitSize. Any other value is
		/// used as the unit size.
		/// </summary>
		private int mUnitSize = -1;
		/// <summary>
		/// The pixel width of one bottom-tier column: mBSize times Scale.
		/// </summary>
		private float columnWidth;
		private int currentX;
		/// <summary>
		/// The total scrollable width in pixels, columns × columnWidth; it bounds TopLeftX.
		/// </summary>
		private float mapWidth;
		private int distanceXmoved;
		private int columns;
		/// <summary>
		/// The extra columns past the project finish, so a full screen can be shown at the right
		/// edge.
		/// </summary>
		private int additionalColumns;
		private bool forPrint;
		/// <summary>
		/// startXLocation and hScrollValue anchor a drag in scroll-bar mode and are re-based after
		/// each applied step.
		/// </summary>
		private float startXLocation;
		private float hScrollValue;

		public TimescaleView(Context context) : base(context)
		{
			InitView();
		}

		public TimescaleView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			InitView();
		}

		public TimescaleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			InitView();
		}

		private void InitView()
		{
			// graph is created before Scale is copied to it. The Scale setter only updates graph
			// once it exists.
			graph = new AndroidGraphics();
			graph.scale = Scale;
		}

		/// <summary>
		/// These are set by Initialize. A non-null _header replaces the view's own header in
		/// OnDraw, and a non-null _hScrollBar switches dragging to scroll-bar mode.
		/// </summary>
		private PanelDB _panelHeader;
		private Control _panelTasks;
		private DrawHeader _header;
		private HScrollBarAdv _hScrollBar;

		/// <summary>
		/// The pixel offset of the left edge within the map, kept by the touch handler between 0
		/// and the right limit computed there.
		/// </summary>
		public float TopLeftX { get; set; }

		/// <summary>
		/// Each assignment builds a new GestureDetector with a new listener, so the listener
		/// re-reads the active view's timescale.
		/// </summary>
		public bool GestureOn
		{
			get => gestureOn;
			set
			{
				gestureOn = true;
				gestureDetector = new GestureDetector(Context,
					new TimescaleViewGestureListener(Context));

				if (!gestureOn && gestureDetector != null)
				{
					gestureDetector.Dispose();
					gestureDetector = null;
				}
			}
		}

		/// <summary>
		/// Receives TopLeftX and a redraw whenever a drag without a scroll bar actually moves the
		/// timescale.
		/// </summary>
		public IViewWithTimescale ViewToScroll { get; set; }

		/// <summary>
		/// Wires the external header, task panel and scroll bar, then sizes the task panel. When
		/// the forPrint argument is false, it also redraws on header invalidation and turns
		/// gestures on.
		/// </summary>
		public void Initialize(PanelDB panelHeader, Control panelTasks, DrawHeader header, HScrollBarAdv hScrollBar,
			bool forPrint = false)
		{
			this.forPrint = false;
			_panelHeader = panelHeader;
			_panelTasks = panelTasks;
			_header = header;
			_hScrollBar = hScrollBar;
			Resize();
			if (!forPrint)
			{
				_panelHeader.OnInvalidate = () => { Invalidate(); };
				GestureOn = true;
			}
		}

		/// <summary>
		/// columnWidth and mapWidth are derived from Scale only in Populate, so changing Scale
		/// alone does not change the scroll range.
		/// </summary>
		public float Scale
		{
			get => scale;
			set
			{
				scale = value;
				if (graph != null) graph.scale = scale;
			}
		}

		public DateTime Start { get; set; }

		/// <summary>
		/// The panel gets unscaled units: a 1000-pixel width at Scale 2 becomes 500.
		/// </summary>
		public void Resize()
		{
			if (_panelTasks != null)
				_panelTasks.Size = new Size((int) (Width / Scale), (int) (Height / Scale));
		}

		public DateTime Date { get; set; }

		public void Populate()
		{
			mFile = AppActivity.MPPFile;
			mView = mFile.ActiveViewData;
			mTimescale = mView.Timescale;
			mEarliestStart = mFile.EarliestStart;
			mProjectFinish = mFile.ProjectHeader.FinishDate;
			mDatePattern = mFile.DatePattern;

			Start = Utils.GanttUnit.SetStartCount(mEarliestStart, mTimescale.BottomTier.Units, mTimescale.BottomYearStartMonth,
				mTimescale.WeekStart, mTimescale.BottomTier.Count);
			mFinish = Utils.GanttUnit.SetFinishCount(Start, mFile.ProjectHeader.FinishDate, mTimescale.BottomTier.Units,
				mTimescale.BottomYearStartMonth, mTimescale.WeekStart, mTimescale.BottomTier.Count);
			// Date keeps the aligned first date because the counting loop below advances Start.
			Date = Start;

			header = new DrawHeader(mView, mTimescale, Date, mEarliestStart, mProjectFinish, mDatePattern, null);
			mBSize = (int) Utils.GanttUnit.GetUnitSize(mTimescale, mDatePattern, xZoom,
				!(mUnitSize == -1), mUnitSize);

			columnWidth = mBSize * Scale;
			columns = 0;
			if (mTimescale.BottomTier.Units == UnitsTypes.Minutes ||
			    mTimescale.BottomTier.Units == UnitsTypes.Hours ||
			    mTimescale.BottomTier.Units == UnitsTypes.Days ||
			    mTimescale.BottomTier.Units == UnitsTypes.Weeks)
			{
				// Adding one day makes the finish day itself part of the counted span.
				var timeSpan = mFinish.AddDays(1).Subtract(Start);

				// Rounding up turns a partial unit into a whole column. For example, 3.4 units
				// gives 4 columns.
				columns = (int) Java.Lang.Math.Ceil(global::Velvario.Web.Utils.GetUnitsInTimeSpan(timeSpan,
					mTimescale.BottomTier.Units, mTimescale.BottomTier.Count));

				// DayOfWeek counts from Sunday, so a Friday start (5) and a Tuesday finish (2) add
				// one column for the extra week the span touches.
				if (Start.DayOfWeek > mFinish.DayOfWeek && mTimescale.BottomTier.Units == UnitsTypes.Weeks)
					columns++;
			}

			else
			{
				// For longer units, this counts steps from Start while it is not past mFinish.
				// With one-month steps, Jan 1 to Mar 15 gives 3 columns.
				while (DateTime.Compare(Start, mFinish) <= 0)
				{
					columns++;

					Start = global::Velvario.Web.Utils.AddUnit(Start, mTimescale.BottomTier.Units, mTimescale.BottomTier.Count);
				}

				Start = Date;
			}
			// Uses the larger screen side so the padding covers either orientation. Example: 1920
			// / 60 = 32, plus 2 gives 34 extra columns.
			additionalColumns = (int) (Java.Lang.Math.Max(Resources.DisplayMetrics.WidthPixels,
				                           Resources.DisplayMetrics.HeightPixels) / columnWidth) + 2;

			columns += additionalColumns;

			// Repopulating always returns the view to its leftmost position.
			currentX = 0;
			TopLeftX = 0;
			distanceXmoved = 0;
			mapWidth = columns * columnWidth;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			// Masking removes the pointer-index bits so multi-touch actions compare as their base
			// action.
			var action = e.Action & MotionEventActions.Mask;

			switch (action)
			{
				// Down records where the drag starts and, in scroll-bar mode, the scroll value to
				// offset from.
				case MotionEventActions.Down:
					currentX = (int) e.GetX();
					if (_hScrollBar != null)
					{
						hScrollValue = _hScrollBar.Value;
						startXLocation = e.GetX();
					}

					break;
			}

			// The gesture detector sees every event first. The Down and double-tap events it
			// handles end processing here.
			if (GestureOn && gestureDetector.OnTouchEvent(e))
				return true;

			if (_hScrollBar == null)
				switch (action)
				{
					// Lifting the finger discards any partial drag that has not yet reached a full
					// unit.
					case MotionEventActions.Up:
						cumulatedXScroll = 0;
						break;

					case MotionEventActions.Move:
						// The distance is positive when the finger moves left, which scrolls
						// toward later dates.
						distanceXmoved = currentX - (int) e.GetX();

						currentX = (int) e.GetX();

						// A change of direction restarts the accumulated distance, so a reversal
						// acts at once. Example: 30 accumulated followed by -5 becomes -5.
						if (cumulatedXScroll >= 0 && distanceXmoved < 0)
							cumulatedXScroll = distanceXmoved;
						else if (cumulatedXScroll < 0 && distanceXmoved > 0)
							cumulatedXScroll = distanceXmoved;
						else cumulatedXScroll += distanceXmoved;

						var oldScrollLocation = TopLeftX;

						// Each 50 accumulated pixels moves one unit, and the remainder is dropped.
						// Example: 120 moves 2 units.
						if ((int) cumulatedXScroll / 50 != 0)
						{
							unitsMoved = (int) (cumulatedXScroll / 50);
							cumulatedXScroll = 0;
							// The right limit keeps the last partial column fully in view and
							// lands on a column boundary. Example: with mapWidth 3000, columnWidth
							// 60 and Width 1000, the limit is 3000 − 20 − 1000 = 1980, which is 33
							// columns.
							if (TopLeftX + unitsMoved * mBSize * Scale < 0)
								TopLeftX = 0;
							else if (TopLeftX + unitsMoved * mBSize * Scale >
							         mapWidth - (columnWidth - Width % columnWidth) - Width)
								TopLeftX = mapWidth - (columnWidth - Width % columnWidth) - Width;
							else TopLeftX += unitsMoved * (mBSize * Scale);

							// The unit count is recomputed from the clamped movement so Start
							// shifts exactly as far as TopLeftX did. Example: a drag of -2 units
							// at TopLeftX 0 stays at 0 and moves Start by 0.
							unitsMoved = (int) ((TopLeftX - oldScrollLocation) / (mBSize * Scale));

							ChangeStart(unitsMoved);
						}

						// Redrawing, and syncing ViewToScroll, happens only when the position
						// actually changed.
						if (oldScrollLocation != TopLeftX)
						{
							if (ViewToScroll != null)
							{
								ViewToScroll.SetTopLeftX(TopLeftX);
								ViewToScroll.InvalidateView();
							}

							Invalidate();
						}

						break;
				}
			else
			{
				if (e.Action == MotionEventActions.Move)
				{
					// Each 20 pixels of drag, divided by Scale, is one scroll unit. Example: a
					// 100-pixel drag at Scale 2 adds 2.5.
					float moveX = startXLocation - e.GetX();
					var newValue = (float) (hScrollValue + moveX / 20 / Scale);

					if (newValue < _hScrollBar.Minimum) newValue = _hScrollBar.Minimum;

					if (newValue >= _hScrollBar.Maximum) newValue = _hScrollBar.Maximum;

					// A step is applied only once it reaches a whole unit. The anchors then move
					// to the current point and fractional value, so small moves keep adding up.
					if (Math.Abs(_hScrollBar.Value - newValue) >= 1)
					{
						_hScrollBar.RaiseEvents = true;
						_hScrollBar.Value = (int) newValue;
						startXLocation = e.GetX();
						hScrollValue = newValue;
					}
				}
			}

			return base.OnTouchEvent(e);
		}

		/// <summary>
		/// The signed drag distance since the last whole-unit step.
		/// </summary>
		private float cumulatedXScroll;
		private int unitsMoved;

		protected override void OnDraw(Canvas canvas)
		{
			// graph is bound to this canvas only while drawing and is unbound at the end. Every
			// clip covers the whole view.
			graph.Canvas = canvas;
			graph.Clip = new AlveTra.Rectangle(0, 0, Width, Height);
			graph.VisibleClipBounds = new AlveTra.Rectangle(0, 0, Width, Height);
			graph.ClipBounds = new AlveTra.Rectangle(0, 0, Width, Height);
			if (_header != null)
			{
				_header.Draw(graph, true);
			}
			else
			{
				// The view's own header exists only after Populate. It is reset to Start so it
				// draws from the date reached by dragging.
				header.SetDate(Start);
				header.Draw(graph, true);
			}

			graph.Canvas = null;
		}

		/// <summary>
		/// A negative count moves Start earlier. This needs mTimescale, which Populate sets.
		/// </summary>
		public void ChangeStart(int units)
		{
			Start = Utils.GanttUnit.AddUnit(Start, mTimescale.BottomTier.Units, units);
		}

		protected override void Dispose(bool disposing)
		{
			graph.Dispose();
			graph = null;
			base.Dispose(disposing);
		}
	}
}
