/*
 * Tracks when the soft keyboard opens or closes over a grid view, and keeps the grid's edit
 * control visible. It does this on every global layout pass by comparing the bottom of the
 * window's visible frame with the screen height. When the keyboard opens and the edit control sits
 * at or below the grid's bottom edge, it saves the vertical scroll position and focused cell. It
 * then resizes the grid, scrolls the cell into view and moves the edit control onto it. If the
 * control would still fall under the keyboard, the cell text is edited in a multi-line dialog
 * instead. When the keyboard closes, it resizes the grid and restores the saved scroll position,
 * selection and edit control position.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AlveTra.PseudoDrawing;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Grid;
using ProjectViewer_android.Classes.Velvario;
using ProjectViewer_android.Interfaces;
using Android.Runtime;
using Java.Lang;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
	public class KeyboardGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
	{
		private View view;
		/// <summary>
		/// Layout callbacks fire repeatedly, so this flag makes sure each open and each close is
		/// handled only once.
		/// </summary>
		private bool isKeyboardOn;
		AlveTra.GridControl.TCell previousCell = null;
		View editControl;
		/// <summary>
		/// -1 means nothing is saved. It is set only when the open branch had to move the edit
		/// control, and the close branch restores state only when it is above -1.
		/// </summary>
		int previousScrollPosition = -1;

		public KeyboardGlobalLayoutListener (View view)
		{
			this.view = view;
			this.isKeyboardOn = false;
		}

		public void OnGlobalLayout ()
		{
			// Ensure the view object exists
			if (view == null)
			{
				return;
			}

			// Nothing is done once the managed view no longer has a live Java peer.
			if (!PeerConnectionHelper.HasPeerConnection(view))
			{
				return;
			}

			// Find the height of the viewport
			Rect r = new Rect();
			view.GetWindowVisibleDisplayFrame(r);

			// Based on the height of the viewport decide if the keyboard has been
			// opened
			var grid = (NewGridControl)view;

			var heightStatus = r.Bottom;

			var maxHeight = ProjectViewer_android.Classes.AndroidHelper.Application.Screen.Height.Px;

			// A visible bottom edge that differs from the screen height counts as an open
			// keyboard. For example, with a screen height of 1920 and a visible bottom of 1100,
			// the open branch runs once.
			if ((heightStatus != maxHeight) && (!isKeyboardOn))
			{
				// keyboard is opened
				isKeyboardOn = true;
				editControl = grid.EditControl;

				// The control is acted on only when its Y is at or past the grid's height, meaning
				// it is hidden below the visible grid.
				if ((grid.EditControl != null) && (grid.EditControl.GetY () >= ((View)grid).Height))
				{
					previousScrollPosition = grid.screenControl.VScrollBarValue;

					grid.Resize();
					grid.screenControl.Invalidate(true);
					grid.gridControl.EnsureVisible(grid.gridControl.FocusedCell);
					var cellLocation = grid.gridControl.GetCellLocation(grid.gridControl.FocusedCell);
					// Cell locations are in unscaled grid units, so they are offset by one and
					// multiplied by the grid scale. For example, X 40 at scale 2 gives 82 px.
					grid.EditControl.SetX((cellLocation.X + 1) * grid.scale);
					grid.EditControl.SetY((cellLocation.Y + 1) * grid.scale);
					previousCell = grid.gridControl.FocusedCell;

					int[] location = new int[2];
					grid.EditControl.GetLocationOnScreen(location);

					// If a full row's height below the control's screen top still passes the
					// visible bottom, the dialog is used instead of inline editing.
					if ((location[1] + Convertor.DpToPx(AppActivity.UniversalRowHeight)) > r.Bottom)
					{
						var alert = new AlertDialog.Builder(AppActivity.GlobalContext, 16974065);
						AlertDialog dialog = null;

						EditText input;

						input = new CustomEditText(AppActivity.GlobalContext);
						input.SetSingleLine(false);
						input.SetMaxLines(8);
						input.SetBackgroundColor(Android.Graphics.Color.Transparent);

						input.Text = grid.gridControl.FocusedCell.Text;
						var padding = Convertor.DpToPx(10);
						input.SetPadding(padding, padding, padding, padding);

						alert.SetView(input);

						alert.SetPositiveButton(AppActivity.Internationalize("kOK"), (a, b) =>
						{
							// The dialog variable is assigned by Create before Show, so both
							// button handlers can dismiss it.
							dialog.Dismiss();

							if (grid.EditControl != null)
							{
 								var inputManager = (InputMethodManager)AppActivity.GetActivity().GetSystemService(Context.InputMethodService);
								inputManager.HideSoftInputFromWindow((grid as NewGridControl).EditControl.WindowToken, HideSoftInputFlags.None);
							}

							if (grid.EditControl is IEditControl editControl)
							{
								// Only OK copies the dialog's text into the edit control; Cancel
								// just hides the keyboard and clears focus.
								editControl.GetEditText().Text = input.Text;
								editControl.GetEditText().ClearFocus();
							}
						});

						alert.SetNegativeButton(AppActivity.Internationalize("kCancel"), (a, b) =>
						{
							dialog.Dismiss();

							if (grid.EditControl != null)
							{
								var inputManager = (InputMethodManager)AppActivity.GetActivity().GetSystemService(Context.InputMethodService);
								inputManager.HideSoftInputFromWindow((grid as NewGridControl).EditControl.WindowToken, HideSoftInputFlags.None);
							}
							if (grid.EditControl is IEditControl editControl)
							{
								editControl.GetEditText().ClearFocus();
							}
						});

						dialog = alert.Create();
						dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
						dialog.Show();
					}
				}
			}
			else if (isKeyboardOn && r.Bottom == maxHeight)
			{
				// keyboard is closed
				isKeyboardOn = false;
				grid.Resize();
				grid.screenControl.Invalidate(true);
				// The restore runs only if the open branch saved a scroll position.
				if (previousScrollPosition > -1)
				{
					grid.screenControl.ScrollVTo(previousScrollPosition);
					if (previousCell != null)
					{
						grid.gridControl.SelectCell(previousCell);
						// The saved edit control may have lost its Java peer since the keyboard
						// opened, so it is checked before being moved.
						if ((editControl != null) && (PeerConnectionHelper.HasPeerConnection(editControl)))
						{
							var cellLocation = grid.gridControl.GetCellLocation(previousCell);
							editControl.SetX(((cellLocation.X + 1) * grid.scale));
							editControl.SetY(((cellLocation.Y + 1) * grid.scale));
						}
					}

					previousScrollPosition = -1;
					previousCell = null;
				}
			}
		}
	}
}
