using System;
using AlveTra.Screens;
using ValdeTra.Mpp;

namespace Velvario.HPV_Solo.Screens.Task_Sheet
{
	/// <summary>
	/// The task sheet screen: the view's tasks in a grid, without a chart.
	/// </summary>
	public class STaskSheet : ScreenControl
	{
		public AlveTra.GridControl.GridControl gridControl;
		public Action<Task> ShowTaskInfo;
		public Action<Task> ShowTaskInfoNotes;
		public Action<Task, bool> ShowRecurringTaskInfo;

		public STaskSheet()
		{
			gridControl = new AlveTra.GridControl.GridControl();
			gridControl.ScreenControlParent = this;
			gridControl.ShowTaskInfo = (task, field) =>
			{
				if (field is int && (int)field == FieldConstants.TASK_NOTES)
					ShowTaskInfoNotes?.Invoke(task);
				else
					ShowTaskInfo?.Invoke(task);
			};
			gridControl.ShowReccuringTaskInfo = task => ShowRecurringTaskInfo?.Invoke(task, false);
			gridControl.AfterExpand += delegate { ScrollRangeUpdate(); };
			gridControl.AfterCollapse += delegate { ScrollRangeUpdate(); };
		}

		public override AlveTra.GridControl.GridControl GetGridControl()
		{
			return gridControl;
		}

		/// <summary>
		/// The grid lists only Gantt-type screens' tasks by itself, so the sheet hands it the
		/// view's tasks.
		/// </summary>
		public override void Fill(MPPFile file, string viewName)
		{
			mFile = file;
			if (View == null)
				View = file.ActiveViewData;
			gridControl.ScreenControlParent = this;
			gridControl.Init(file, View, (ValdeTra.Support.Collections.ArrayList)AllTasks.Clone());
			ScrollRangeUpdate();
		}
	}
}
