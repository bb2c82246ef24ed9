/*
 * Abstract grid row holder that switches a cell between a read-only placeholder view and an editor
 * view. Touch events forwarded by the grid reach the subclass's OnTouch, which can pass the click
 * position to TriggerEditable. CanEdit gives the rule for when editing is permitted at all. All
 * comparisons use screen coordinates, not view-local ones.
 */
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.Views;
using System;
using Android.Views.InputMethods;

namespace ProjectViewer_android.Classes.Grid.BaseGrid
{
    public abstract class BaseRowViewHolder : RecyclerView.ViewHolder
    {
        protected InputMethodManager inputMethodManager;

        public abstract void OnTouch(MotionEvent e);

        public BaseRowViewHolder(View v) : base(v)
        {
        }
        /// <summary>
        /// False when editing is switched off in the app, or when the current view fragment is a
        /// task usage or resource usage fragment; true otherwise.
        /// </summary>
        protected bool CanEdit()
        {
            if (!AppActivity.CanEdit)
                return false;

            if (AppActivity.CurrentViewFragment is Fragments.Views.TaskUsageFragment)
                return false;
            if (AppActivity.CurrentViewFragment is Fragments.Views.ResourceUsageFragment)
                return false;

            return true;
        }

        /// <summary>
        /// Fills r with the view's bounds on screen; if anything throws, r becomes an empty
        /// rectangle at 0,0.
        /// </summary>
        public static void GetScreenCoordsOf(View v, Android.Graphics.Rect r)
        {
            try
            {
                int[] screenCords = new int[2];
                v.GetLocationOnScreen(screenCords);

                r.Left = screenCords[0];
                r.Top = screenCords[1];
                r.Right = r.Left + v.Width;
                r.Bottom = r.Top + v.Height;
            }
            catch
            {
                r.Left = 0;
                r.Top = 0;
                r.Right = 0;
                r.Bottom = 0;
            }
        }

        /// <summary>
        /// Handles one click in two phases: first an open editor is closed when the click falls
        /// outside it, then a visible placeholder is opened when the click falls inside it. With
        /// the editor at 0,0 to 100,40, a click at 150,20 closes it and runs updateData. Any
        /// exception is swallowed, so the views stay as far as the steps had got.
        /// </summary>
        public void TriggerEditable(View placeholderView, View editableView, int clickX, int clickY, Action populateEditField = null, Action updateData = null, Predicate<BaseRowViewHolder> additionalConditions = null)
        {
            Android.Graphics.Rect editableRect = new Android.Graphics.Rect();
            try
            {
                GetScreenCoordsOf(editableView, editableRect);

                // A zero-sized rectangle means the editor has no screen area, or its coordinates
                // could not be read, so it is not treated as open.
                if (editableRect.Width() > 0 && editableRect.Height() > 0 &&
                    editableView.Visibility == ViewStates.Visible && !editableRect.Contains(clickX, clickY))
                {
                    ((View)editableView.Parent).SetBackgroundColor(Android.Graphics.Color.White);
                    editableView.ClearFocus();
                    // Relies on inputMethodManager, which this class never assigns, so a subclass
                    // has to set it.
                    inputMethodManager.HideSoftInputFromWindow(ItemView.WindowToken, HideSoftInputFlags.None);
                    editableView.Visibility = ViewStates.Gone;
                    placeholderView.Visibility = ViewStates.Visible;
                    updateData?.Invoke();
                }


                // The same Rect is reused for the placeholder's bounds.
                GetScreenCoordsOf(placeholderView, editableRect);

                if (placeholderView.Visibility == ViewStates.Visible && editableRect.Contains(clickX, clickY))
                {
                    // A rejecting predicate leaves the placeholder shown, and the Rect is disposed
                    // on this early return too.
                    if (additionalConditions != null && !additionalConditions(this))
                    {
                        editableRect.Dispose();
                        return;
                    }

                    ((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.cell);
                    populateEditField?.Invoke();
                    placeholderView.Visibility = ViewStates.Gone;
                    editableView.Visibility = ViewStates.Visible;
                }
            }
            catch { }
            editableRect.Dispose();
        }
    }
}
