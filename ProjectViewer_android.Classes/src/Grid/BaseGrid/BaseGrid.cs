/*
 * Abstract scrollable grid with a header row of column names over a RecyclerView of rows. The
 * data-driven constructor stores the column weights and asks the subclass for a dataset.
 * CreateGrid then inflates the grid layout, creates the subclass's row adapter, hands the
 * RecyclerView and adapter to the dataset and builds the header. The grid is the touch listener of
 * itself and of every row, and it forwards each event to all registered view holders that are
 * still alive. Destroy disposes the Android objects Init created.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using ValdeTra.Mpp;

using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Text.Format;
using Android.Text;
using Android.Graphics;
using Android.App;

using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Report;
using System.Linq;

namespace ProjectViewer_android.Classes.Grid.BaseGrid
{
    /// <summary>
    /// Grid used by <see cref="TaskUsageFragment"/> and <see cref="ResourceUsageFragment"/>
    /// </summary>
    public abstract class BaseGrid : LinearLayout, View.IOnTouchListener
    {
        protected int emptyLines = 3;

        protected RecyclerView mGridRecyclerView;
        protected RecyclerView.Adapter mGridAdapter;
        protected RecyclerView.LayoutManager mGridLayoutManager;
        protected LinearLayout mHeaderWrapper;

        /// <summary>
        /// Weak references, so registering here does not keep recycled holders alive; entries whose
        /// target is gone are skipped in OnTouch.
        /// </summary>
        private readonly HashSet<WeakReference<BaseRowViewHolder>> viewHolders = new HashSet<WeakReference<BaseRowViewHolder>>();

        public abstract string[] ColumnNames { get; }

        /// <summary>
        /// Relative weights, one per column; MakeHeader indexes this array by column, so it needs
        /// at least as many entries as ColumnNames.
        /// </summary>
        public float[] mColumnWidths;

        public BaseDataset mDataset;

        protected Context mContext;

        // copy-paste from https://developer.android.com/guide/topics/ui/custom-components
        // this allows for building from xml resources
        public BaseGrid(Context context) : this(context, null) { }
        public BaseGrid(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public BaseGrid(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            mContext = context;
        }

        /// <summary>
        /// CreateDataset is a virtual call made from this base constructor, so the override runs
        /// before the subclass's constructor body; the widths must be stored first because
        /// CreateGrid reads them.
        /// </summary>
        public BaseGrid(Context context, ValdeTra.Mpp.Task task, float[] widths) : base(context)
        {
            mContext = context;
            mColumnWidths = widths;
            mDataset = CreateDataset(task);
            CreateGrid();

            Clickable = true;
            Focusable = true;
            FocusableInTouchMode = true;
        }

        private void Init()
        {
            // Inflates the grid layout into this view; mDataset must already exist, since it
            // receives the RecyclerView and adapter further down.
            LayoutInflater.From(Android.App.Application.Context).Inflate(Resource.Layout.grid, this, attachToRoot: true);
            SetOnTouchListener(this);

            // Full width (-1 is match-parent) and a fixed height of 240 dp.
            LayoutParameters = new ViewGroup.LayoutParams(-1, Convertor.DpToPx(240));

            mGridRecyclerView = FindViewById<RecyclerView>(Resource.Id.gridRecyclerView);
            mGridRecyclerView.HasFixedSize = true;
            mGridAdapter = CreateRowAdapter();  
            mGridRecyclerView.SetAdapter(mGridAdapter);
            mDataset.RecyclerView = mGridRecyclerView;
            mDataset.Adapter = mGridAdapter;

            mGridLayoutManager = new LinearLayoutManager(mContext);
            mGridRecyclerView.SetLayoutManager(mGridLayoutManager);

            mGridRecyclerView.AddItemDecoration(new RecyclerBorderItemDecoration(mContext));

            mHeaderWrapper = FindViewById<LinearLayout>(Resource.Id.headerWrapper);
        }
        /// <summary>
        /// Each header gets zero width and weight mColumnWidths[i], so the space is shared by
        /// weight: weights {1, 2, 1} give a quarter, a half and a quarter of the room left after
        /// the 2 dp left margins. Old headers are removed first, so a second call does not
        /// duplicate them.
        /// </summary>
        private void MakeHeader()
        {
            mHeaderWrapper.RemoveAllViews();
            for (int i = 0; i < ColumnNames.Length; i++)
            {
                TextView header = new TextView(mContext)
                {
                    LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, mColumnWidths[i])
                };
                ((LinearLayout.LayoutParams)header.LayoutParameters).SetMargins(Convertor.DpToPx(2), 0, 0, 0);
                header.SetBackgroundColor(Android.Graphics.Color.White);
                header.Text = ColumnNames[i];
                header.Gravity = GravityFlags.CenterVertical;
                mHeaderWrapper.AddView(header);
            }
        }

        public void CreateGrid()
        {
            Init();
            MakeHeader();
        }

        public abstract BaseDataset CreateDataset(ValdeTra.Mpp.Task task);
        public abstract BaseRowAdapter CreateRowAdapter();

        /// <summary>
        /// Disposes and nulls the layout manager, adapter and RecyclerView; because of the null
        /// checks a second call does nothing.
        /// </summary>
        public void Destroy()
        {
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

        public void RegisterViewHolder(BaseRowViewHolder vh)
        {
            viewHolders.Add(new WeakReference<BaseRowViewHolder>(vh));
        }
        /// <summary>
        /// Returns false so the event is not consumed and the touched view still handles it.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            foreach (var vhRef in viewHolders)
                if (vhRef.TryGetTarget(out var vh))
                    vh.OnTouch(e);

            return false;
        }

        public string GetSaveString()
        {
            return mDataset.GetSaveString();
        }
    }
}
