/*
 * Base type for view wrappers: it holds their Android view group and declares setup and teardown.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace ProjectViewer_android.Classes.Views.PVViews
{
	public abstract class PVView
	{
		public ViewGroup viewGroup;
		public abstract void Populate();
		public abstract void Depopulate();
    }
}
