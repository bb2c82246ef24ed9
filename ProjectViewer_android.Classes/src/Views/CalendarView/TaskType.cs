/*
 * Calendar task kinds with fixed values: Normal 0, ProjectSummary 1, Milestone 2.
 */
namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public enum TaskType
    {
        Normal = 0,
        ProjectSummary = 1,
        Milestone = 2
    }
}
