/*
 * Shows a Gantt chart as a vertical layout: a timescale strip on top and a chart drawing view
 * below, both driven by one shared gantt control model. Initialize builds the two children once
 * and sizes the timescale from the active view's timescale height times a display scale. Unless
 * printing, it also routes the model's redraw, info dialog and zoom callbacks to this view.
 * NewGanttView draws the model in unscaled units by dividing its pixel size by Scale, and turns
 * drag gestures into scroll bar values on the model. Resize recomputes child heights from the
 * timescale height.
 */
using System;
using AlveTra.Gantt_Chart;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using Java.Lang;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.Views.ImageViews;
using Graphics = AlveTra.PseudoDrawing.Graphics;
using Size = AlveTra.PseudoDrawing.Size;
using Android.Runtime;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.Util;
using Android.Content;
using AndroidX.Core.Content;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
	public class NewGanttControl : LinearLayout
	{
		public SGanttChart sGanttChart;
		public GanttControl ganttControl;
		NewGanttView ganttView;
		TimescaleView timeScaleView;
		NewGridControl gridControl;

		private float scale = 1;
		public float Scale
		{
			get => scale;
			// The setter passes the value to both children and dereferences them, so it must be
			// set only after Initialize has created them.
			set
			{
				scale = value;
				ganttView.Scale = scale;
				timeScaleView.Scale = scale;
			}
		}

		public NewGanttControl (Context context) : this(context, null)
		{ }

		public NewGanttControl (Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{ }

		public NewGanttControl (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{ }

		protected NewGanttControl (IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{ }

		public void Initialize (SGanttChart sGanttChart, NewGridControl gridControl, bool forPrint = false)
		{
			// The null check makes Initialize take effect only once; later calls with another
			// chart are ignored.
			if (this.sGanttChart == null)
			{
				Orientation = Orientation.Vertical;
				this.sGanttChart = sGanttChart;
				ganttControl = sGanttChart.ganttControl;
				this.gridControl = gridControl;
				Background = ContextCompat.GetDrawable(Context, Resource.Color.pinstripe);
				SetPadding(AndroidHelper.Convertor.DpToPx(1), 0, 0, 0);
				timeScaleView = new TimescaleView(Context);
				// Only the timescale's own scale is set here; this control's Scale stays at its
				// current value. For example, density 2, zoom 1 and normalized scale 1 give 2, so
				// a timescale height of 40 becomes 80 px.
				timeScaleView.Scale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
				var height = (int)(AppActivity.MPPFile.ActiveViewData.Timescale.Height * timeScaleView.Scale);
				timeScaleView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, height);
				timeScaleView.Initialize(sGanttChart.ganttControl.panelHeader, sGanttChart.ganttControl.panelTasks, sGanttChart.ganttControl.mHeader, sGanttChart.ganttControl.hScrollBar, forPrint);
				AddView(timeScaleView);

				ganttView = new NewGanttView(Context);
				ganttView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
				ganttView.Initialize(sGanttChart, forPrint);
				AddView(ganttView);

				if (!forPrint)
				{
					// Print instances get no callbacks, so the model never calls back into them
					// for redraws, dialogs or zoom.
					ganttControl.OnInvalidate = () => Invalidate();
					ganttControl.OnShowBarStyleDialog = (task) => PresentInfoDialogForMPPItem(task);
					ganttControl.OnShowTaskInfoDialog = (task) => PresentInfoDialogForMPPItem(task);
					ganttControl.ShowZoomGantt = (timescale, datePattern, tasks, earliestStart, projectFinish, widthZoom, usage) => TabletMainActivity.ShowZoom(timescale, datePattern, tasks, earliestStart, projectFinish, widthZoom, usage);
				}
			}
		}

		/// <summary>
		/// Opens the info dialog that matches the item's runtime type; items of any other type open
		/// nothing. Tasks and resources use the tablet activity when there is one, otherwise the
		/// phone activity. Assignments choose by the IsTablet flag instead. Nothing happens when
		/// CanOpenInfoDialog returns false.
		/// </summary>
		public static void PresentInfoDialogForMPPItem (object mppItem)
		{
			if (!AppActivity.CanOpenInfoDialog())
			{
				return;
			}

			if (mppItem is global::ValdeTra.Mpp.Task task)
			{
				if (AppActivity.TabletActivity != null)
				{
					new TaskInfoDialog(AppActivity.TabletActivity, task, 1, false).Show(AppActivity.TabletActivity.FragmentManager, "TaskInfo Dialog");
				}
				else
				{
					new TaskInfoDialog(AppActivity.PhoneActivity, task, 1, false).Show(AppActivity.PhoneActivity.FragmentManager, "TaskInfo Dialog");
				}
			}

			if (mppItem is global::ValdeTra.Mpp.Resource resource)
			{
				if (AppActivity.TabletActivity != null)
				{
					new ResourceInfoDialog(AppActivity.TabletActivity, resource, 1, false).Show(AppActivity.TabletActivity.FragmentManager, "ResourceInfo Dialog");
				}
				else
				{
					new ResourceInfoDialog(AppActivity.PhoneActivity, resource, 1, false).Show(AppActivity.PhoneActivity.FragmentManager, "ResourceInfo Dialog");
				}
			}

			if (mppItem is global::ValdeTra.Mpp.ResourceAssignment assignment)
			{
				if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
				{
					new AssignmentInfoDialog(mppItem, AppActivity.MPPFile, AppActivity.TabletActivity).Show(AppActivity.TabletActivity.FragmentManager, "ResourceInfo Dialog");
				}
				else
				{
					new AssignmentInfoDialog(mppItem, AppActivity.MPPFile, AppActivity.PhoneActivity).Show(AppActivity.PhoneActivity.FragmentManager, "ResourceInfo Dialog");
				}
			}
		}

		public void Resize ()
		{
			if (ganttView != null && timeScaleView != null)
			{
				// Before the first layout Height is 0, so the chart height is left as it is. For
				// example, Height 900 with a timescale height of 40 and Scale 2 gives the chart
				// 820 px.
				if (Height != 0)
				{
					ganttView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, (int)(Height - ganttControl.gantt.mTimescale.Height * Scale));
				}

				ganttView.Resize();
				timeScaleView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, (int)(ganttControl.gantt.mTimescale.Height * Scale));
				timeScaleView.Resize();
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (ganttControl != null)
			{
				// The callback is replaced with an empty action rather than cleared, so the model
				// still holds a callable delegate but it no longer refers to this view.
				ganttControl.OnInvalidate = () =>
				{ };
			}

			ganttControl = null;
			ganttView = null;
			timeScaleView = null;

			base.Dispose(disposing);
		}

		public override void Invalidate ()
		{
			// The null-conditional calls are needed because Dispose sets both children to null.
			ganttView?.Invalidate();
			timeScaleView?.Invalidate();
			base.Invalidate();
		}
	}

	class NewGanttView : View
	{
		public SGanttChart sGanttChart;
		public GanttControl ganttControl;
		/// <summary>
		/// Cleared after each draw in OnDraw.
		/// </summary>
		public bool MultipleInvalidate;
		ProjectViewer_android.Classes.Drawing.AndroidGraphics graph;
		bool forPrint;

		private float scale = 1;
		public float Scale
		{
			get => scale;
			set
			{
				scale = value;
				if (graph != null)
				{
					graph.scale = scale;
				}
			}
		}

		public NewGanttView (Context context) : this(context, null)
		{ }

		public NewGanttView (Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{ }

		public NewGanttView (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			// Only the context constructors create the graphics wrapper; the handle constructor
			// leaves it null, and Resize then returns early.
			graph = new AndroidGraphics ();
			graph.scale = Scale;
		}

		protected NewGanttView (IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{ }

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout(changed, left, top, right, bottom);
		}

		public void Initialize (SGanttChart sGanttChart, bool forPrint = false)
		{
			// forPrint is updated on every call, but the model and its invalidate callback are
			// bound only on the first call.
			this.forPrint = forPrint;
			if (this.sGanttChart == null)
			{
				this.sGanttChart = sGanttChart;
				ganttControl = sGanttChart.ganttControl;

				Resize();
				if (!forPrint)
				{
					ganttControl.panelTasks.OnInvalidate = () => Invalidate();
				}
			}
		}

		protected override void OnDraw (Android.Graphics.Canvas rect)
		{
			graph.Canvas = rect;
			if (graph == null)
			{
				return;
			}
			// Pixels are turned into unscaled model units; for example, Width 1000 at Scale 2
			// gives 500. The clip bounds and panel size all use these units.
			var visibleWidth = (int)(Width / Scale);
			var visibleHeight = (int)(Height / Scale);
			graph.Clip = new AlveTra.Rectangle(0, 0, visibleWidth, visibleHeight);
			graph.VisibleClipBounds = new AlveTra.Rectangle(0, 0, visibleWidth, visibleHeight);
			graph.ClipBounds = new AlveTra.Rectangle(0, 0, visibleWidth, visibleHeight);
			ganttControl.panelTasks.Size = new Size(visibleWidth, visibleHeight);
			ganttControl.gantt.Draw(graph, visibleHeight);
			MultipleInvalidate = false;
			graph.Canvas = null;
		}


		/// <summary>
		/// The drag state holds the touch start point and the scroll values at that point. Both are
		/// rebased after each applied scroll step, so movement is measured in increments.
		/// </summary>
		float startXLocation = 0;
		float hScrollValue = 0;
		float startYLocation = 0;
		float vScrollValue = 0;
		DateTime lastDown;
		public override bool OnTouchEvent (MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					{
						// A second down within 250 ms is a double tap: the bar under it opens its task.
						if ((DateTime.Now - lastDown).TotalMilliseconds <= 250)
							ganttControl.OnDoubleClick(new AlveTra.PseudoInteractions.MouseEventArgs(MouseButtons.Left, 2, (int)(e.GetX() / Scale), (int)(e.GetY() / Scale), 0));
						lastDown = DateTime.Now;
						vScrollValue = sGanttChart.vScrollBar.Value;
						startYLocation = e.GetY();
						hScrollValue = ganttControl.hScrollBar.Value;
						startXLocation = e.GetX();
						// Returning true on Down is what lets this view receive the Move events
						// that follow.
						return true;
					}
				case MotionEventActions.Move:
					{
						var deltaY = startYLocation - e.GetY();
						// Every 25 px of vertical drag, divided by Scale, moves one row. For
						// example, 100 px at Scale 2 moves 2 rows. The result is clamped between 0
						// and the scroll bar's Maximum.
						var newValue = vScrollValue + (deltaY / 25f / Scale);
						if (newValue < 0)
						{
							newValue = 0;
						}

						if (newValue >= sGanttChart.vScrollBar.Maximum)
						{
							newValue = sGanttChart.vScrollBar.Maximum;
						}

						var deltaX = startXLocation - e.GetX();
						// Horizontal drag uses 20 px per step. For example, 100 px at Scale 1
						// gives 5, clamped between the scroll bar's Minimum and Maximum.
						var newValueX = hScrollValue + (deltaX / 20f / Scale);
						if (newValueX < ganttControl.hScrollBar.Minimum)
						{
							newValueX = ganttControl.hScrollBar.Minimum;
						}

						if (newValueX >= ganttControl.hScrollBar.Maximum)
						{
							newValueX = ganttControl.hScrollBar.Maximum;
						}

						// Value is an int, so a step is applied only once the change reaches about
						// one unit. The saved value keeps the float, so the fraction carries over;
						// for example, 2.6 sets Value to 2 and keeps 2.6 as the new base.
						if (Java.Lang.Math.Abs(sGanttChart.vScrollBar.Value - newValue) > 0.99)
						{
							sGanttChart.vScrollBar.RaiseEvents = true;
							sGanttChart.vScrollBar.Value = (int)newValue;
							startYLocation = e.GetY();
							vScrollValue = newValue;
						}

						if (Java.Lang.Math.Abs(ganttControl.hScrollBar.Value - newValueX) >= 1)
						{
							ganttControl.hScrollBar.RaiseEvents = true;
							ganttControl.hScrollBar.Value = (int)newValueX;
							startXLocation = e.GetX();
							hScrollValue = newValueX;
						}

						break;
					}
			}

			// Move and all other actions also go to the base handler.
			return base.OnTouchEvent(e);
		}

		public void Resize ()
		{
			if (graph == null)
			{
				return;
			}

			// The graphics surface is cleared to white before the panel is resized to the view's
			// size in unscaled units.
			graph.Clear(Color.White);
			ganttControl.panelTasks.Size = new Size((int)(Width / Scale), (int)(Height / Scale));
		}
	}
}
