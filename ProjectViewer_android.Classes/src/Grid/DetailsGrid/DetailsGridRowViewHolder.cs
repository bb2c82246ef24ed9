/*
 * Renders one details row as weighted white cells, with the From and To text in the first two
 * cells, and turns a cell into an inline editor through a sequence of taps. Every down touch is
 * checked against both cells. A first tap inside a cell highlights it, and a second tap swaps its
 * text view for a lazily created EditText and shows the keyboard. A touch outside an open editor
 * hides it, copies its text back and reports it through grid.UpdateData as column 1 or 2. phases
 * holds this state for each cell, and SetData resets it whenever the holder is rebound.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid;

namespace ProjectViewer_android.Classes.Grid.DetailsGrid
{
	public class DetailsGridRowViewHolder : RecyclerView.ViewHolder
	{
		protected InputMethodManager inputMethodManager;

		public LinearLayout mRow;
		public LinearLayout[] mCells;

		public readonly TextView FromTextView;
		public EditText FromEditText;
		public readonly TextView ToTextView;
		public EditText ToEditText;

		private GridItem item;

		private readonly DetailsGrid grid;

		public EventHandler RowSelected;

		/// <summary>
		/// Tap state for each cell: index 0 is From and index 1 is To.
		/// </summary>
		public ClickPhase[] phases = new ClickPhase[2];

		public DetailsGridRowViewHolder(View v, float[] widths, DetailsGrid grid) : base(v)
		{
			inputMethodManager = (InputMethodManager)v.Context.GetSystemService(Android.Content.Context.InputMethodService);
			this.grid = grid;

			// Any tap inside a visible cell raises RowSelected, which makes this row the grid's
			// selected index.
			RowSelected += CellClicked;

			mRow = (LinearLayout)v.FindViewById(Resource.Id.ds_row);
			mRow.SetBackgroundColor(Compatibility.Context.GetColor(v.Context, Resource.Color.lightGrey));

			mCells = new LinearLayout[widths.Length];

			for (int i = 0; i < widths.Length; i++)
			{
				mCells[i] = new LinearLayout(v.Context);

				mCells[i].LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, widths[i]);
				// Every cell has a 2 dp gap on its left, and only the last cell also gets one on
				// its right, so the row ends with a gap.
				if (i == widths.Length - 1)
				{
					((LinearLayout.LayoutParams)mCells[i].LayoutParameters).SetMargins(Convertor.DpToPx(2), 0, Convertor.DpToPx(2), 0);
				}
				else
				{
					((LinearLayout.LayoutParams)mCells[i].LayoutParameters).SetMargins(Convertor.DpToPx(2), 0, 0, 0);
				}
				mCells[i].SetBackgroundColor(Color.White);
				mRow.AddView(mCells[i]);
			}

			FromTextView = new TextView(v.Context);
			FromTextView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			FromTextView.Gravity = GravityFlags.CenterVertical;
			FromTextView.SetTextColor(Color.Black);
			FromTextView.SetSingleLine(true);
			FromTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
			// Cells 0 and 1 are assumed to exist, so widths needs at least two entries.
			mCells[0].AddView(FromTextView);

			ToTextView = new TextView(v.Context);
			ToTextView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			ToTextView.Gravity = GravityFlags.CenterVertical;
			ToTextView.SetTextColor(Color.Black);
			ToTextView.SetSingleLine(true);
			ToTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
			mCells[1].AddView(ToTextView);
		}

		protected bool CanEdit()
		{
			return grid.IsEditable;
		}

		private void CellClicked(object sender, EventArgs ev)
		{
			grid.SelectedIndex = AdapterPosition;
		}

		public void OnTouch(MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				// Raw coordinates are relative to the screen, which matches the rectangles
				// GetScreenCoordsOf builds from GetLocationOnScreen.
				int x = (int)e.RawX, y = (int)e.RawY;

				// Both cells are checked on each touch, so a tap in one cell closes the editor or
				// clears the highlight of the other.
				TriggerEditable(FromTextView, FromEditText, x, y,
					populateEditField: () =>
					{
						FromEditText.Text = FromTextView.Text;
					},
					updateData: () =>
					{
						FromTextView.Text = FromEditText.Text;
						// From is reported as column 1 and To as column 2, together with the row's
						// current adapter position.
						grid.UpdateData?.Invoke(AdapterPosition, 1, FromTextView.Text);
					});
				TriggerEditable(ToTextView, ToEditText, x, y,
					populateEditField: () =>
					{
						ToEditText.Text = ToTextView.Text;
					},
					updateData: () =>
					{
						ToTextView.Text = ToEditText.Text;
						grid.UpdateData?.Invoke(AdapterPosition, 2, ToTextView.Text);
					});
			}
		}

		public static void GetScreenCoordsOf(View v, Rect r)
		{
			try
			{
				int[] location = new int[2];
				v.GetLocationOnScreen(location);
				r.Left = location[0];
				r.Top = location[1];
				r.Right = r.Left + v.Width;
				r.Bottom = r.Top + v.Height;
			}
			catch
			{
				// On failure the rect is empty. Its zero width skips the editor check in
				// TriggerEditable, and an empty rect contains no point.
				r.Left = 0;
				r.Top = 0;
				r.Right = 0;
				r.Bottom = 0;
			}
		}

		public void TriggerEditable(View placeholderView, View editableView, int clickX, int clickY, Action populateEditField = null, Action updateData = null)
		{
			Rect r = new Rect();
			try
			{
				// The editor is closed only when it exists, has a nonzero laid-out size, is
				// showing and the tap falls outside it. Closing it commits its text through
				// updateData.
				if (editableView != null)
				{
					GetScreenCoordsOf(editableView, r);
					if (r.Width() > 0 && r.Height() > 0
						&& editableView.Visibility == ViewStates.Visible && !r.Contains(clickX, clickY))
					{
						if (editableView == FromEditText)
						{
							phases[0] = ClickPhase.NotSelected;
						}
						else if (editableView == ToEditText)
						{
							phases[1] = ClickPhase.NotSelected;
						}

						((View)editableView.Parent).SetBackgroundColor(Color.White);
						editableView.ClearFocus();
						inputMethodManager.HideSoftInputFromWindow(ItemView.WindowToken, 0);
						editableView.Visibility = ViewStates.Gone;
						placeholderView.Visibility = ViewStates.Visible;
						if (updateData != null)
						{
							updateData();
						}
					}
				}

				GetScreenCoordsOf(placeholderView, r);
				// A highlighted cell whose editor is not open loses its highlight when the tap
				// lands elsewhere.
				if ((Equals(placeholderView, FromTextView) && phases[0] == ClickPhase.Selected) && !r.Contains(clickX, clickY))
				{
					phases[0] = ClickPhase.NotSelected;
					((View)placeholderView.Parent).SetBackgroundColor(Color.White);
				}
				else if (Equals(placeholderView, ToTextView) && phases[1] == ClickPhase.Selected && !r.Contains(clickX, clickY))
				{
					phases[1] = ClickPhase.NotSelected;
					((View)placeholderView.Parent).SetBackgroundColor(Color.White);
				}

				// Taps inside the cell count only while the text view is showing. Once the editor
				// is open the placeholder is gone, so further taps inside it leave the state
				// unchanged.
				if (placeholderView.Visibility == ViewStates.Visible && r.Contains(clickX, clickY))
				{
					RowSelected?.Invoke(null, null);

					if (Equals(placeholderView, FromTextView))
					{
						// A child count of one means only the text view is present, so the editor
						// is created once per cell and added hidden. The local editableView is
						// updated because the caller passed the field, which was null until now.
						if (mCells[0].ChildCount == 1)
						{
							FromEditText = new EditText(AppActivity.GlobalContext);
							FromEditText.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
							FromEditText.Gravity = GravityFlags.CenterVertical;
							FromEditText.SetTextColor(ContextCompat.GetColorStateList(AppActivity.GlobalContext, Resource.Color.lightGrey));
							FromEditText.SetSingleLine(true);
							FromEditText.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
							FromEditText.Visibility = ViewStates.Gone;
							FromEditText.TextSize = 15;
							FromEditText.Background = null;
							editableView = FromEditText;
							mCells[0].AddView(FromEditText);
						}
					}
					else if (Equals(placeholderView, ToTextView))
					{
						if (mCells[1].ChildCount == 1)
						{
							ToEditText = new EditText(AppActivity.GlobalContext);
							ToEditText.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
							ToEditText.Gravity = GravityFlags.CenterVertical;
							ToEditText.SetTextColor(ContextCompat.GetColorStateList(AppActivity.GlobalContext, Resource.Color.lightGrey));
							ToEditText.SetSingleLine(true);
							ToEditText.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
							ToEditText.Visibility = ViewStates.Gone;
							ToEditText.TextSize = 15;
							ToEditText.Background = null;
							editableView = ToEditText;
							mCells[1].AddView(ToEditText);
						}
					}

					// The phases move from NotSelected to Selected to ShowControl. For example,
					// the first tap on From highlights cell 0, and the second copies its text into
					// the editor, shows and focuses the editor and forces the keyboard open.
					if (Equals(placeholderView, FromTextView) && phases[0] == ClickPhase.NotSelected)
					{
						phases[0] = ClickPhase.Selected;
						((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.cell_shape_selected);
					}
					else if (Equals(placeholderView, ToTextView) && phases[1] == ClickPhase.NotSelected)
					{
						phases[1] = ClickPhase.Selected;
						((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.cell_shape_selected);
					}
					else if (Equals(placeholderView, FromTextView) && phases[0] == ClickPhase.Selected)
					{
						phases[0] = ClickPhase.ShowControl;
						ReverseVisibility(populateEditField, placeholderView, editableView);

						editableView.RequestFocus();
						inputMethodManager.ShowSoftInput(editableView, ShowFlags.Forced);
					}
					else if (Equals(placeholderView, ToTextView) && phases[1] == ClickPhase.Selected)
					{
						phases[1] = ClickPhase.ShowControl;
						ReverseVisibility(populateEditField, placeholderView, editableView);

						editableView.RequestFocus();
						inputMethodManager.ShowSoftInput(editableView, ShowFlags.Forced);
					}
				}
			}
			catch
			{ }
			// The catch swallows every exception, so execution always reaches this Dispose.
			r.Dispose();
		}

		/// <summary>
		/// Hides the editor without copying its text back, so any pending edit is dropped.
		/// </summary>
		private void HideEditor(EditText editText)
		{
			if (editText != null && editText.Visibility == ViewStates.Visible)
			{
				editText.ClearFocus();
				inputMethodManager.HideSoftInputFromWindow(ItemView.WindowToken, 0);
				editText.Visibility = ViewStates.Gone;
			}
		}

		private void ReverseVisibility(Action populateEditField, View placeholderView, View editableView)
		{
			if (populateEditField != null)
			{
				populateEditField();
			}
			placeholderView.Visibility = ViewStates.Gone;
			editableView.Visibility = ViewStates.Visible;
		}

		public void SetData(Object item)
		{
			// A null item leaves the previous contents and state in place.
			if (item == null)
			{
				return;
			}
			this.item = (GridItem)item;

			// Holders are reused for other positions, so any highlight or open editor left from
			// the previous item is cleared before the new values are shown.
			phases[0] = ClickPhase.NotSelected;
			phases[1] = ClickPhase.NotSelected;
			mCells[0].SetBackgroundColor(Color.White);
			mCells[1].SetBackgroundColor(Color.White);
			HideEditor(FromEditText);
			HideEditor(ToEditText);
			FromTextView.Visibility = ViewStates.Visible;
			ToTextView.Visibility = ViewStates.Visible;

			FromTextView.Text = ((GridItem)item)[(int)GridInfoColumnName.From];
			ToTextView.Text = ((GridItem)item)[(int)GridInfoColumnName.To];
		}
	}
}
