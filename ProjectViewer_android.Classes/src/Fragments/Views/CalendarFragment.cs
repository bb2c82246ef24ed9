/*
 * Shows the calendar view of the shared project file. OnCreateView marks the calendar entry of the
 * file's views as active, re-sorts and re-filters the items, then wraps the inflated container in
 * a CalendarViewWrapper and populates it. The wrapper and its container are kept in fields so
 * Refresh and configuration changes can rebuild the calendar by depopulating and populating again.
 * Printing does not reuse the on-screen wrapper; it builds a fresh calendar view instead.
 */
using System;

using ValdeTra.Mpp;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Java.Util;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.CalendarView;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Interfaces;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    public class CalendarFragment : Fragment, IRefreshable, IPrintableView
    {
        ViewGroup calendarViewWrapperView;
        CalendarViewWrapper calendarViewWrapper;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.calendar_view, container, false);
            // The Views key is the string Internationalize returns for the resource key, so the
            // lookup follows the current language.
            AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Calendar")];
            calendarViewWrapperView = view.FindViewById<ViewGroup>(Resource.Id.calendarViewWrapper);
            AppActivity.ResortRefilterAllItems();
            calendarViewWrapper = new CalendarViewWrapper(calendarViewWrapperView);
            calendarViewWrapper.Populate();
            return view;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // The rebuild is posted to the main looper with a 100 ms delay instead of running
            // inline, and it runs whether or not the fragment is visible; RequestLayout then asks
            // for a new layout pass of the container.
            new Handler(Activity.MainLooper).PostDelayed(() =>
            {
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    calendarViewWrapper.Depopulate();
                    calendarViewWrapper.Populate();
                    calendarViewWrapperView.RequestLayout();
                });
            }, 100);
        }

        public void Refresh()
        {
            calendarViewWrapper.Depopulate();
            calendarViewWrapper.Populate();
        }

        public PrintView GetPrintView()
        {
            // The print view wraps a new CalendarView created with ForPrint set, separate from the
            // one on screen.
            PrintCalendarView printCalendarView = new PrintCalendarView(new Classes.Views.CalendarView.CalendarView(Activity) { ForPrint = true });
            return printCalendarView;
        }

        public override void OnResume()
        {
            // A full garbage collection is forced on every resume, before the base handler runs.
            GC.Collect();
            base.OnResume();
        }
    }
}
