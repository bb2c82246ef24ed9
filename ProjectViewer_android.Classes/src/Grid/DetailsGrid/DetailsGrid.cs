using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid;

namespace ProjectViewer_android.Classes.Grid.DetailsGrid
{
    /* This class creates a details grid as a wrapper for a recycle view and a adapter */
    public class DetailsGrid : LinearLayout, View.IOnTouchListener
    {
        /// <summary>
        /// The sizes of all columns in the grid
        /// </summary>
        public float[] mColumnWidths;

        /// <summary>
        /// The data for all rows in the grid
        /// </summary>
        public GridItems Items;

        /* The object containing all system information */
        public RecyclerView mGridRecyclerView;
        /// <summary>
        /// Set in Init and cleared in Destroy, so these are null after the grid is destroyed.
        /// </summary>
        public RecyclerView.Adapter mGridAdapter;
        public RecyclerView.LayoutManager mGridLayoutManager;

        protected LinearLayout mHeaderWrapper;
        protected Context mContext;

        /* The number of empty lines to add in */
        public int emptyLines = 0;
        /// <summary>
        /// The number of rows that hold real data, counted before blank filler rows are added.
        /// </summary>
        public int rowsFilled;

        public string[] ColumnNames
        {
            get
            {
                // The header labels drop their trailing colons because the localized strings are
                // written for form labels.
                return new string[] { AppActivity.Internationalize("kFRMPrint_From").Replace(":", ""),
                                      AppActivity.Internationalize("kFRMPrint_To").Replace(":", "")};
            }
        }

        /// <summary>
        /// Whether the data in the grid iss editable
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// The callback that gets triggered when the grid data is updated. The data will be returned in a string representation
        /// </summary>
        public Action<int, int, string> UpdateData { get; set; }

        /* Contains a list of rows in the grid */
        private readonly HashSet<WeakReference<DetailsGridRowViewHolder>> viewHolders = new HashSet<WeakReference<DetailsGridRowViewHolder>>();
        
        /// <summary>
        /// The index of the currently selected row in the grid
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        #region Constructors

        public DetailsGrid(Context context) : base(context)
        {

        }

        public DetailsGrid(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {

        }

        public DetailsGrid(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            mContext = context;
        }

        /// <summary>
        /// Only this constructor builds data and views. The other constructors leave the grid
        /// without rows or a header.
        /// </summary>
        public DetailsGrid(Context context, float[] widths, Func<string, InfoItems> createData) : base(context)
        {
            mContext = context;
            mColumnWidths = widths;
            CreateData(createData);
            CreateGrid();
            Clickable = true;
            Focusable = true;
            FocusableInTouchMode = true;
        }

        #endregion
        #region Functions

        /// <summary>
        /// Creates all the elements used in the wrapper
        /// </summary>
        void Init()
        {
            LayoutInflater.From(global::Android.App.Application.Context).Inflate(Resource.Layout.DetailsGrid, this, true);

            // Set up on touch event, so that all sub-elements can be triggered
            SetOnTouchListener(this);

            // The grid fills the parent's width (-1 is MATCH_PARENT) and has a fixed height of
            // 240dp.
            LayoutParameters = new ViewGroup.LayoutParams(-1, Convertor.DpToPx(240));

            mGridRecyclerView = FindViewById<RecyclerView>(Resource.Id.wrap_detailsgrid);
            // This relies on adapter changes never altering the recycler's own size, which holds
            // here because the height is fixed.
            mGridRecyclerView.HasFixedSize = true;

            mGridAdapter = CreateRowAdapter();

            mGridRecyclerView.SetAdapter(mGridAdapter);

            mGridLayoutManager = new LinearLayoutManager(mContext); // Plug in layout manager.
            mGridRecyclerView.SetLayoutManager(mGridLayoutManager);

            // Add a border item decoration (only needed for the data rows).
            mGridRecyclerView.AddItemDecoration(new RecyclerBorderItemDecoration(mContext));

            mHeaderWrapper = FindViewById<LinearLayout>(Resource.Id.detailsgrid_header);
        }

        /// <summary>
        /// Creates the data for the grid
        /// </summary>
        /// <param name="createData">Callback to create info items from</param>
        private void CreateData(Func<string, InfoItems> createData)
        {
            // The data callback receives an empty string. It must return a list, because the count
            // is read straight after.
            Items = createData?.Invoke("");
            rowsFilled = Items.Count;

            // The grid always shows at least three rows; for example, one data row gets two blank
            // rows added.
            if (rowsFilled < 3)
            {
                for (int i = rowsFilled; i < 3; i ++)
                {
                    Items.Add(new InfoItem());
                }
            }

            // Add n number of empty lines to fill the screen
            for (int i = 0; i < emptyLines; i++)
            {
                Items.Add(new InfoItem());
            }

            // Don't make editable by default
            IsEditable = false;
        }

        /// <summary>
        /// Creates the row adapter.
        /// </summary>
        /// <returns>The row adapter.</returns>
        public DetailsGridRowAdapter CreateRowAdapter()
        {
            return new DetailsGridRowAdapter(this, Context, Items, mColumnWidths);
        }

        /// <summary>
        /// Makes the header for the grid.
        /// </summary>
        private void MakeHeader()
        {
            mHeaderWrapper.Clickable = true;
            mHeaderWrapper.Focusable = true;
            mHeaderWrapper.FocusableInTouchMode = true;
            // This empty click handler makes the header take the click without doing anything.
            mHeaderWrapper.Click += (sender, e) =>
            {
            };

            // Clearing first means calling MakeHeader again does not duplicate the columns.
            mHeaderWrapper.RemoveAllViews(); //Sanity check to avoid duplication of rows.

            // Add a text view for each column spec
            for (int i = 0; i < ColumnNames.Length; i++)
            {
                TextView v = new TextView(mContext);
                // The header columns reuse the row column weights so they line up with the cells
                // below. mColumnWidths must have at least as many entries as there are column
                // names.
                v.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, mColumnWidths[i]);
                ((LinearLayout.LayoutParams)(v.LayoutParameters)).SetMargins(Convertor.DpToPx(2), 0, 0, 0);
                v.SetBackgroundColor(Color.White);
                v.Text = ColumnNames[i];
                v.Gravity = GravityFlags.CenterVertical;
                mHeaderWrapper.AddView(v);
            }
        }

