/*
 * Shows the loaded project file as a vertical list of week rows under a weekday header, with
 * month-jump buttons and pinch zoom applied only when drawing. SetLayout inflates the layout once,
 * finds the child views, labels the header, builds a WeekAdapter and, unless ForPrint is set,
 * wires the click and gesture handlers. Populate localizes the day names and, for interactive
 * views, adds a layout listener; Depopulate disposes the recycler objects that SetLayout creates
 * again. OnInterceptTouchEvent tracks fingers and a drag/zoom mode, OnTouchEvent sends events to a
 * double-tap detector and then to one of two scaling paths, and every path ends in Scale, which
 * DispatchDraw applies. CalendarViewWrapper forwards Populate and Depopulate to the CalendarView
 * inside a view group.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.PVViews;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using static Android.Webkit.WebStorage;
using Task = ValdeTra.Mpp.Task;
using Math = System.Math;
using View = Android.Views.View;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class CalendarView : LinearLayout
    {
        public RecyclerView CalendarRecyclerView { get; set; }
        public WeekAdapter CalendarAdapter { get; set; }
        public RecyclerView.LayoutManager CalendarLayoutManager { get; set; }
        public TextView MonthAndYear { get; set; }
        /// <summary>
        /// Set in SetLayout by casting the project header's week start day number to DayOfWeek,
        /// where 0 is Sunday.
        /// </summary>
        public DayOfWeek StartDayOfWeek { get; set; }      

        LinearLayout mPreviousMonth;
        LinearLayout mNextMonth;
        /// <summary>
        /// One TextView per child of mHeaderWrapper, labelled in SetLayout by offsetting
        /// StartDayOfWeek by the column index.
        /// </summary>
        TextView[] mHeader;
        LinearLayout mHeaderWrapper;
        LinearLayout calendarFullHeader;

        Context mContext;

        /// <summary>
        /// Static, so it is shared by every calendar instance. SetLayout resets it to -1, and
        /// Depopulate resets it too unless RefreshCalendar is set.
        /// </summary>
        public static int SelectedCalendar { get; set; }

        /// <summary>
        /// Pivot for the canvas scale in DispatchDraw; it only changes through Scale.
        /// </summary>
        private float zoomX, zoomY;
        private GestureDetector calendarDoubleTap;
        private ScaleGestureDetector scaleGestureDetector;
        /// <summary>
        /// One-shot flag: when Depopulate finds it true, it keeps SelectedCalendar and clears the
        /// flag.
        /// </summary>
        public static bool RefreshCalendar { get; set; }

        /// <summary>
        /// Stops repeated SetLayout calls from inflating a second copy of the layout into this
        /// view.
        /// </summary>
        private bool inflated;
        /// <summary>
        /// The four points and distances below feed only the manual pinch path for SDK 16 and older
        /// and the pointer tracking in OnInterceptTouchEvent.
        /// </summary>
        private float p1X, p1Y, p2X, p2Y; //Points for scroll and zoom
        private float pXOldDistance, pYOldDistance, pXNewDistance, pYNewDistance; //Distance between two points
        /// <summary>
        /// Counters that delay manual zooming at the start of a gesture; both go back to zero on
        /// the final Up.
        /// </summary>
        private int skipScale, skipFirstZoom;
        private float focusX, focusY;

        /// <summary>
        /// A value of 1 means unzoomed. The manual path clamps it to 1–3, while ScaleListener
        /// clamps it to 1–2.
        /// </summary>
        public float ScaleFactor { get; set; }

        public bool ForPrint { get; set; }

        /// <summary>
        /// Adds the heights of both header layouts plus 1 dp for each. It is only valid after
        /// SetLayout has found both layouts.
        /// </summary>
        public int HeaderHeight { get { return calendarFullHeader.Height + Convertor.DpToPx(1) + mHeaderWrapper.Height + Convertor.DpToPx(1); } }

        public CalendarView(Context context) : this(context, null)
        {
            mContext = context;
        }

        public CalendarView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
            mContext = context;
        }


        /// <summary>
        /// English defaults that GetDayName returns until SetLanguage replaces them with translated
        /// names.
        /// </summary>
        string sunday = "Sunday";
        string monday = "Monday";
        string tuesday = "Tuesday";
        string wednesday = "Wednesday";
        string thursday = "Thursday";
        string friday = "Friday";
        string saturday = "Saturday";
        /// <summary>
        /// Depopulate clears this set.
        /// </summary>
        public HashSet<Task> OverflowTasks = new HashSet<Task>();

        public CalendarView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { mContext = context; }
        public CalendarView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { mContext = Context; }
        /// <summary>
        /// SetLanguage(false) keeps the English names unless the app language is something other
        /// than "En". Print views get no layout listener.
        /// </summary>
        public void Populate()
        {
            SetLanguage(false);
            if (!ForPrint) ViewTreeObserver.AddOnGlobalLayoutListener(new CalendarLayoutListener(this, Context));
        }
        public void SetLayout()
        {
            if (!inflated)
            {
                // Inflates with attachToRoot true, so the layout's views become children of this
                // CalendarView.
                LayoutInflater.From(global::Android.App.Application.Context).Inflate(Resource.Layout.CalendarLayoutLayout, this, true);
                inflated = true;
            }

            MonthAndYear = FindViewById<TextView>(Resource.Id.TextView_MonthYear);
            mPreviousMonth = FindViewById<LinearLayout>(Resource.Id.LinearLayout_prev);
            mNextMonth = FindViewById<LinearLayout>(Resource.Id.LinearLayout_next);
            calendarFullHeader = FindViewById<LinearLayout>(Resource.Id.FullHeader_Layout);
            mHeaderWrapper = FindViewById<LinearLayout>(Resource.Id.Header_Wrapper);
            // The array size follows the wrapper's child count, and every child is cast to
            // TextView.
            mHeader = new TextView[mHeaderWrapper.ChildCount];
            for (int i = 0; i < mHeaderWrapper.ChildCount; i++)
                mHeader[i] = (TextView)mHeaderWrapper.GetChildAt(i);

            // Each SetLayout call starts with no selection and no zoom.
            SelectedCalendar = -1;
            RefreshCalendar = false;
            ScaleFactor = 1f;

            if (!ForPrint)
            {
                // Both detectors exist only for interactive views, and OnTouchEvent uses them.
                calendarDoubleTap = new GestureDetector(mContext, new CalendarGestureListener(this));
                scaleGestureDetector = new ScaleGestureDetector(mContext, new ScaleListener(this));
            }

            CalendarRecyclerView = FindViewById<RecyclerView>(Resource.Id.CalendarRecyclerView);
                                                              // Tells the RecyclerView that adapter changes do not
                                                              // change its own size, so it can skip a full
                                                              // relayout.
                                                              CalendarRecyclerView.HasFixedSize = true;
            CalendarLayoutManager = new LinearLayoutManager(mContext);
            CalendarRecyclerView.SetLayoutManager(CalendarLayoutManager);
            StartDayOfWeek = (DayOfWeek)AppActivity.MPPFile.ProjectHeader.WeekStartDay;

            for (int i = 0; i < mHeader.Length; i++)
            {
                // The header text is read here, so SetLanguage must run first for translated names
                // to show. Example: StartDayOfWeek Monday (1) at index 6 gives (1+6)%7 = 0, so
                // that column reads Sunday.
                mHeader[i].Text = GetDayName(StartDayOfWeek, i);
            }

            CalendarAdapter = new WeekAdapter(this, AppActivity.MPPFile);
            CalendarRecyclerView.SetAdapter(CalendarAdapter);
            
            // Printed output hides the month buttons and leaves them without handlers.
            if (ForPrint)
            {
                mPreviousMonth.Visibility = ViewStates.Gone;
                mNextMonth.Visibility = ViewStates.Gone;
            }
            else
            {
                mPreviousMonth.Click += PreviousMonthClick;
                mNextMonth.Click += NextMonthClick;
            }
        }
        /// <summary>
        /// Disposes and nulls the layout manager, adapter and RecyclerView. The month buttons and
        /// ScrollWeeksBy need them, so SetLayout must run again before they are used.
        /// </summary>
        public void Depopulate()
        {
            OverflowTasks.Clear();
            if (CalendarLayoutManager != null)
            {
                CalendarLayoutManager.Dispose();
                CalendarLayoutManager = null;
            }
            if (CalendarAdapter != null)
            {
                CalendarAdapter.Dispose();
                CalendarAdapter = null;
            }
            if (CalendarRecyclerView != null)
            {
                CalendarRecyclerView.Dispose();
                CalendarRecyclerView = null;
            }

            if (!RefreshCalendar)
            {
                SelectedCalendar = -1;
            }
            else
            {
                RefreshCalendar = false;
            }
        }

        /// <summary>
        /// Scrolls back to the first row of the previous month. A row's month is the month of its
        /// day at index 6, the last column.
        /// </summary>
        private void PreviousMonthClick(object sender, EventArgs args)
        {
            int FirstPosition = ((LinearLayoutManager)CalendarLayoutManager).FindFirstVisibleItemPosition();
            // Does nothing when the top row is row 0 or when no row is visible (-1).
            if (FirstPosition > 0)
            {
                int currentMonth = CalendarAdapter.GetWeekDay(FirstPosition, 6).Month - 1;
                if (currentMonth == 0)
                {
                    currentMonth = 12;
                }

                // Example: if the top row's last day is in March, currentMonth becomes 2
                // (February) and calculatedMonth becomes 1 (January).
                var calculatedMonth = currentMonth - 1;//USED TO FIND THE FIRST DATE OF LAST MONTH
                if (calculatedMonth == 0)
                {
                    calculatedMonth = 12;
                }

                int calculatedFirstPosition = FirstPosition;
                // Walks upward and keeps the earliest row still in currentMonth. It stops at the
                // first row in the month before, so in the example it lands on the first February
                // row.
                for (int i = FirstPosition - 1; i >= 0; i--)
                {
                    if (CalendarAdapter.GetWeekDay(i, 6).Month == calculatedMonth)
                    {
                        break;
                    }
                    else if (CalendarAdapter.GetWeekDay(i, 6).Month == currentMonth)
                    {
                        calculatedFirstPosition = i;
                    }
                }

                // If no earlier row matched, nothing scrolls.
                if (calculatedFirstPosition != FirstPosition)
                {
                    ((LinearLayoutManager)CalendarLayoutManager).ScrollToPosition(calculatedFirstPosition);
                }
            }
        }

        /// <summary>
        /// Scrolls forward to the first row whose last day falls in the next month. For example, a
        /// top row ending in December wraps the target month from 13 to 1.
        /// </summary>
        private void NextMonthClick(object sender, EventArgs args)
        {
            int FirstPosition = ((LinearLayoutManager)CalendarLayoutManager).FindFirstVisibleItemPosition();
            // Nothing happens when the top row is already the last row.
            if (FirstPosition < (CalendarAdapter.ItemCount - 1))
            {
                int currentMonth = CalendarAdapter.GetWeekDay(FirstPosition, 6).Month + 1;
                if (currentMonth == 13)
                {
                    currentMonth = 1;
                }
                int calculatedFirstPosition = FirstPosition;
                for (int i = FirstPosition + 1; i < CalendarAdapter.ItemCount; i++)
                {
                    if (CalendarAdapter.GetWeekDay(i, 6).Month == currentMonth)
                    {
                        calculatedFirstPosition = i;
                        break;
                    }
                }

                if (calculatedFirstPosition != FirstPosition)
                {
                    ((LinearLayoutManager)CalendarLayoutManager).ScrollToPositionWithOffset(calculatedFirstPosition, 0);
                }
            }
        }

        public void ScrollWeeksBy(int weeks)
        {
            int FirstPosition = ((LinearLayoutManager)CalendarLayoutManager).FindFirstVisibleItemPosition();
            // Skips scrolling when no row is visible (-1).
            if (FirstPosition >= 0)
            {
                // Each row is one week, so the target row is offset by the week count and kept
                // within the list.
                int calculatedFirstPosition = Math.Max(0, Math.Min(FirstPosition + weeks, CalendarAdapter.ItemCount - 1));

                if (calculatedFirstPosition != FirstPosition)
                {
                    ((LinearLayoutManager)CalendarLayoutManager).ScrollToPositionWithOffset(calculatedFirstPosition, 0);
                }
            }
        }

        private string GetDayName(DayOfWeek startDayOfWeek, int currentDayOfWeek)
        {
            // The sum wraps modulo 7 into a DayOfWeek; any value not matched above falls to the
            // default, which is Saturday.
            switch ((DayOfWeek)(((int)startDayOfWeek + currentDayOfWeek) % 7))
            {
                case DayOfWeek.Sunday:
                    return sunday;
                case DayOfWeek.Monday:
                    return monday;
                case DayOfWeek.Tuesday:
                    return tuesday;
                case DayOfWeek.Wednesday:
                    return wednesday;
                case DayOfWeek.Thursday:
                    return thursday;
                case DayOfWeek.Friday:
                    return friday;
                default:
                    return saturday;
            }
        }

        public void SetLanguage(bool ByPass)
        {
            // This reduces to ByPass || Language != "En". ByPass forces the translated names to
            // load even for English.
            if (ByPass || (!ByPass && AppActivity.Language != "En"))
            {
                sunday = AppActivity.Internationalize("kDay_Sunday");
                monday = AppActivity.Internationalize("kDay_Monday");
                tuesday = AppActivity.Internationalize("kDay_Tuesday");
                wednesday = AppActivity.Internationalize("kDay_Wednesday");
                thursday = AppActivity.Internationalize("kDay_Thursday");
                friday = AppActivity.Internationalize("kDay_Friday");
                saturday = AppActivity.Internationalize("kDay_Saturday");
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Always tells the base class the layout changed, whatever the changed argument was.
            base.OnLayout(true, l, t, r, b);
        }
        protected override void DispatchDraw(Canvas canvas)
        {
            // Saving and restoring keeps the scale from reaching later drawing. Only drawing is
            // scaled here; this method does not change touch coordinates for child views.
            canvas.Save(SaveFlags.Matrix);
            canvas.Scale(ScaleFactor, ScaleFactor, zoomX, zoomY);
            base.DispatchDraw(canvas);
            canvas.Restore();
        }

        /// <summary>
        /// Returning true takes the gesture away from the list rows. That happens for every Down
        /// while zoomed, and for Move events once a second finger has put the view in ZOOM mode.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    // Stores the first finger's position for the focus point and for the manual
                    // pinch path.
                    p1X = ev.GetX(0);
                    p1Y = ev.GetY(0);
                    if (ScaleFactor != 1f) return true;
                    mode = DRAG;
                    break;

                case MotionEventActions.PointerDown:
                    mode = ZOOM;
                    p2X = ev.GetX(1);
                    p2Y = ev.GetY(1);
                    // The focus is the midpoint of the two fingers. For example, (100,200) and
                    // (300,400) give (200,300).
                    focusX = (p1X + p2X) / 2;
                    focusY = (p1Y + p2Y) / 2;
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.PointerUp:
                    mode = NONE;
                    break;
                case MotionEventActions.Move:
                    if (mode == ZOOM) return true;
                    break;
            }
            return false;
        }
        /// <summary>
        /// Because CalendarGestureListener.OnDown returns true, the double-tap detector reports
        /// every Down as handled. Down events therefore return here before reaching either scaling
        /// path.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent ev)
        {
            if (calendarDoubleTap.OnTouchEvent(ev)) return true;

            // Manual pinch handling for SDK 16 and older; newer versions use ScaleGestureDetector.
            if ((int)Build.VERSION.SdkInt <= 16)
            {
                switch (ev.Action & MotionEventActions.Mask)
                {

                    case MotionEventActions.Move:
                        // skipScale is incremented on every Move before the test, so the first two
                        // Moves are ignored whatever the pointer count.
                        if (skipScale++ >= 2 && ev.PointerCount == 2)
                        {


                            //Calculate the mid for zoom
                            focusX = (p1X + p2X) / 2;
                            focusY = (p1Y + p2Y) / 2;

                            //Calculates the distance between the two points.
                            pXOldDistance = Math.Abs(p1X - p2X);
                            pYOldDistance = Math.Abs(p1Y - p2Y);


                            p1X = ev.GetX(0);
                            p1Y = ev.GetY(0);

                            p2X = ev.GetX(1);
                            p2Y = ev.GetY(1);

                            pXNewDistance = Math.Abs(p1X - p2X);
                            pYNewDistance = Math.Abs(p1Y - p2Y);

                            // The first qualifying pass only stores fresh points, so the next pass
                            // compares two real finger positions.
                            if (skipFirstZoom++ >= 1)//So we skip the first one so we won't get a sudden zoom
                            {
                                float scale;
                                // 0/0 gives NaN when the fingers are level on an axis in both
                                // samples, so the other axis decides. Otherwise the larger ratio
                                // wins: X 100→120 (1.2) and Y 50→55 (1.1) give 1.2.
                                if (float.IsNaN(pYNewDistance / pYOldDistance))
                                {
                                    scale = pXNewDistance / pXOldDistance;
                                }
                                else if (float.IsNaN(pXNewDistance / pXOldDistance))
                                {
                                    scale = pYNewDistance / pYOldDistance;
                                }
                                else
                                {
                                    scale = Math.Max(pXNewDistance / pXOldDistance, pYNewDistance / pYOldDistance);
                                }

                                //Check if the zoom jumps too much (half of zoom power) between them and cancel it
                                if (Math.Abs(1 - scale) <= 0.5f)
                                {
                                    ScaleFactor *= scale;
                                    // Clamped to 1–3 and copied to AppActivity.zoomScale before
                                    // redrawing.
                                    ScaleFactor = Math.Max(1f, Math.Min(ScaleFactor, 3.0f));
                                    AppActivity.zoomScale = ScaleFactor;
                                    Scale(ScaleFactor, focusX, focusY);
                                }
                            }
                        }
                        break;
                    case MotionEventActions.Up:
                        // Only the last finger's Up resets the counters; PointerUp does not.
                        skipScale = 0;
                        skipFirstZoom = 0;
                        break;
                }
            }
            else
            {
                scaleGestureDetector.OnTouchEvent(ev);
            }
            return true;
        }
        /// <summary>
        /// Stores the factor and pivot, then invalidates so DispatchDraw redraws with the new
        /// scale.
        /// </summary>
        public void Scale(float scaleFactor, float x, float y)
        {
            this.ScaleFactor = scaleFactor;
            this.zoomX = x;
            this.zoomY = y;
            Invalidate();
        }

        /// <summary>
        /// Set in OnInterceptTouchEvent: DRAG on the first finger, ZOOM on the second, NONE when a
        /// finger lifts.
        /// </summary>
        static int NONE = 0, DRAG = 1, ZOOM = 2;
        int mode = NONE;
    }

    /// <summary>
    /// A double tap sets the scale back to 1 and redraws. It keeps the last pivot, which has no
    /// effect at scale 1.
    /// </summary>
    public class CalendarGestureListener : GestureDetector.SimpleOnGestureListener
    {
        private CalendarView calendar;

        public CalendarGestureListener(CalendarView sender)
        {
            calendar = sender;
        }

        public override bool OnDoubleTap(MotionEvent e)
        {
            calendar.ScaleFactor = 1f;
            calendar.Invalidate();
            return true;
        }
        /// <summary>
        /// Returning true here makes the detector report every Down as handled, which OnTouchEvent
        /// relies on.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

    }

    /// <summary>
    /// Multiplies the scale by the detector's step factor and clamps it to 1–2. For example, 1.5 ×
    /// 1.6 = 2.4 is stored as 2.
    /// </summary>
    public class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        private CalendarView calendar;
        public ScaleListener(CalendarView calendar)
        {
            this.calendar = calendar;
        }
        public override bool OnScale(ScaleGestureDetector detector)
        {
            calendar.ScaleFactor *= detector.ScaleFactor;
            calendar.ScaleFactor = Math.Max(1f, Math.Min(calendar.ScaleFactor, 2.0f));
            // Zooms around the fingers' focus point as the detector reports it.
            calendar.Scale(calendar.ScaleFactor, detector.FocusX, detector.FocusY);
            return true;
        }
    }

    /// <summary>
    /// Forwards Populate and Depopulate to the CalendarView with id CalendarView inside the view
    /// group given at construction.
    /// </summary>
    class CalendarViewWrapper : PVView
    {
        public CalendarViewWrapper(ViewGroup viewGroup)
        {
            this.viewGroup = viewGroup;
        }

        public override void Depopulate()
        {
            viewGroup.FindViewById<CalendarView>(Resource.Id.CalendarView).Depopulate();
        }


        public override void Populate()
        {
            viewGroup.FindViewById<CalendarView>(Resource.Id.CalendarView).Populate();
        }
    }
}
