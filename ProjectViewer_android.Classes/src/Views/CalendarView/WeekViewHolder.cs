/*
 * Holds one week row of the calendar: a wrapper frame sized by the adapter, the header and content
 * views of each day column, and a pool of task bar views. The constructor finds the day columns
 * under the wrapper's first child and appends the pool after it, so the adapter can treat every
 * wrapper child after index 0 as a task bar, hidden until DrawTasks places it.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.Views.CalendarDayHeaderWrapper;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class WeekViewHolder : RecyclerView.ViewHolder
    {
        public FrameLayout Wrapper;
        public CalendarDayHeaderWrapper.CalendarDayHeaderWrapper[] DayHeader;
        public CalendarDayTextView[] DayContent;
        public CalendarTaskTextView[] Tasks;

        public WeekViewHolder(CalendarView calendarView, View v, int height, int width, int maxTasks)
            : base(v)
        {
            Wrapper = v.FindViewById<FrameLayout>(Resource.Id.wrapper_calendar);
            // width and height come from the adapter's side and dayHeight.
            Wrapper.LayoutParameters.Width = width;
            Wrapper.LayoutParameters.Height = height;

            if (DayHeader == null)
            {
                DayHeader = new CalendarDayHeaderWrapper.CalendarDayHeaderWrapper[((ViewGroup)((Android.Widget.LinearLayout)Wrapper.GetChildAt(0))).ChildCount];
                DayContent = new CalendarDayTextView[((ViewGroup)((Android.Widget.LinearLayout)Wrapper.GetChildAt(0))).ChildCount];
            }
            for (int i = 0, max = ((ViewGroup)((Android.Widget.LinearLayout)Wrapper.GetChildAt(0))).ChildCount; i < max; i++)
            {
                // Each column holds its header at index 0 and its content cell at index 1; the
                // adapter's casts rely on this layout.
                CalendarDayHeaderWrapper.CalendarDayHeaderWrapper header = (CalendarDayHeaderWrapper.CalendarDayHeaderWrapper)((ViewGroup)((Android.Widget.LinearLayout)((ViewGroup)((Android.Widget.LinearLayout)Wrapper.GetChildAt(0))).GetChildAt(i))).GetChildAt(0);
                CalendarDayTextView task = (CalendarDayTextView)((ViewGroup)((Android.Widget.LinearLayout)((ViewGroup)((Android.Widget.LinearLayout)Wrapper.GetChildAt(0))).GetChildAt(i))).GetChildAt(1);
                header.Day.SetTextColor(Android.Graphics.Color.Black);
                DayHeader[i] = header;
                DayContent[i] = task;
            }

            if (Tasks == null)
            {
                Tasks = new CalendarTaskTextView[maxTasks];
            }
            // The pool size is the adapter's MaxTasksPerWeek, the most bars any week shows, so
            // every row can share one size.
            for (int i = 0; i < maxTasks; i++)
            {
                if (Tasks[i] == null)
                {
                    Tasks[i] = new CalendarTaskTextView(calendarView, v.Context);
                }
                Tasks[i].Visibility = ViewStates.Gone;
                Wrapper.AddView(Tasks[i]);
            }
        }
    }
}
