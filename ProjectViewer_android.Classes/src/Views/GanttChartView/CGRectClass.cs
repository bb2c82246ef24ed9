/*
 * Holds one mutable Rect, which stays null until it is assigned.
 */
using Android.Graphics;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    class CGRectClass
    {
        public Rect Rect;
        public CGRectClass()
        {

        }
    }
}
