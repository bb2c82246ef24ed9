/*
 * Builds one resource grid row of white cells, one per width, separated by margins. The first four
 * cells hold read-only labels for name, assignment owner, units and cost, and name, units and cost
 * each also get a hidden editor. On a touch down where CanEdit allows it, each label and editor
 * pair is handed to TriggerEditable with the touch coordinates, a callback that fills the editor
 * and a callback that writes the edited value back through the bound Resource, refreshes the
 * label, and shows a toast on ArgumentException. Units can be edited only for non-cost resources,
 * and cost only for cost resources. SetResource must run before any touch, because the handlers
 * dereference the bound resource.
 */
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using ProjectViewer_android.Classes.Layouts.EditTextWithSpinner;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using System;
using System.Linq;
using static ProjectViewer_android.Classes.AndroidHelper.Convertor;

namespace ProjectViewer_android.Classes.Grid.ResourcesGrid
{
    public class ResourcesGridRowViewHolder : BaseRowViewHolder
    {
        /// <summary>
        /// Null until SetResource is called.
        /// </summary>
        private ResourcesGridDataset.Resource? resource;

        public LinearLayout mRow;
        /// <summary>
        /// One cell per width; the constructor fills cells 0 to 3, so widths needs at least four
        /// entries.
        /// </summary>
        public LinearLayout[] mCells;

        // Fields displayed as editable in the grid
        public readonly TextView NameTextView;
        public readonly SingleEditList NameEdit;

        // Fields - not displayed as editable in the grid
        public readonly TextView AssignmentOwnerTextView;

        // Fields - displayed as editable in the grid
        public readonly TextView UnitsTextView;
        public readonly UnitsUpdAndDown UnitsEdit;

        // Fields - displayed as editable in the grid
        public readonly TextView CostsTextView;
        public readonly EditText CostEdit;

        public ResourcesGridRowViewHolder(View v, float[] widths) : base(v)
        {
            // Stores the system input method service in the base-class field.
            inputMethodManager = (InputMethodManager?)v.Context.GetSystemService(Android.Content.Context.InputMethodService);

            mRow = v.FindViewById<LinearLayout>(Resource.Id.row);
            // The row colour shows through the 2dp margins between the white cells and acts as the
            // grid lines.
            mRow.SetBackgroundColor(AndroidHelper.Compatibility.Context.GetColor(v.Context, Resource.Color.rowAltBackground));

            mCells = new LinearLayout[widths.Length];
            // Each cell has zero width and its own weight, so the cells share the row in
            // proportion: widths {2,1,1,1} give the first cell two fifths of the space.
            for (int i = 0; i < widths.Length; i++)
            {
                mCells[i] = new LinearLayout(v.Context)
                {
                    LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, widths[i])
                };

                // Only the last cell also gets a right margin, which closes the row on that side.
                if (i == widths.Length - 1)
                {
                    ((LinearLayout.LayoutParams)mCells[i].LayoutParameters!).SetMargins(DpToPx(2), 0, DpToPx(2), 0);
                }
                else
                {
                    ((LinearLayout.LayoutParams)mCells[i].LayoutParameters!).SetMargins(DpToPx(2), 0, 0, 0);
                }

                mCells[i].SetBackgroundColor(Color.White);
                mRow.AddView(mCells[i]);
            }

            // Lets the row itself take touches and focus.
            mRow.Clickable = true;
            mRow.Focusable = true;
            mRow.FocusableInTouchMode = true;

            // NAME
            NameTextView = new TextView(v.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent),
                Gravity = Android.Views.GravityFlags.CenterVertical
            };
            NameTextView.SetTextColor(Color.Black);
            NameTextView.SetSingleLine(true);
            NameTextView.SetPadding(DpToPx(2), 0, 0, 0);
            mCells[0].AddView(NameTextView);

