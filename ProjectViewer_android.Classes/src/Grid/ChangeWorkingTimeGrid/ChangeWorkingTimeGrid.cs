/*
 * Shows a calendar's exceptions as a fixed-height, three-column list: a header row of localized
 * names above a RecyclerView whose rows come from Items. The editing constructor fills Items from
 * the calendar before it builds the views, so the row adapter captures a list that is already
 * filled. Touches on the grid and on each row arrive at OnTouch. OnTouch flags double taps and
 * forwards the event to every row holder still reachable through its weak reference. Destroy
 * releases the list's layout manager, adapter and view.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using AndroidX.RecyclerView.Widget;
using static Android.Widget.TextView;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime;

namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
	public class ChangeWorkingTimeGrid : LinearLayout, View.IOnTouchListener
	{
		public RecyclerView mGridRecyclerView;
		public int SelectedIndex { get; set; } = -1;
		public RecyclerView.Adapter mGridAdapter;
		public RecyclerView.LayoutManager mGridLayoutManager;

		protected LinearLayout mHeaderWrapper;
		protected Context mContext;

		public float[] mColumnWidths;

		public string[] ColumnNames => new string[] { (AppActivity.Internationalize("kCalendar_Name")), (AppActivity.Internationalize("kCalendar_Start")), (AppActivity.Internationalize("kCalendar_Finish")) };

		public GridItems Items;

		/// <summary>
		/// Weak references let recycled holders be collected. Dead entries stay in the set and
		/// OnTouch skips them.
		/// </summary>
		private readonly HashSet<WeakReference<ChangeWorkingTimeGridRowViewHolder>> viewHolders = new HashSet<WeakReference<ChangeWorkingTimeGridRowViewHolder>>();

		public event ChangedEventHandler ExceptionsChanged;

		public event ChangedEventHandler DeleteByDelKeyPress;

		public event ChangedEventHandler SelectedCellChange;

		public ChangeWorkingTimeGrid(Context context) : this(context, null)
		{
		}

		public ChangeWorkingTimeGrid(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public ChangeWorkingTimeGrid(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			mContext = context;
		}

		/// <summary>
		/// The order matters: InitializeCellValues reads isEditable and the calendar, and
		/// CreateGrid reads Items and mColumnWidths when it builds the adapter and the header.
		/// </summary>
		public ChangeWorkingTimeGrid(Context context, MPXCalendar calendar, ChangeWorkingTimeDialog dialog, bool isEditable, float[] widths) : base(context)
		{
			mContext = context;
			mColumnWidths = widths;
			_mParentDialog = dialog;
			_mCalendar = calendar;
			this.isEditable = isEditable;

			InitializeCellValues(_mCalendar);

			CreateGrid();

			Clickable = true;
			Focusable = true;
			FocusableInTouchMode = true;
		}

		public void CallExceptionEvent()
		{
			ExceptionsChanged(this);
		}

		public void CallSelectCellEvent()
		{
			SelectedCellChange(this);
		}

		public ChangeWorkingTimeGridRowAdapter CreateRowAdapter()
		{
			return new ChangeWorkingTimeGridRowAdapter(this, Context, Items, mColumnWidths);
		}

		/// <summary>
		/// Number of blank rows added after the data rows. As a field initializer it already holds
		/// 5 when the constructor calls InitializeCellValues.
		/// </summary>
		public int emptyLines = 5;

		public void InitializeCellValues(MPXCalendar calendar)
		{

			if (Items == null)
			{
				Items = new InfoItems();
			}
			else
			{
				// Items is emptied in place rather than replaced because the adapter holds the
				// same list reference. Removing from the end keeps each remaining index valid.
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					Items.RemoveAt(i);
				}
			}
			if (isEditable)
			{
				_mCalendar = calendar;
				// Editable mode lists one row per calendar exception. For example, two exceptions
				// plus the five blank rows give seven rows.
				foreach (MPXCalendarException exception in calendar.Exceptions)
				{
					InfoItem item = new InfoItem(exception);
					Items.Add(item);
				}
			}
			else
			{
				// Read-only mode shows a single placeholder row with the localized default and
				// not-available texts instead of the exceptions.
				string defaultString = "[" + AppActivity.Internationalize("kDefault") + "]";
				string dateNA = AppActivity.Internationalize("kDate_NotAvailable");
				Items.Add(new InfoItem(new string[] { defaultString, dateNA, dateNA }));
			}

			for (int i = 0; i < emptyLines; i++)
			{
				Items.Add(new InfoItem());
			}
		}

		private void Init()
		{
			LayoutInflater.From(global::Android.App.Application.Context).Inflate(Resource.Layout.ChangeWorkingTimeGrid, this, true);

			SetOnTouchListener(this);
			// The grid fills the parent's width and has a fixed height of 240 dp.
			LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, Convertor.DpToPx(240));

			mGridRecyclerView = FindViewById<RecyclerView>(Resource.Id.gridListView);
			mGridRecyclerView.HasFixedSize = true;
			mGridAdapter = CreateRowAdapter();
			mGridRecyclerView.SetAdapter(mGridAdapter);
			mGridLayoutManager = new LinearLayoutManager(mContext);
			mGridRecyclerView.SetLayoutManager(mGridLayoutManager);
			mGridRecyclerView.AddItemDecoration(new RecyclerBorderItemDecoration(mContext));

			mHeaderWrapper = FindViewById<LinearLayout>(Resource.Id.gridHeader);

			// These no-op handlers keep each event non-null, so CallExceptionEvent and
			// CallSelectCellEvent can invoke the events directly without a null check.
			ExceptionsChanged += (sender) =>
			{
			};

			SelectedCellChange += (sender) =>
			{
			};

			DeleteByDelKeyPress += (sender) =>
			{
			};
		}

		private void MakeHeader()
		{
			mHeaderWrapper.Clickable = true;
			mHeaderWrapper.Focusable = true;
			mHeaderWrapper.FocusableInTouchMode = true;
			mHeaderWrapper.Click += (a, b) =>
			{
			};
			// Clearing first lets MakeHeader run again without duplicating the header cells.
			mHeaderWrapper.RemoveAllViews();

			for (int i = 0; i < ColumnNames.Length; i++)
			{
				TextView cell = new TextView(mContext);
				// A zero width with a weight sizes the columns in proportion to mColumnWidths, so
				// weights 2, 1, 1 give a half, a quarter and a quarter. The array needs at least
				// as many entries as ColumnNames.
				cell.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, mColumnWidths[i]);
				((LinearLayout.LayoutParams)cell.LayoutParameters).SetMargins(Convertor.DpToPx(2), 0, 0, 0);
				cell.SetBackgroundColor(Color.White);
				cell.Text = ColumnNames[i];
				cell.Gravity = GravityFlags.CenterVertical;
				mHeaderWrapper.AddView(cell);
			}
		}

		/// <summary>
		/// Init must run before MakeHeader, because MakeHeader uses the header wrapper that Init
		/// looks up.
		/// </summary>
		public void CreateGrid()
		{
			Init();
			MakeHeader();
		}

		public void Destroy()
		{
			// Each reference is disposed and then set to null, so a second call does nothing.
			if (mGridLayoutManager != null)
			{
				mGridLayoutManager.Dispose();
				mGridLayoutManager = null;
			}
			if (mGridAdapter != null)
			{
				mGridAdapter.Dispose();
				mGridAdapter = null;
			}
			if (mGridRecyclerView != null)
			{
				mGridRecyclerView.Dispose();
				mGridRecyclerView = null;
			}
		}

		public void RegisterViewHolder(ChangeWorkingTimeGridRowViewHolder vh)
		{
			viewHolders.Add(new WeakReference<ChangeWorkingTimeGridRowViewHolder>(vh));
		}

		/// <summary>
		/// Event when a touch event occurs on this list.
		/// </summary>
		/// <param name="v">The view that the event was called on.</param>
		/// <param name="e">The event that was triggered.</param>
		/// <returns>True if the event was handled.</returns>
		public bool OnTouch(View v, MotionEvent e)
		{
			// A touch within 250 ms of the previous one counts as a double tap. timeFirstTap
			// starts at construction time, so even the first touch can qualify.
			if ((DateTime.Now - timeFirstTap).TotalMilliseconds <= 250)
			{
				IsDoubleTap = true;
			}

			// Every live holder receives the event, not only the touched row, and can read
			// IsDoubleTap while it is set.
			foreach (var wr in viewHolders)
			{
				if (wr.TryGetTarget(out ChangeWorkingTimeGridRowViewHolder vh))
				{
					vh.OnTouch(e);
				}
			}

			// The flag holds only during dispatch. Returning false leaves the touch unconsumed, so
			// normal click handling still runs.
			IsDoubleTap = false;
			timeFirstTap = System.DateTime.Now;
			return false;
		}

		public bool IsDoubleTap { get; set; }
		DateTime timeFirstTap = DateTime.Now;

		public MPXCalendar _mCalendar;
		public ChangeWorkingTimeDialog _mParentDialog;
		public bool isEditable;
	}



}
