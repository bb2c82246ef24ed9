/*
 * Builds the network diagram screen by putting a new NetworkDiagramComponent inside a layout found
 * in the given view group. Populate always clears the previous diagram first, and Depopulate
 * disposes it and empties the layout.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Velvario.Mediator.Library;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.PVViews;
using ProjectViewer_android.Components;

namespace ProjectViewer_android
{
    public class NetworkDiagramView : Classes.Views.PVViews.PVView
    {
        NetworkDiagramComponent diagram;
        LinearLayout wrapper;

        public NetworkDiagramView(ViewGroup viewGroup)
        {
            this.viewGroup = viewGroup;
            // The wrapper is looked up once here, so the view group must already contain the
            // NetworkDiagram_View layout.
            this.wrapper = viewGroup.FindViewById<LinearLayout>(Resource.Id.NetworkDiagram_View);
        }

        public override void Populate()
        {
            // Clearing first means repeated Populate calls replace the diagram instead of stacking
            // several in the wrapper.
            this.Depopulate();

            diagram = new NetworkDiagramComponent(viewGroup.Context);
            wrapper.Background = ContextCompat.GetDrawable(viewGroup.Context, Resource.Drawable.gantt_view_drawable_outline);
            wrapper.SetPadding(Convertor.DpToPx(1), Convertor.DpToPx(1), 0, 0);
            wrapper.AddView(diagram);
        }

        public override void Depopulate()
        {
            if (diagram != null)
            {
                diagram.Dispose();
                diagram = null;
            }

            wrapper.RemoveAllViews();
        }
    }
}
