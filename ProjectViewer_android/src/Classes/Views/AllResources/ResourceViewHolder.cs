/*
 * Shows one resource row and sends its taps and menu picks to the adapter. The adapter sets the
 * resource and adapter fields on every bind, so the handlers act on whatever resource the row
 * shows at the time. Both fields stay null until the first bind.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Flexbox;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Utils;
using Java.Lang;
using ProjectViewer_android.Classes.Views.AllTasks;
using ProjectViewer_android.Classes.AndroidHelper;
using MppResource = ValdeTra.Mpp.Resource;

namespace ProjectViewer_android.Classes.Views.AllResources
{
    /// <summary>
    /// Row of one resource: a tap opens its details, and when editing is allowed a long press opens
    /// an add or delete menu.
    /// </summary>
    class ResourceViewHolder : RecyclerView.ViewHolder, View.IOnCreateContextMenuListener, IMenuItemOnMenuItemClickListener
    {
        public MppResource resource;
        public AllResourcesAdapter adapter;
        public TextView ResourceName;
        public TextView ResourceMaxUnits;
        public TextView ResourceType;
        public TextView ResourceRate;

        /// <summary>
        /// These are the menu item ids that OnMenuItemClick switches on; they only need to differ
        /// from each other.
        /// </summary>
        private const int CTX_MENU_ADD_RESOURCE = 1;
        private const int CTX_MENU_DELETE = 2;

        public ResourceViewHolder(View itemView) : base(itemView)
        {
            ResourceName = itemView.FindViewById<TextView>(Resource.Id.resource_name);
            ResourceMaxUnits = itemView.FindViewById<TextView>(Resource.Id.resource_max_units);
            ResourceType = itemView.FindViewById<TextView>(Resource.Id.resource_type);
            ResourceRate = itemView.FindViewById<TextView>(Resource.Id.resource_rate);
            // The handler is removed before it is added so it is attached to the item view only
            // once.
            itemView.Click -= ItemView_Click;
            itemView.Click += ItemView_Click;
            // CanEdit is read only when the holder is built, so a holder created without editing
            // keeps no context menu even if editing is allowed later.
            if (AppActivity.CanEdit)
            {
                itemView.SetOnCreateContextMenuListener(this);
                itemView.LongClickable = true;
            }
        }

        private void ItemView_Click(object sender, System.EventArgs e)
        {
            // This passes false for an existing resource, whereas the adapter's add paths pass
            // true for newly inserted ones.
            ResourceInfoDialog dlg = new ResourceInfoDialog(AppActivity.PhoneActivity, resource, 1, false);
            dlg.Show(AppActivity.PhoneActivity.FragmentManager, null);
        }

        public void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            // Both items use this holder as their click listener, so a pick reaches
            // OnMenuItemClick.
            menu.Add(0, CTX_MENU_ADD_RESOURCE, 0, AppActivity.Internationalize("kIOSAddResource")).SetOnMenuItemClickListener(this);
            menu.Add(0, CTX_MENU_DELETE, 0, AppActivity.Internationalize("kDelete")).SetOnMenuItemClickListener(this);
        }


        /// <summary>
        /// Deleting from the menu skips the confirmation that swiping asks for.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case CTX_MENU_ADD_RESOURCE:
                    // AdapterPosition is read when the item is picked, so it reflects rows added
                    // or removed since this row was bound.
                    adapter.Insert(AdapterPosition);
                    break;
                case CTX_MENU_DELETE:
                    adapter.Remove(AdapterPosition, false);
                    break;
            }
            // Returning true marks the pick as handled, so Android does not pass it on to the
            // activity's context-item callback.
            return true;
        }

    }
}
