/*
 * Shows a table of string rows as a header strip over a scrolling RecyclerView list, all inside a
 * LinearLayout. CreateGrid stores the caller's rows, widths and column names, and appends blank
 * rows to that same list. It then inflates the layout, wires a RowAdapter and a border decoration,
 * and builds the header cells. The header and every row use the same float weights, so column i
 * lines up in all of them. RowViewHolder builds one white cell per width, RowAdapter fills those
 * cells from the row arrays, and RecyclerBorderItemDecoration draws a divider under each visible
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using AndroidX.RecyclerView.Widget;
using static Android.Icu.Text.Transliterator;
using Android.App;
using Android.Graphics;
using Application = Android.App.Application;

namespace ProjectViewer_android.Classes.Grid
{
    class InfoGrid : LinearLayout
    {
        /// <summary>
        /// Number of blank rows that each CreateGrid call appends to the dataset.
        /// </summary>
        int emptyLines = 3; 
        /// <summary>
        /// The layout-inflation constructors only store the context; nothing is shown until
        /// CreateGrid is called.
        /// </summary>
        public InfoGrid(Context context) : this(context, null) { }

        public InfoGrid(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            mContext = context;
        }  
        
        public InfoGrid(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        
        /// <summary>
        /// Builds the whole grid at once. widths needs at least as many entries as names, and every
        /// row array needs at least as many entries as widths.
        /// </summary>
        public InfoGrid(Context context, List<string[]> dataset, List<float> widths, string[] names) : base(context)
        {                    
            mContext = context;
            CreateGrid(dataset, widths, names);
        }
        
        private RecyclerView mGridRecyclerView;

        private RecyclerView.Adapter mGridAdapter;

        private RecyclerView.LayoutManager mGridLayoutManager;

        private LinearLayout mHeaderWrapper;

        private List<float> mColumnWidths;

        private List<string[]> mDataset;

        private string[] mColumnNames;

        private Context mContext;

        /// <summary>
        /// mDataset and mColumnWidths must already be set, because the RowAdapter keeps the same
        /// list and widths references.
        /// </summary>
        private void Init()
        {
            // Passing true attaches the inflated children to this view, so the FindViewById calls
            // below can find them.
            LayoutInflater.From(Application.Context).Inflate(Resource.Layout.InfoGridLayout, this, true);
            mGridRecyclerView = FindViewById<RecyclerView>(Resource.Id.child_grid_recycler);
            mGridRecyclerView.HasFixedSize = true;

            mGridLayoutManager = new LinearLayoutManager(mContext);
            mGridRecyclerView.SetLayoutManager(mGridLayoutManager);
            mGridRecyclerView.AddItemDecoration(new RecyclerBorderItemDecoration(mContext));
            mGridAdapter = new RowAdapter(mContext,mDataset,mColumnWidths);

            mGridRecyclerView.SetAdapter(mGridAdapter);

            mHeaderWrapper = FindViewById<LinearLayout>(Resource.Id.horizontal_layout_wrapper_header);
            
        }
        
        /// <summary>
        /// Appends to the caller's own list rather than a copy; each new array holds columnCount
        /// nulls, which bind as blank cells.
        /// </summary>
        private void AddEmptyLines(int columnCount)  
        {
            for(int i = 0; i < emptyLines; i++){
               mDataset.Add(new string[columnCount]);
            }
            
        }

        private void MakeHeader()
        {
            // Clearing first keeps header cells from piling up if the header is rebuilt.
            mHeaderWrapper.RemoveAllViews();
            for (int i = 0; i < mColumnNames.Length; i++)
            {
                TextView textView = new TextView(mContext);
                // Zero width plus a weight makes the LinearLayout split space by weight, the same
                // way row cells are sized; e.g. weights 1 and 3 give 25% and 75%.
                textView.LayoutParameters = new LayoutParams(0, LayoutParams.MatchParent, mColumnWidths[i]);
                ((LayoutParams)textView.LayoutParameters).SetMargins(AndroidHelper.Convertor.DpToPx(2), 0, 0, 0);
                textView.SetBackgroundColor(Android.Graphics.Color.White);
                textView.Text = mColumnNames[i];
                textView.Gravity = GravityFlags.CenterVertical;
                mHeaderWrapper.AddView(textView);
            }

         }

        private void SetInput(List<string[]> dataset, List<float> widths, string[] columnNames){

            mDataset =  dataset; 
            mColumnWidths = widths;
            mColumnNames = columnNames;
            AddEmptyLines(mColumnNames.Length);
        }

        /// <summary>
        /// Order matters: SetInput must run before Init builds the adapter, and Init must run
        /// before MakeHeader uses mHeaderWrapper.
        /// </summary>
        public void CreateGrid(List<string[]> dataset, List<float> widths, string[] columnNames)
        {
            SetInput(dataset, widths, columnNames);
            Init();
            MakeHeader();
           
        }
        
        //used to check if there are empty lines 
        public int EmptyLines() 
        {
            // Counts rows whose first cell is null or empty; e.g. two filled rows plus the three
            // appended blanks give 3.
            var count = 0;
            foreach(string[] line in mDataset)
            {
                if (string.IsNullOrEmpty(line[0]))
                {
                    count++; 
                }
            }
            return count;
        }
        
        void AddEntry(){

        }

        /// <summary>
        /// Disposes the layout manager, adapter and RecyclerView and clears the fields; the null
        /// checks make a second call do nothing.
        /// </summary>
        public void Destroy()
        {       
           if(mGridLayoutManager != null)
            {
                mGridLayoutManager.Dispose();
                mGridLayoutManager = null; 
            }

            if (mGridAdapter != null)
            {
                mGridAdapter.Dispose();
                mGridAdapter = null;
            }
            if( mGridRecyclerView != null)
            {
                mGridRecyclerView.Dispose();
                mGridRecyclerView = null;
            }

        }
    }
    /// <summary>
    /// Draws a divider drawable under each row the RecyclerView currently has attached.
    /// </summary>
    public class RecyclerBorderItemDecoration : RecyclerView.ItemDecoration
    {
        private Android.Graphics.Drawables.Drawable mBottomDivider;

        public RecyclerBorderItemDecoration(Context context)
        {
            mBottomDivider = AndroidHelper.Compatibility.Context.GetDrawable(context, Resource.Drawable.DividerBorderUpDown);
        }
               
        /// <summary>
        /// OnDrawOver paints after the children, so the divider sits on top of the row views rather
        /// than behind them.
        /// </summary>
        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;

            int childCount = parent.ChildCount;
            for (int i = 0; i < childCount; i++)
            {                
                View child = parent.GetChildAt(i);
                RecyclerView.LayoutParams layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;

                // Draw bottom divider
                int topBottom= child.Bottom + layoutParams.BottomMargin;
                // The divider spans the parent's width inside its padding, with the drawable's own
                // height, just below the row. E.g. a row ending at 120 px with no bottom margin
                // and a 2 px drawable gets bounds 120 to 122.
                int bottom = topBottom + mBottomDivider.IntrinsicHeight;
                mBottomDivider.SetBounds(left, topBottom, right, bottom);
                mBottomDivider.Draw(c);
            }
        }
    }

    /// <summary>
    /// Holds the same list that InfoGrid appends blank rows to, so ItemCount reports that list's
    /// current length.
    /// </summary>
    public class RowAdapter : RecyclerView.Adapter
    {   
       private List<string[]> mDataset;

        private Context mContext;

        private List<float> mWidths;

        public RowAdapter(Context context, List<string[]> myDataset, List<float> widths)
        {
            mDataset = myDataset;
            mWidths = widths;
            mContext = context;
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            
            // attachToRoot is false because the RecyclerView adds the row view itself.
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.GridRowLayout,
                parent, false);
            return new RowViewHolder(v,mWidths);
        }
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as RowViewHolder;
                        
            // Skips binding for positions past the end of the list.
            if(position < mDataset.Count){

                // Each cell's only child is the TextView added by RowViewHolder; a null array
                // entry shows as blank text.
                for (int i = 0; i < viewHolder.mCells.Length; ++i)
                {
                    ((TextView)viewHolder.mCells[i].GetChildAt(0)).Text = mDataset[position][i];
                }
            }


        }
        
        public override int ItemCount
        {

            get
            {
                return mDataset.Count;
            }
        }
    }
    
    /// <summary>
    /// Builds a row's cells in code, one per column width, inside the inflated row layout.
    /// </summary>
    public class RowViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout mRow;
        
        public LinearLayout[] mCells;

        public TextView[] mTexts;

        public RowViewHolder(View v, List<float> widths) : base(v)
        {
            mRow = v.FindViewById<LinearLayout>(Resource.Id.row);
            mRow.SetBackgroundColor(AndroidHelper.Compatibility.Context.GetColor(v.Context, Resource.Color.gridRowBackground));

            mCells = new LinearLayout[widths.Count];
            mTexts = new TextView[widths.Count];
            

            for (int i = 0; i < widths.Count; i++)
            {
                
                // Each cell is white with a 2 dp left margin, and the last cell also gets a 2 dp
                // right margin, so the row's gridRowBackground colour shows in those gaps.
                mCells[i] = new LinearLayout(v.Context);
                mCells[i].LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, widths[i]);
                if(i == widths.Count - 1)
                {
                    ((LinearLayout.LayoutParams) mCells[i].LayoutParameters).SetMargins(AndroidHelper.Convertor.DpToPx(2), 0,
                AndroidHelper.Convertor.DpToPx(2), 0);
                }
                else
                {
                    ((LinearLayout.LayoutParams) mCells[i].LayoutParameters).SetMargins(AndroidHelper.Convertor.DpToPx(2), 0,
                0, 0);
                }

                mCells[i].SetBackgroundColor(Android.Graphics.Color.White);


                // Single-line text keeps long values from wrapping inside a narrow cell.
                mTexts[i] = new TextView(v.Context);
                mTexts[i].LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

                mTexts[i].Gravity = GravityFlags.CenterVertical;
                mTexts[i].SetTextColor(Color.Black);
                mTexts[i].SetSingleLine(true);
                mTexts[i].SetPadding(AndroidHelper.Convertor.DpToPx(2), 0,0, 0);

                mCells[i].AddView(mTexts[i]);

                mRow.AddView(mCells[i]);
                
            }
            
        }
    }
}
