/*
 * Adapts a resource sheet controller found in an existing layout to the PVView contract and to
 * printing. Populate and Depopulate go straight to the controller, and printing wraps the
 * controller's sheet model.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.PVViews;
using ProjectViewer_android.Interfaces;
using View = Android.Views.View;

namespace ProjectViewer_android.Classes.Views.ResourceSheetView
{
	internal class ResourceSheetViewWrapper : PVView, IPrintableView
	{ 
		public NewResourceSheetViewController Controller { get; private set; }
 
		public ResourceSheetViewWrapper(ViewGroup viewGroup)
		{
			this.viewGroup = viewGroup;

			// FindViewById returns null when the layout lacks this id, and every later call
			// through Controller would then throw.
			Controller = viewGroup.FindViewById<NewResourceSheetViewController>(Resource.Id.ResourceSheetController);
		} 

		public override void Depopulate()
		{
			Controller.Depopulate();
		}
		public override void Populate()
		{ 
			Controller.Populate();
		}

		public PrintView GetPrintView()
		{
			return new PrintPclView(Controller.SResourceSheet, Controller.SResourceSheet);
		} 
	}
}
