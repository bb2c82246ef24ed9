using System;
using AlveTra.Gantt_Chart;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ValdeTra.Mpp;
using Velvario.HPV_Solo.Support_Classes;

namespace Velvario.HPV_Solo.Screens.Task_Usage
{
	/// <summary>
	/// The task usage screen: tasks with their assignments in the grid, and each row's work per
	/// timescale period beside it.
	/// </summary>
	public class STaskUsage : ScreenControl
	{
		public AlveTra.GridControl.GridControl mppTree;
		public ResourceUsageGen taskUsage;
		public PanelTaskUsage panelTaskUsage = new PanelTaskUsage();
		public PanelDB panelHeader;
		public HScrollBarAdv hScrollBarTaskUsage;
		public VScrollBarAdv vScrollBarTaskUsage;

		public STaskUsage()
		{
			mppTree = new AlveTra.GridControl.GridControl();
			mppTree.ScreenControlParent = this;
			taskUsage = new ResourceUsageGen(mppTree);
			panelHeader = taskUsage.panelHeader;
			hScrollBarTaskUsage = taskUsage.hScrollBar;
			vScrollBarTaskUsage = vScrollBar;
			panelTaskUsage.taskUsage = taskUsage;
			mppTree.AfterExpand += delegate { ScrollRangeUpdate(); panelTaskUsage.Invalidate(); };
			mppTree.AfterCollapse += delegate { ScrollRangeUpdate(); panelTaskUsage.Invalidate(); };
		}

		public override AlveTra.GridControl.GridControl GetGridControl()
		{
			return mppTree;
		}

		/// <summary>
		/// The grid takes the view's tasks, each with its assignments under it.
		/// </summary>
		public override void Fill(MPPFile file, string viewName)
		{
			mFile = file;
			if (View == null)
				View = file.ActiveViewData;
			View.Fill(file, viewName);
			View.AllTasks = View.AllFiltredTasks;
			mppTree.Init(file, View, (ValdeTra.Support.Collections.ArrayList)AllTasks.Clone());
			taskUsage.Init(file, View);
			ScrollRangeUpdate();
		}

		protected override bool PrintsChart { get { return true; } }

		protected override float ChartPrintWidth { get { return taskUsage.PrintWidth; } }

		/// <summary>
		/// The timescale over the work per period of the page's rows, from the x of shift after the
		/// project's start on.
		/// </summary>
		protected override void PrintChart(AlveTra.PseudoDrawing.Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, float shift)
		{
			taskUsage.Print(g, ox, oy, width, height, firstRow, endRow, shift);
		}

		public override void ScrollVTo(int index)
		{
			base.ScrollVTo(index);
			panelTaskUsage.Invalidate();
		}
	}

	/// <summary>
	/// The panel the task usage values are painted in.
	/// </summary>
	public class PanelTaskUsage : AlveTra.PseudoInteractions.Panel
	{
		public ResourceUsageGen taskUsage;
	}
}
