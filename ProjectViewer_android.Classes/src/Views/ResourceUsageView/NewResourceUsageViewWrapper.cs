/*
 * Builds its own full-size RelativeLayout holding a new resource usage controller, rather than
 * finding one in an existing layout. Populate and Depopulate forward directly to that controller,
 * and GetPrintView wraps its ScreenControl for printing. The controller exists from construction,
 * so the wrapper is usable right away.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Velvario.HPV_Solo;
using Velvario.HPV_Solo.Screens.Resource_Usage;
using AlveTra.Screens;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.PVViews;
using ProjectViewer_android.Interfaces;
using Button = Android.Widget.Button;
using Debug = System.Diagnostics.Debug;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;

namespace ProjectViewer_android.Classes.Views.ResourceUsageView
{
	public class NewResourceUsageViewWrapper : PVView, IPrintableView
	{
		public readonly NewResourceUsageViewController Controller;
		public NewResourceUsageViewWrapper(Context context)
		{
			// Both the container and the controller match their parent's size, so the controller
			// fills whatever space the container is given.
			viewGroup = new RelativeLayout(context) {LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)};
			 
			Controller = new NewResourceUsageViewController(context);

			viewGroup.AddView(Controller, new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public override void Populate()
		{
			Controller.Populate();
		}

		public override void Depopulate()
		{
			Controller.Depopulate();
		}

		public PrintView GetPrintView()
		{
			// The same ScreenControl is passed as both arguments, mirroring the resource sheet
			// wrapper.
			return new PrintPclView(Controller.ScreenControl, Controller.ScreenControl);
		}
	}
}
