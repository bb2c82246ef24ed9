/*
 * Shows the view's resources in a grid the screen creates itself. The base screen's fill, scroll,
 * print and item commands reach that grid through GetGridControl, and the grid's
 * resource-information requests are passed on to ShowResourceInfo.
 */
using System;
using AlveTra.Screens;
using ValdeTra.Mpp;

namespace Velvario.HPV_Solo.Screens.Resource_Sheet
{
	/// <summary>
	/// The resource sheet screen: the view's resources in a grid.
	/// </summary>
	public class SResourceSheet : ScreenControl
	{
		public AlveTra.GridControl.GridControl gridControl;
		public Action<Resource> ShowResourceInfo;
		public Action<Resource> ShowResourceInfoNotes;

		public SResourceSheet()
		{
			gridControl = new AlveTra.GridControl.GridControl();
			gridControl.ScreenControlParent = this;
			// The lambda reads ShowResourceInfo when it runs, so a handler set after construction
			// still gets the request; with none set, the request does nothing.
			gridControl.ShowResourceInfo = resource => ShowResourceInfo?.Invoke(resource);
		}

		public override AlveTra.GridControl.GridControl GetGridControl()
		{
			return gridControl;
		}
	}
}
