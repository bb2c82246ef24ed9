/*
 * Classifies a view's screen type as either a resource view or a task view.
 */
using ValdeTra.Mpp;

namespace ValdeTra.support.CopyPasteCutDelete {
    class Utils
    {
        public static bool IsScreenResource(ViewData viewData)
        {
            return viewData.ScreenType == ScreenTypes.RESOURCE_SHEET;
        }

        public static bool IsScreenTask(ViewData viewData)
        {
            // Gantt charts and task sheets both count as task screens.
            return viewData.ScreenType == ScreenTypes.GANTT_CHART || viewData.ScreenType == ScreenTypes.TASK_SHEET;
        }
    }
}
