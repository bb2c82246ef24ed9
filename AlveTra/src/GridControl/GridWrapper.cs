/*
 * Holds an SGanttChart in the public field s, sized when the wrapper is built.
 */
using AlveTra.PseudoDrawing;
using AlveTra.Screens;

namespace AlveTra.GridControl
{
    public class GridWrapper
    {
        #region ... Internal Variables ...
        public SGanttChart s;
        #endregion

        #region ... Constructor(s) ...
        /// <summary>
        /// The chart and its ganttControl both take the given size.
        /// </summary>
        public GridWrapper(Size size)
        {
            this.s = new SGanttChart();
            this.s.Size = size;
            this.s.ganttControl.Size = size;
        }
        #endregion
    }
}
