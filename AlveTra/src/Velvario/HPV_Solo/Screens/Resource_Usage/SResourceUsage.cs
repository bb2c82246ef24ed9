using System;
using AlveTra.Gantt_Chart;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ValdeTra.Mpp;
using Velvario.HPV_Solo.Support_Classes;

namespace Velvario.HPV_Solo.Screens.Resource_Usage
{
	/// <summary>
	/// The resource usage screen: work resources with their assignments in the grid, and each
	/// row's work per timescale period beside it.
	/// </summary>
	public class SResourceUsage : ScreenControl
	{
		public AlveTra.GridControl.GridControl mppTree;
		public ResourceUsageGen resUsage;
		public PanelResUsage panelResUsage = new PanelResUsage();
		public PanelDB panelHeader;
		public HScrollBarAdv hScrollBar;

		public SResourceUsage()
		{
			mppTree = new AlveTra.GridControl.GridControl();
			mppTree.ScreenControlParent = this;
			resUsage = new ResourceUsageGen(mppTree);
			panelHeader = resUsage.panelHeader;
			hScrollBar = resUsage.hScrollBar;
			panelResUsage.resUsage = resUsage;
			panelResUsage.hScrollBar = hScrollBar;
			mppTree.AfterExpand += delegate { ScrollRangeUpdate(); panelResUsage.Invalidate(); };
			mppTree.AfterCollapse += delegate { ScrollRangeUpdate(); panelResUsage.Invalidate(); };
		}

		public override AlveTra.GridControl.GridControl GetGridControl()
		{
			return mppTree;
		}

		public override void Fill(MPPFile file, string viewName)
		{
			base.Fill(file, viewName);
			resUsage.Init(file, View);
		}

		protected override bool PrintsChart { get { return true; } }

		protected override float ChartPrintWidth { get { return resUsage.PrintWidth; } }

		/// <summary>
		/// The timescale over the work per period of the page's rows, from the x of shift after the
		/// project's start on.
		/// </summary>
		protected override void PrintChart(AlveTra.PseudoDrawing.Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, float shift)
		{
			resUsage.Print(g, ox, oy, width, height, firstRow, endRow, shift);
		}

		public override void ScrollVTo(int index)
		{
			base.ScrollVTo(index);
			panelResUsage.Invalidate();
		}
	}
}
