/*
 * Base class for phone content fragments. On every resume it forces a garbage collection, then
 * calls the subclass's SetupFragment so the content reloads.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content
{
	public abstract class ContentFragment : Fragment
	{
		public override void OnResume()
		{
			GC.Collect();
			base.OnResume();
			SetupFragment();
		}

		public abstract void SetupFragment();
	}
}