            // The editor starts hidden in the same cell as its label.
            NameEdit = new SingleEditList(v.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent)
            };
            NameEdit.SetPadding(DpToPx(2), 0, 0, 0);
            NameEdit.Visibility = Android.Views.ViewStates.Gone;
            mCells[0].AddView(NameEdit);


            // ASSIGN OWNER
            AssignmentOwnerTextView = new TextView(v.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent),
                Gravity = Android.Views.GravityFlags.CenterVertical
            };
            AssignmentOwnerTextView.SetTextColor(Color.Black);
            AssignmentOwnerTextView.SetSingleLine(true);
            AssignmentOwnerTextView.SetPadding(DpToPx(2), 0, 0, 0);
            mCells[1].AddView(AssignmentOwnerTextView);

            // UNITS
            UnitsTextView = new TextView(v.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent),
                Gravity = Android.Views.GravityFlags.CenterVertical
            };
            UnitsTextView.SetTextColor(Color.Black);
            UnitsTextView.SetSingleLine(true);
            UnitsTextView.SetPadding(DpToPx(2), 0, 0, 0);
            mCells[2].AddView(UnitsTextView);

            UnitsEdit = new UnitsUpdAndDown(v.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent)
            };
            // The units editor gets 3dp padding on every side, unlike the 2dp left-only padding of
            // the labels.
            UnitsEdit.SetPadding(DpToPx(3), DpToPx(3), DpToPx(3), DpToPx(3));
            UnitsEdit.Visibility = Android.Views.ViewStates.Gone;
            mCells[2].AddView(UnitsEdit);

            // COSTS
            CostsTextView = new TextView(v.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent),
                Gravity = Android.Views.GravityFlags.CenterVertical
            };
            CostsTextView.SetTextColor(Color.Black);
            CostsTextView.SetSingleLine(true);
            CostsTextView.SetPadding(DpToPx(2), 0, 0, 0);
            mCells[3].AddView(CostsTextView);

            // The cost editor sits hidden in the same cell as its label.
            CostEdit = new EditText(v.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent),
                Gravity = Android.Views.GravityFlags.CenterVertical
            };
            CostEdit.SetTextColor(ContextCompat.GetColorStateList(AppActivity.GlobalContext, Resource.Color.rowEditTextColor));
            CostEdit.SetSingleLine(true);
            CostEdit.SetPadding(DpToPx(2), 0, 0, 0);
            CostEdit.Visibility = Android.Views.ViewStates.Gone;
            CostEdit.TextSize = 15;
            // Clearing the background removes the EditText's default underline, so the editor
            // blends into the cell.
            CostEdit.Background = null;
            mCells[3].AddView(CostEdit);
        }

        /// <summary>
        /// Only the initial Down event acts, and raw screen coordinates are passed on so each pair
        /// can be matched against the touch point.
        /// </summary>
        public override void OnTouch(Android.Views.MotionEvent e)
        {
            if (e.Action == Android.Views.MotionEventActions.Down)
            {
                int x = (int)e.RawX;
                int y = (int)e.RawY;

                if (CanEdit())
                {
                    // Name Field
                    TriggerEditable(NameTextView, NameEdit, x, y, () =>
                    {
                        // Offers every resource in the file, sorted by name; if the bound name is
                        // not in the list, FindIndex gives -1.
                        var resourceNames = AppActivity.MPPFile.AllResources.Cast<ValdeTra.Mpp.Resource>().OrderBy(r => r.Name).Select(r => r.Name).ToList();
                        int selectedIndex = resourceNames.FindIndex(r => string.Equals(r, this.resource!.Name));

                        NameEdit.InitilizeList(selectedIndex, resourceNames);
                    }, () =>
                    {
                        // On close, fire if there is text
                        if (NameEdit.Text.Length == 0)
                        {
                            return;
                        }

                        try
                        {
                            // The label is updated only if UpdateName succeeds; an
                            // ArgumentException leaves the label unchanged and shows its message
                            // as a toast.
                            resource!.UpdateName(NameEdit.Text);
                            NameTextView.Text = resource.Name;
                        }
                        catch (ArgumentException ex)
                        {
                            Android.Widget.Toast.MakeText(AppActivity.GlobalContext, ex.Message, Android.Widget.ToastLength.Long)!.Show();
                        }
                    });

                    // Units Field
                    if (resource!.Type != MPPResourceTypeEnum.Cost)
                    {
                        // The units editor needs the resource type and material label before it is
                        // initialized from the label's current text.
                        TriggerEditable(UnitsTextView, UnitsEdit, x, y, () =>
                        {
                            UnitsEdit.ResourceType = resource.Type;
                            UnitsEdit.MaterialLabel = resource.MaterialLabel;
                            UnitsEdit.Inititialize(UnitsTextView.Text);
                        }, () =>
                        {
                            try
                            {
                                // The editor itself is passed, so the resource reads and checks
                                // its value; on failure the label keeps its old text.
                                resource!.UpdateUnits(UnitsEdit);
                                UnitsTextView.Text = resource.Units;
                            }
                            catch (ArgumentException ex)
                            {
                                Android.Widget.Toast.MakeText(AppActivity.GlobalContext, ex.Message, Android.Widget.ToastLength.Long)!.Show();
                            }
                        }, (instance) =>
                        {
                            // This predicate is true only when the bound resource is not empty.
                            return !this.resource!.Empty();
                        });
                    }


                    // Cost Field
                    if (resource!.Type == MPPResourceTypeEnum.Cost)
                    {
                        // The cost editor starts from the text shown in the label.
                        TriggerEditable(CostsTextView, CostEdit, x, y, () =>
                        {
                            CostEdit.Text = CostsTextView.Text;
                        }, () =>
                        {
                            try
                            {
                                resource!.UpdateCost(CostEdit);
                                CostsTextView.Text = resource.Cost;
                            }
                            catch (ArgumentException ex)
                            {
                                Android.Widget.Toast.MakeText(AppActivity.GlobalContext, ex.Message, Android.Widget.ToastLength.Long)!.Show();
                            }
                        }, (instance) =>
                        {
                            return !this.resource!.Empty();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Copies the four display strings into the labels; the editors are filled only when they
        /// are opened.
        /// </summary>
        public void SetResource(ResourcesGridDataset.Resource resource)
        {
            this.resource = resource;

            NameTextView.Text = resource.Name;
            AssignmentOwnerTextView.Text = resource.AssignmentOwner;
            UnitsTextView.Text = resource.Units;
            CostsTextView.Text = resource.Cost;
        }
    }
}
