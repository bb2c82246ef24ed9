/*
 * Holds the ScreenControl that owns this grid; the grid's edit actions call it directly to redraw
 * the screen after changing data.
 */
using System;
using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.Mpp.UndoRedo;
using ValdeTra.Support;
using ValdeTra.Support.Collections;
using AlveTra.PseudoDrawing;
using AlveTra.Screens;
using Point = AlveTra.PseudoDrawing.Point;

namespace AlveTra.GridControl
{
    public partial class GridControl : UserControl, IDisposable
    {
        public ScreenControl ScreenControlParent { get; set; }


    }
}
