/*
 * Android filter for the resources list. It matches the lowercased search text against a
 * resource's name and five resource fields. Matches are taken from the active view data's visible
 * resources, and are wrapped in Java objects for FilterResults. When the results are published,
 * the adapter's shared list is replaced with them and the adapter is notified.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using ValdeTra.Mpp;
using Java.Lang;
using MppResource = ValdeTra.Mpp.Resource;
using Filter = Android.Widget.Filter;

namespace ProjectViewer_android.Classes.Views.AllResources
{
    public class ResourcesFilter : Filter {

        AllResourcesAdapter adapter;
        List<MppResource> resources;

        /// <summary>
        /// FilterResults carries only Java objects, so each managed resource is boxed here and
        /// unwrapped when results are published.
        /// </summary>
        private class JavaObjectWrapper : Java.Lang.Object
        {
            public object NetObject { get; set; }
            public JavaObjectWrapper(object netObject)
            {
                this.NetObject = netObject;
            }
        }

        public ResourcesFilter(AllResourcesAdapter adapter, List<MppResource> resources)
        {
            this.adapter = adapter;
            this.resources = resources;
        }

        /// <summary>
        /// The text must already be lowercase, since only the resource values are lowercased. An
        /// empty text matches every resource.
        /// </summary>
        public bool PassFilter(MppResource resource, string text)
        {
            return (resource.Name.ToLower().Contains(text)
                    || resource.GetResourceFieldText((int)MppResource.Field._LAST_ITEM_LEVEL, 0, AppActivity.lang).ToLower().Contains(text)
                    || resource.GetResourceFieldText((int)MppResource.Field.ACWP, 0, AppActivity.lang).ToLower().Contains(text)
                    || resource.GetResourceFieldText((int)MppResource.Field.BASE_CALENDAR, 0, AppActivity.lang).ToLower().Contains(text)
                    || resource.GetResourceFieldText((int)MppResource.Field.CODE, 0, AppActivity.lang).ToLower().Contains(text)
                    || resource.GetResourceFieldText((int)MppResource.Field.GROUP, 0, AppActivity.lang).ToLower().Contains(text));
        }

        protected override FilterResults PerformFiltering(ICharSequence constraint)
        {
            var newItems = new List<Java.Lang.Object>();
            var toLower = constraint.ToString().ToLower();

            // Filtering starts from the view data's visible resources rather than the adapter's
            // list. A narrower search therefore does not depend on earlier results.
            var resources = AppActivity.MPPFile.ActiveViewData.GetVisibleResources();
            resources.RemoveAll(res => !PassFilter(res, toLower));
            newItems = resources.ConvertAll<Java.Lang.Object>(task => new JavaObjectWrapper(task));
            return new FilterResults()
            {
                Values = newItems.ToArray()
            };
        }

        /// <summary>
        /// Android runs this on the UI thread. The shared list is cleared and refilled in place
        /// because the adapter holds the same reference.
        /// </summary>
        protected override void PublishResults(ICharSequence constraint, FilterResults results)
        {
            this.resources.Clear();
            foreach (var task in (Object[])results.Values)
            {
                this.resources.Add((MppResource)((JavaObjectWrapper)task).NetObject);
            }
            adapter.NotifyDataSetChanged();
        }
    }
}
