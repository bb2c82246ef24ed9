/*
 * Builds one row of the predecessors grid with four cells (ID, name, type and lag), each holding a
 * visible TextView for display and a hidden editor that starts Gone. SetPredecessor binds the row
 * to a predecessor and copies its fields into the text views. Every touch callback reads and
 * writes that reference, so it must be set before the row is touched. On a press-down, OnTouch
 * hands the screen coordinates to TriggerEditable once per cell, together with a callback that
 * loads the editor from the shown value and one that pushes the edited value into the predecessor.
 * Input rejected by the predecessor's update methods is reported as a short toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using ProjectViewer_android.Classes.Layouts.EditTextWithSpinner;
using ProjectViewer_android.Classes.Layouts.UpAndDown;

namespace ProjectViewer_android.Classes.Grid.PredecessorsGrid
{
    /// <summary>
    /// Holds the view for each row of a PredecessorsGrid.
    /// </summary>
    class PredecessorsGridRowViewHolder : BaseRowViewHolder
    {
        /// <summary>
        /// The view that holds all the columns for a single row.
        /// </summary>
        public LinearLayout mRow;

        /// <summary>
        /// The view for individual columns within a row.
        /// </summary>
        public LinearLayout[] mCells;

        /// <summary>
        /// The view for the row number text.
        /// </summary>
        public readonly TextView IdTextView;

        /// <summary>
        /// The edit text box used for ID inputs.
        /// </summary>
        public readonly EditText IdEditText;

        /// <summary>
        /// The view for displaying the name text.
        /// </summary>
        public readonly TextView NameTextView;

        /// <summary>
        /// The edit list for name inputs.
        /// </summary>
        public readonly SingleEditList NameEditList;

        /// <summary>
        /// The view for displaying the type text.
        /// </summary>
        public readonly TextView TypeTextView;

        /// <summary>
        /// The edit list for type inputs .
        /// </summary>
        public readonly SingleEditList TypeSpinner;

        /// <summary>
        /// The view for displaying the lag text.
        /// </summary>
        public readonly TextView LagTextView;

        /// <summary>
        /// The edit with buttons for lag inputs.
        /// </summary>
        public readonly LagUpAndDown LagEdit;

        /// <summary>
        /// The predecessor displayed by the row.
        /// </summary>
        private PredecessorsGridDataset.Predecessor predecessor;

        /// <summary>
        /// The list of predecessor types displayed in the type spinner.
        /// </summary>
        private List<string> _typesList = new List<string>
        {
            "Finish-to-Start (FS)",
            "Start-to-Start (SS)",
            "Finish-to-Finish (FF)",
            "Start-to-Finish (SF)",
            "(None)"
        };

        #region Constructors

        /// <summary>
        /// Constructs a new instance of a predecessors grid row view holder.
        /// </summary>
        /// <param name="v">The main view.</param>
        /// <param name="widths">The widths of each column of the row.</param>
        public PredecessorsGridRowViewHolder(View v, float[] widths)
            : base(v)
        {
            //Needed for keyboard manipulation.
            inputMethodManager = (InputMethodManager)v.Context.GetSystemService("input_method");

            //Pulls the layout from the adaptor.
            mRow = (LinearLayout)v.FindViewById(Resource.Id.row);

            //Sets the background colour of the row.
            mRow.SetBackgroundColor(AndroidHelper.Compatibility.Context.GetColor(v.Context, Resource.Color.predecessorsgrid_row));

            //Sets the cells of the row.
            mCells = new LinearLayout[widths.Length];
            // There is one cell per width, but the constructor later addresses mCells[0] to
            // mCells[3], so widths must hold at least four entries or that indexing throws.
            for (int i = 0; i < widths.Length; i++)
            {
                mCells[i] = new LinearLayout(v.Context);
                // A zero width plus a weight lets the LinearLayout split the row by the ratios in
                // widths. For example, widths 1, 3, 2, 1 give the name cell three sevenths of the
                // space left after margins.
                mCells[i].LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, widths[i]);
                if (i == widths.Length - 1) //Final cell needs a right border.
                {
                    ((LinearLayout.LayoutParams)(mCells[i].LayoutParameters)).SetMargins(Convertor.DpToPx(2), 0, Convertor.DpToPx(2), 0);
                }
                else
                {
                    ((LinearLayout.LayoutParams)(mCells[i].LayoutParameters)).SetMargins(Convertor.DpToPx(2), 0, 0, 0);
                }
                // Each white cell sits 2dp to the right of its neighbour, so the gaps expose the
                // row background colour set above as the lines between cells.
                mCells[i].SetBackgroundColor(Color.White);
                mRow.AddView(mCells[i]);
            }

            //Sets the row up to be clickable.
            mRow.Clickable = true;
            // Making the row focusable in touch mode lets it take focus when tapped, not just when
            // navigated to with keys.
            mRow.Focusable = true;
            mRow.FocusableInTouchMode = true;

            //Sets the components of the row up.
            //ID
            IdTextView = new TextView(v.Context);
            // The display view fills its whole cell. The editor added after it shares the same
            // cell but stays Gone, so it takes no space until it is made visible.
            IdTextView.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            IdTextView.Gravity = GravityFlags.CenterVertical;
            IdTextView.SetTextColor(Color.Black);
            IdTextView.SetSingleLine(true);
            IdTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            mCells[0].AddView(IdTextView);

            IdEditText = new EditText(v.Context);
            IdEditText.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            IdEditText.Gravity = GravityFlags.CenterVertical;
            // The edit box's text colour comes from a colour state list resource, so it can vary
            // with the editor's state, unlike the fixed black of the display views.
            IdEditText.SetTextColor(ContextCompat.GetColorStateList(v.Context, Resource.Color.input_textcolor));
            IdEditText.SetSingleLine(true);
            IdEditText.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            IdEditText.Visibility = ViewStates.Gone;
            IdEditText.TextSize = 15;
            // ClassNumber limits the soft keyboard to number entry for the ID.
            IdEditText.InputType = Android.Text.InputTypes.ClassNumber;
            mCells[0].AddView(IdEditText);

            //Name
            NameTextView = new TextView(v.Context);
            NameTextView.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            NameTextView.Gravity = GravityFlags.CenterVertical;
            NameTextView.SetTextColor(Color.Black);
            NameTextView.SetSingleLine(true);
            NameTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            mCells[1].AddView(NameTextView);

            NameEditList = new SingleEditList(AppActivity.GlobalContext);
            NameEditList.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            NameEditList.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            NameEditList.Visibility = ViewStates.Gone;
            mCells[1].AddView(NameEditList);

            //Type
            TypeTextView = new TextView(v.Context);
            TypeTextView.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            TypeTextView.Gravity = GravityFlags.CenterVertical;
            TypeTextView.SetTextColor(Color.Black);
            TypeTextView.SetSingleLine(true);
            TypeTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            mCells[2].AddView(TypeTextView);

            // The type editor is given the fixed _typesList, whose "(None)" entry sits at index 4;
            // OnTouch falls back to that entry for empty or unknown types.
            TypeSpinner = new SingleEditList(v.Context, 4, _typesList, false);
            TypeSpinner.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            TypeSpinner.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            TypeSpinner.Visibility = ViewStates.Gone;
            // A touch on the type editor while it is unfocused calls PerformClick, so the first
            // tap acts as a click rather than only moving focus.
            TypeSpinner.Touch += (af, args) =>
            {
                if (TypeSpinner.IsFocused != true)
                {
                    TypeSpinner.PerformClick();
                }
            };
            mCells[2].AddView(TypeSpinner);

            //Lag
            LagTextView = new TextView(v.Context);
            LagTextView.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            LagTextView.Gravity = GravityFlags.CenterVertical;
            LagTextView.SetTextColor(Color.Black);
            LagTextView.SetSingleLine(true);
            LagTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            mCells[3].AddView(LagTextView);

            // Lag is edited with LagUpAndDown, whose m_Validator OnTouch uses to check the entered
            // text before it reaches the predecessor.
            LagEdit = new LagUpAndDown(v.Context);
            LagEdit.LayoutParameters = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            LagEdit.SetPadding(Convertor.DpToPx(3), Convertor.DpToPx(3), Convertor.DpToPx(3), Convertor.DpToPx(3));
            LagEdit.Visibility = ViewStates.Gone;
            mCells[3].AddView(LagEdit);
        }
        #endregion

        #region Functions
        /// <summary>
        /// Handles touch events on rows of the predecessors grid.
        /// </summary>
        /// <param name="e">The event object for the touch.</param>
        public override void OnTouch(MotionEvent? e)
        {
            // Only the initial press is handled; later move and up events reach this method but do
            // nothing.
            if (e.Action == MotionEventActions.Down)
            {
                // RawX and RawY are screen coordinates rather than positions within the row, and
                // the same pair goes to all four TriggerEditable calls below.
                int x = (int)e.RawX;
                int y = (int)e.RawY;
                // CanEdit comes from the base holder; when it returns false, none of the four
                // cells is handed to TriggerEditable.
                if (CanEdit())
                {
                    //ID
                    TriggerEditable(IdTextView, IdEditText, x, y,
                        () =>
                        {
                            // The first callback copies the shown ID into the edit box, so editing
                            // starts from the current value.
                            IdEditText.Text = IdTextView.Text;
                        },
                        () =>
                        {
                            // Emptiness is read before UpdateId changes the predecessor, so a row
                            // that started blank still reaches DataChanged below after being
                            // filled.
                            bool predecessorEmpty = predecessor.Empty();
                            try
                            {
                                predecessor.UpdateId(IdEditText.Text);
                                // The display shows the predecessor's Id after the update rather
                                // than the raw typed text.
                                IdTextView.Text = predecessor.Id;
                            }
                            catch (ArgumentException ex)
                            {
                                // A rejected ID leaves the shown text as it was, and the exception
                                // message appears as a short toast.
                                Toast.MakeText(AppActivity.GlobalContext, ex.Message, ToastLength.Short).Show();
                            }

                            // DataChanged runs whenever the row started empty, whether or not the
                            // update succeeded. A row that already held a predecessor never
                            // triggers it from here.
                            if (predecessorEmpty)
                            {
                                predecessor.DataChanged();
                            }
                        },
                        null
                        );

                    //Name
                    TriggerEditable(NameTextView, NameEditList, x, y,
                        () =>
                        {
                            // Only task names accepted by the dataset's validator are offered,
                            // sorted by name.
                            List<string> taskNames = predecessor.Dataset.PredecessorsValidator.GetValidTaskNamesOrderByName();
                            // FindIndex gives -1 when the shown name is not in the list, such as
                            // on an empty row with blank text, and that -1 is passed straight to
                            // InitilizeList.
                            int index = taskNames.FindIndex((taskName) => string.Equals(taskName, NameTextView.Text));
                            NameEditList.InitilizeList(index, taskNames);
                        },
                        () =>
                        {
                            // An empty name selection leaves both the predecessor and the shown
                            // name untouched, and DataChanged is not reached.
                            if (NameEditList.Text.Length == 0)
                            {
                                return;
                            }
                            bool predecessorEmpty = predecessor.Empty();
                            try
                            {
                                predecessor.UpdateName(NameEditList.Text);
                                NameTextView.Text = predecessor.Name;
                            }
                            catch (ArgumentException ex)
                            {
                                Toast.MakeText(AppActivity.GlobalContext, ex.Message, ToastLength.Short).Show();
                            }

                            if (predecessorEmpty)
                            {
                                predecessor.DataChanged();
                            }
                        },
                        null
                        );

                    //Type
                    TriggerEditable(TypeTextView, TypeSpinner, x, y,
                        () =>
                        {
                            // Empty text maps to "(None)", so a blank row opens the spinner at
                            // index 4.
                            string preValue = TypeTextView.Text;
                            if (string.IsNullOrEmpty(preValue))
                            {
                                preValue = "(None)";
                            }
                            // IndexOf gives -1 for text outside the five entries. If InitilizeList
                            // throws for the looked-up index, the list is set up again at the
                            // index of "(None)".
                            try
                            {
                                TypeSpinner.InitilizeList(
                                    _typesList.IndexOf(preValue), _typesList);
                            }
                            catch
                            {
                                TypeSpinner.InitilizeList(
                                    _typesList.IndexOf("(None)"), _typesList);
                            }

                        },
                        () =>
                        {
                            // Type is written only for a predecessor that is not empty; on an
                            // empty row the spinner's choice is neither shown nor stored.
                            if (!predecessor.Empty())
                            {
                                TypeTextView.Text = TypeSpinner.CurrentItem;
                                // Both branches store the spinner's current item text, so choosing
                                // "(None)" keeps that literal string in predecessor.Type.
                                if (TypeTextView.Text.Equals("(None)"))
                                {
                                    predecessor.Type = "(None)";
                                }
                                else
                                {
                                    predecessor.Type = TypeTextView.Text;
                                }
                            }
                        },
                        (BaseRowViewHolder instance) => { return !predecessor.Empty(); }
                        );

                    //Lag
                    TriggerEditable(LagTextView, LagEdit, x, y,
                        () =>
                        {
                            // As with Type, the check passed last to TriggerEditable is true only
                            // for a non-empty predecessor, while ID and Name pass null. Loading
                            // the lag editor is also skipped on an empty row.
                            if (!predecessor.Empty())
                            {
                                LagEdit.Initialize(LagTextView.Text);
                            }
                        },
                        () =>
                        {
                            if (!predecessor.Empty())
                            {
                                try
                                {
                                    // The validator's return value is discarded; the call serves
                                    // as a check that throws on invalid text before UpdateLag
                                    // runs.
                                    LagEdit.m_Validator.GetValidatedUserInput(LagEdit.Text);
                                    predecessor.UpdateLag(LagEdit.Text);
                                }
                                catch (Exception ex)
                                {
                                    // Any exception type is caught here, not just
                                    // ArgumentException, and its message is shown as a short
                                    // toast.
                                    Toast.MakeText(AppActivity.GlobalContext, ex.Message, ToastLength.Short).Show();
                                }
                            }
                        },
                        (BaseRowViewHolder instance) => { return !predecessor.Empty(); }
                        );
                }
            }
        }

        /// <summary>
        /// Sets the predecessor for a row to a new value.
        /// </summary>
        /// <param name="predecessor">The predecessor to set the holder to.</param>
        public void SetPredecessor(PredecessorsGridDataset.Predecessor predecessor)
        {
            // All four edit callbacks in OnTouch share this stored reference, so rebinding the
            // holder to another row redirects later edits to the new predecessor.
            this.predecessor = predecessor;
            IdTextView.Text = predecessor.Id.ToString();
            NameTextView.Text = predecessor.Name;
            TypeTextView.Text = predecessor.Type;
            LagTextView.Text = predecessor.Lag;
        }
        #endregion
    }
}
