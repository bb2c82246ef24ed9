/*
 * Abstract auto-filter column button whose visibility, field type, position and disposal are left
 * to subclasses.
 */
using System;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using ValdeTra.Mpp;
using Velvario.TeamScheduling;

namespace AlveTra.Autofilter
{
    public abstract class TAutoFilterButton : TColumnButtonBase
    {
        /// <summary>
        /// Static factory delegate, assigned from outside, that builds a concrete button for a
        /// given grid and column.
        /// </summary>
        public static Func<GridControl.GridControl, TColumn, TAutoFilterButton> BuildAutofilterButton;
        public abstract override bool ButtonVisible { get; set; }
        public abstract override int FieldType { get; set; }
        public abstract override void SetNewPosition(int x, int y, int w, int h);
        public abstract override void Dispose();
    }
}
