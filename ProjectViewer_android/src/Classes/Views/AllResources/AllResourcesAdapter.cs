/*
 * Feeds a RecyclerView with a list of project resources. When editing is allowed, it appends one
 * extra row that inserts a new resource. The list instance is shared with ResourcesFilter, which
 * clears and refills it, after which the adapter is notified. Removal and insertion map an adapter
 * row to its index among the active view data's visible resources, because the shown list may be
 * filtered.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Views.AllTasks;
using System.Collections.Generic;
using System.Linq;
using static Android.Widget.Filter;
using MppResource = ValdeTra.Mpp.Resource;
using Filter = Android.Widget.Filter;

namespace ProjectViewer_android.Classes.Views.AllResources
{
    /// <summary>
    /// Row view type 1 is a resource row, and type 2 is the trailing add row.
    /// </summary>
    public class AllResourcesAdapter : RecyclerView.Adapter, IFilterable
    {
        public bool IsFiltered = false;
        Filter filter;
        List<MppResource> resources;

        /// <summary>
        /// With 3 resources and editing enabled this returns 4, and position 3 becomes the add row.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (AppActivity.CanEdit)
                    return resources.Count + 1;

                return resources.Count;
            }
        }

        public Filter Filter
        {
            get { return filter; }
        }

        /// <summary>
        /// The filter receives the same list reference, so its results directly replace what this
        /// adapter shows.
        /// </summary>
        public AllResourcesAdapter(List<MppResource> resources)
        {
            this.resources = resources;
            filter = new ResourcesFilter(this, resources);
        }

        /// <summary>
        /// Only the position just past the last resource is type 2. That position is reached only
        /// when ItemCount includes the extra row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == resources.Count)
            {
                return 2;
            }

            return 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int itemViewType = GetItemViewType(position);
            if (itemViewType == 1)
            {
                // The holder keeps a back-reference to the adapter and to its resource, which
                // per-row actions use.
                var viewHolderType = holder as ResourceViewHolder;
                var resource = resources[position];
                viewHolderType.adapter = this;
                viewHolderType.resource = resource;
                viewHolderType.ItemView.SetPadding(5.DpToPx(), 5.DpToPx(), 5.DpToPx(), 5.DpToPx());

                viewHolderType.ResourceName.Text = resource.Name;
                viewHolderType.ResourceMaxUnits.Text = resource.MaxUnits.ToString();
                viewHolderType.ResourceType.Text = resource.Type.ToString();
                viewHolderType.ResourceRate.Text = resource.StandardRate.ToString();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 1)
            {
                //Setup your layout here
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AllResourcesAdapterItem, parent, false);
                return new ResourceViewHolder(itemView);
            }
            else if (viewType == 2)
            {
                var from = new TextView(parent.Context){ Text = AppActivity.Internationalize("kIOSAddResource") };
                from.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
                from.TextAlignment = TextAlignment.Center;
                from.Gravity = GravityFlags.Center;
                var params1 = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 48.DpToPx());
                params1.Gravity = GravityFlags.Center;
                from.LayoutParameters = params1;
                from.Click += AddResource_Click;
                from.Clickable = true;
                return new AddNewItemViewHolder(from);
            }
            // Any view type other than 1 or 2 yields no holder.
            return null;
        }

        /// <summary>
        /// Appends the new resource at the end of all resources, then opens its info dialog for
        /// editing.
        /// </summary>
        private void AddResource_Click(object sender, System.EventArgs e)
        {
            var vdata = AppActivity.MPPFile.ActiveViewData;
            MppResource newResource = vdata.InsertResource(vdata.AllResources.Count);

            ResourceInfoDialog dlg = new ResourceInfoDialog(AppActivity.PhoneActivity, newResource, 1, true);
            dlg.Show(AppActivity.PhoneActivity.FragmentManager, null);
        }

        #region Resource management

        /// <summary>
        /// With confirmation requested, the actual deletion happens only in the positive callback,
        /// which calls back with askConfirmation false.
        /// </summary>
        internal void Remove(int adapterPosition, bool askConfirmation = false)
        {
            MppResource resource = resources[adapterPosition];

            if (askConfirmation)
            {
                ConfirmationDialog dlgConfirm = new ConfirmationDialog();
                dlgConfirm.Title = AppActivity.Internationalize("kEdit_DeleteResource");
                dlgConfirm.Message = AppActivity.Internationalize("kEdit_DeleteResource") + " \" " + resource.Name.Trim() + "\"?";
                dlgConfirm.OnPositive += () =>
                {
                    Remove(adapterPosition, false);
                };
                dlgConfirm.OnNegative += () =>
                {
                    // Rebinding the row on cancel brings back an item that was swiped away.
                    NotifyItemChanged(adapterPosition);
                };
                dlgConfirm.Show();
            }
            else
            {
                ViewData viewData = AppActivity.MPPFile.ActiveViewData;
                // The adapter position can differ from the position in the view data when a filter
                // is active, so the index is looked up by identity.
                int viewIndex = viewData.GetVisibleResources().FindIndex(res => res == resource);
                viewData.DeleteResource(viewIndex);
                // Removing from the shared list before notifying keeps ItemCount consistent with
                // the removal animation.
                resources.Remove(resource);
                NotifyItemRemoved(adapterPosition);
            }
        }

        internal void Insert(int adapterPosition)
        {
            ViewData viewData = AppActivity.MPPFile.ActiveViewData;
            // If the resource is not among the visible ones, FindIndex returns -1 and the insert
            // goes to index 0.
            int viewIndex = viewData.GetVisibleResources().FindIndex(res => res == resources[adapterPosition]);
            MppResource newResource = viewData.InsertResource(viewIndex + 1);

            ResourceInfoDialog dlg = new ResourceInfoDialog(AppActivity.PhoneActivity, newResource, 1, true);
            dlg.Show(AppActivity.PhoneActivity.FragmentManager, null);
        }
        #endregion
    }
}
