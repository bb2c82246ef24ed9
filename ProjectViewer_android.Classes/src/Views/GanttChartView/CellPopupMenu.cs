/*
 * A popup of task commands plus a percent-complete slider, shown next to the focused cell of a
 * grid control. The constructor inflates the layout, fills in the translated labels and wires the
 * handlers, in that order, because the later steps use the views found in the first. Each command
 * closes the popup and then calls its Action, and an Action left null is skipped.
 * DismissPopupWindow runs whenever the popup closes. PercentValue moves the slider and label
 * together, while a user drag updates the stored value and label directly. Show places the popup
 * below or above the cell depending on the space available.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Opengl;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

using AlveTra.PseudoDrawing;

using ProjectViewer_android.Classes.AndroidHelper;
using Point = AlveTra.PseudoDrawing.Point;

using Font = Android.Graphics.Typeface;
using Application = Android.App.Application;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public class CellPopupMenu
    {
        TextView addTask;
        TextView editTask;
        TextView deleteTask;
        TextView indentTask;
        TextView outdentTask;
        TextView cut;
        TextView paste;
        TextView copy;
        TextView notes;
        TextView percentValue;
        TextView percentLabel;
        SeekBar seekBar;

        /// <summary>
        /// -1 means no value yet. Because the setter ignores a value equal to the current one, the
        /// first valid assignment always updates the slider and the label.
        /// </summary>
        int _percentValue = -1;
        public int PercentValue
        {
            get
            {
                return _percentValue;
            }
            set
            {
                // Values outside 0 to 100 are ignored without an error. For example, 150 leaves
                // the stored value, the label and the slider unchanged.
                if (value != _percentValue && value >= 0 && value <= 100)
                {
                    _percentValue = value;
                    percentValue.Text = _percentValue.ToString() + "%";
                    seekBar.Progress = _percentValue;
                }
            }
        }

        PopupWindow popupWindow;
        View layout;

        NewGridControl control;

        public Action AddAction;
        public Action EditAction;
        public Action DeleteAction;
        public Action IndentAction;
        public Action OutdentAction;
        public Action NotesAction;
        public Action CutAction;
        public Action CopyAction;
        public Action PasteAction;

        public Action DismissPopupWindow;

        public CellPopupMenu(NewGridControl control)
        {
            this.control = control;
            Initialize();
            SetLanguage();
            SetEvents();
        }

        void Initialize()
        {
            LayoutInflater inflater = LayoutInflater.From(Application.Context);
            layout = inflater.Inflate(Resource.Layout.vudu_menu, null, false);
            // The popup is 400 dp wide, as tall as its content, and focusable.
            popupWindow = new PopupWindow(layout, AndroidHelper.Convertor.DpToPx(400), ViewGroup.LayoutParams.WrapContent, true);

            popupWindow.OutsideTouchable = true;
            popupWindow.Focusable = true;
            // On older Android versions a PopupWindow only closes on outside touches when it has a
            // background drawable. A transparent one keeps the layout's own look.
            popupWindow.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
            // Fires on every dismissal, including those made by the command handlers.
            popupWindow.DismissEvent += (a, b) => DismissPopupWindow?.Invoke();

            int color = ContextCompat.GetColor(AppActivity.GetActivity(), Resource.Color.mpp_settings_primary_color);
            var colorValue = new Android.Graphics.Color(color);

            seekBar = layout.FindViewById<SeekBar>(Resource.Id.viewThresholdSeekBar);
            // Both the track and the thumb are tinted with the settings primary colour.
            seekBar.ProgressDrawable.SetColorFilter(colorValue, Android.Graphics.PorterDuff.Mode.SrcIn);
            seekBar.Thumb.SetColorFilter(colorValue, Android.Graphics.PorterDuff.Mode.SrcIn);

            percentValue = layout.FindViewById<TextView>(Resource.Id.viewThresholdValue);
            percentLabel = layout.FindViewById<TextView>(Resource.Id.viewThresholdLabel);

            addTask = layout.FindViewById<TextView>(Resource.Id.addTaskTextView);
            editTask = layout.FindViewById<TextView>(Resource.Id.editTaskTextView);
            deleteTask = layout.FindViewById<TextView>(Resource.Id.deleteTaskTextView);
            indentTask = layout.FindViewById<TextView>(Resource.Id.indentTaskTextView);
            outdentTask = layout.FindViewById<TextView>(Resource.Id.outdentTaskTextView);
            cut = layout.FindViewById<TextView>(Resource.Id.cutTextView);
            paste = layout.FindViewById<TextView>(Resource.Id.pasteTextView);
            copy = layout.FindViewById<TextView>(Resource.Id.copyTextView);
            notes = layout.FindViewById<TextView>(Resource.Id.notesTextView);
        }

        void SetLanguage()
        {
            addTask.Text = AppActivity.Internationalize("kInsert") + " " + AppActivity.Internationalize("kTask");
            // Every period is removed from the edit and delete strings before the task word is
            // appended.
            editTask.Text = AppActivity.Internationalize("kFRMTableMore_Edit").Replace(".", "") + " " + AppActivity.Internationalize("kTask");
            deleteTask.Text = AppActivity.Internationalize("kFRMOrganizer_Delete").Replace(".", "") + " " + AppActivity.Internationalize("kTask");
            indentTask.Text = AppActivity.Internationalize("kProject_Outline_Indent");
            outdentTask.Text = AppActivity.Internationalize("kProject_Outline_Outdent");
            copy.Text = AppActivity.Internationalize("kEdit_Copy");
            cut.Text = AppActivity.Internationalize("kEdit_Cut");
            paste.Text = AppActivity.Internationalize("kEdit_Paste");
            notes.Text = AppActivity.Internationalize("kProject_TaskNotes");
            percentLabel.Text = AppActivity.Internationalize("kInsertColumn_PercentComplete");
        }

        void SetEvents()
        {
            // Each command closes the popup and then calls its Action; a null Action only closes
            // the popup.
            addTask.Click += (sender, e) => { popupWindow.Dismiss(); AddAction?.Invoke(); };
            editTask.Click += (sender, e) => { popupWindow.Dismiss(); EditAction?.Invoke(); };
            deleteTask.Click += (sender, e) => { popupWindow.Dismiss(); DeleteAction?.Invoke(); };
            indentTask.Click += (sender, e) => { popupWindow.Dismiss(); IndentAction?.Invoke(); };
            outdentTask.Click += (sender, e) => { popupWindow.Dismiss(); OutdentAction?.Invoke(); };
            cut.Click += (sender, e) => { popupWindow.Dismiss(); CutAction?.Invoke(); };
            paste.Click += (sender, e) => { popupWindow.Dismiss(); PasteAction?.Invoke(); };
            copy.Click += (sender, e) => { popupWindow.Dismiss(); CopyAction?.Invoke(); };
            notes.Click += (sender, e) => { popupWindow.Dismiss(); NotesAction?.Invoke(); };

            seekBar.ProgressChanged += (sender, ev) =>
            {
                // Only user drags are handled here, because changes made through PercentValue
                // already update the label. The field is written directly, so the slider's
                // Progress is not set a second time.
                if (ev.FromUser)
                {
                    percentValue.Text = String.Format("{0}%", ev.Progress);
                    _percentValue = ev.Progress;
                }
            };
        }

        public void Show()
        {
            int finalYpos;

            Rect rect = new Rect();
            control.GetGlobalVisibleRect(rect);

            // Measured without limits so that MeasuredHeight is known when the popup has to go
            // above the cell.
            layout.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
                            View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            
            // The cell position is in grid units. It is scaled by control.Scale and then offset by
            // the control's visible rectangle.
            Point locationOnScreen = control.gridControl.GetCellLocation(control.gridControl.FocusedCell);

            // The cell height minus 4 units, scaled the same way as the position.
            float cellHeight = (control.gridControl.FocusedCell.Height - 4) * this.control.Scale;
            /*The +- Is to offset the vudu's position so that it dosen't cover the focused control*/
            float left = (locationOnScreen.X + 1) * this.control.Scale + rect.Left;
            float top = (locationOnScreen.Y + 1) * this.control.Scale + rect.Top;

            // below is the space from the cell's bottom to the bottom of the visible rectangle,
            // and on is the y that puts the popup's bottom at the cell's top. For example, with
            // rect.Bottom 1000, a cell top of 300 and a height of 40, below is 660, which is at
            // least 300, so y is 340. With a top of 700, below is 260, so y is 700 minus the
            // measured height.
            var below = rect.Bottom - top - cellHeight;
            var on = top - layout.MeasuredHeight;

            // When the space under the cell is at least the cell's top offset, the popup's top is
            // placed at the cell's bottom. Otherwise the popup's bottom is placed at the cell's top.
            if (below >= top)
            {
                finalYpos = (int)(top + cellHeight);
            }
            else
            {
                finalYpos = (int)(on);
            }

            // With NoGravity, x and y are offsets from the window's top-left corner.
            popupWindow.ShowAtLocation(control, GravityFlags.NoGravity, (int)left, finalYpos);
        }
    }
}
