/*
 * Hosts a network diagram inside a bordered LinearLayout taken from the given view group. Populate
 * always tears down any earlier diagram through Depopulate before building a new one, so repeated
 * calls keep one diagram in the wrapper.
 */
using Android.Content;
using Android.Graphics;
using Android.Renderscripts;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.PVViews;
using System.Security.Cryptography;

namespace ProjectViewer_android
{
    public class NetworkDiagramView : PVView
    {
        NetworkDiagramComponent diagram;
        LinearLayout wrapper;

        public NetworkDiagramView(ViewGroup viewGroup)
        {
            this.viewGroup = viewGroup;

            wrapper = viewGroup.FindViewById<LinearLayout>(Resource.Id.LLWrapper);
        }

        public override void Populate()
        {
            Depopulate();

            diagram = new NetworkDiagramComponent(viewGroup.Context);

            wrapper.Background = ContextCompat.GetDrawable(viewGroup.Context, Resource.Drawable.border);

            // The padding is one dp, converted to pixels, on the left and top edges only.
            wrapper.SetPadding(Convertor.DpToPx(1), Convertor.DpToPx(1), 0, 0);

            wrapper.AddView(diagram);
        }

        public override void Depopulate()
        {
            // The null check lets Depopulate run before any Populate.
            if (diagram != null)
            {
                diagram.Dispose();
                diagram = null;
            }

            // This removes every child of the wrapper, not only the diagram.
            wrapper.RemoveAllViews();
        }
    }
}
