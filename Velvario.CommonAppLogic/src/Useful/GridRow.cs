/*
 * Holds one grid row as a list of cells, together with the row's id and several flags. The row's
 * Height grows to match the tallest cell added through Add. Adding straight to the Cells list
 * skips that height update.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Velvario.CommonAppLogic.Useful
{
    /// <summary>
    /// Table row container class used on client side operations.
    /// </summary>
    public class GridRow
    {
        #region Attributes
        int m_Id;
        int m_Height;
        List<GridCell> m_Cells;
        string m_CssClass;
        bool m_isStandardNonWorking;
        bool m_isStandardWorking;
        bool m_isStandardChild;
        bool m_Update;

        /// <summary>
        /// A public field rather than a property; row builders copy it from the task's hidden
        /// state.
        /// </summary>
        public bool IsHidden;

        public string CssClass { get { return this.m_CssClass; } set { m_CssClass = value; } }
        #endregion

        public GridRow()
        {
            // The list exists from construction on, so Cells is never null.
            m_Cells = new List<GridCell>();
        }

        /// <summary>
        /// Gets and set the
        /// ResourceCalendary.Standard.IsStandardWorking value
        /// for the row.
        /// </summary>
        public bool IsStandardWorking
        {
            get { return m_isStandardWorking; }
            set { m_isStandardWorking = value; }
        }

        /// <summary>
        ///  Gets and set the
        /// ResourceCalendary.Standard.IsStandardNonWorking value
        /// for the row.
        /// </summary>
        public bool IsStandardNonWorking
        {
            get { return m_isStandardNonWorking; }
            set { m_isStandardNonWorking = value; }
        }

        public bool IsStandardChild
        {
            get { return m_isStandardChild; }
            set { m_isStandardChild = value; }
        }

        public int Id { get { return m_Id; } set { m_Id = value; } }

        public int Height { get { return m_Height; } set { m_Height = value; } }

        public List<GridCell> Cells { get { return m_Cells; } }

        public bool Update { get { return m_Update; } set { m_Update = value; } }

        #region Utuility
        public void Add(GridCell item)
        {
            Cells.Add(item);
            // Height starts at 0 and only grows: adding cells of 22 and then 44 pixels leaves it
            // at 44, and a later 22-pixel cell does not shrink it.
            Height = Math.Max(Height, item.Height);
        }// add
        #endregion
    }//GridRow
}