        /// <summary>
        /// Init must run first, because MakeHeader needs the header wrapper that Init finds.
        /// </summary>
        public void CreateGrid()
        {
            Init();
            MakeHeader();
        }

        /// <summary>
        /// Destroys the grid
        /// </summary>
        public void Destroy()
        {
            // Each part is disposed and set to null, so calling Destroy twice does nothing the
            // second time.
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

        /// <summary>
        /// Registers a View Holder with the grid
        /// </summary>
        /// <param name="vh">The view holder to register.</param>
        public void RegisterViewHolder(DetailsGridRowViewHolder vh)
        {
            viewHolders.Add(new WeakReference<DetailsGridRowViewHolder>(vh));
        }

        /// <summary>
        /// Called when a touch event is thrown
        /// </summary>
        /// <param name="v">Render context</param>
        /// <param name="e">The event</param>
        /// <returns>Always false, so the event is not consumed.</returns>
        public bool OnTouch(View v, MotionEvent e)
        {
            // Only run if the grid is editable
            if (IsEditable)
            {
                // Trigger each view holder
                foreach(var viewHolderWeakReference in viewHolders)
                {
                    if (viewHolderWeakReference.TryGetTarget(out DetailsGridRowViewHolder viewHolder))
                    {
                        viewHolder.OnTouch(e);
                    }
                }
            }
            // The event is not consumed, so the rows and their children still get normal touch
            // handling.
            return false;
        }

        /// <summary>
        /// Resets users choices on clicking again
        /// </summary>
        public void ResetGrid()
        {
            foreach (var viewHolderWeakReference in viewHolders)
            {
                if (viewHolderWeakReference.TryGetTarget(out DetailsGridRowViewHolder viewHolder))
                {
                    // Both columns return to the not-selected phase, and any open editor is hidden
                    // with its cell background restored.
                    viewHolder.phases[0] = ClickPhase.NotSelected;
                    viewHolder.phases[1] = ClickPhase.NotSelected;

                    if (viewHolder.FromEditText != null)
                    {
                        ((View)viewHolder.FromEditText.Parent).SetBackgroundColor(Color.White);
                        viewHolder.FromEditText.Visibility = ViewStates.Gone;
                    }

                    if (viewHolder.ToEditText != null)
                    {
                        ((View)viewHolder.ToEditText.Parent).SetBackgroundColor(Color.White);
                        viewHolder.ToEditText.Visibility = ViewStates.Gone;
                    }
                        
                    viewHolder.FromTextView.Visibility = ViewStates.Visible;
                    viewHolder.ToTextView.Visibility = ViewStates.Visible;
                }
            }
        }
        #endregion
    }
}
