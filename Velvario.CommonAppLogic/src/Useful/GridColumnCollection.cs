using System.Collections.Generic;
using System.Linq;
using System;

using ValdeTra.Mpp;

namespace Velvario.CommonAppLogic.Useful
{
    /// <summary>
    /// A list of <code>GridColumn</code>
    /// </summary>
    public class GridColumnCollection : List<GridColumn>
    {
        MPPFile mppFile;
        ViewData view;

        #region Attributes
        /// <summary>
        /// Columns of 63 and 95 pixels give 160.
        /// </summary>
        public int Width
        {
            get
            {
                int width = 0;
                foreach (GridColumn c in this)
                {
                    // "+1" to include for cell borders...
                    width += c.Width + 1;
                }// foreach
                return width;
            }
        }
        #endregion

        public GridColumnCollection()
        {
            mppFile = null;
            view = null;
        }

        /// <summary>
        /// When no table is passed, the view's table is used. The collection stays empty if the
        /// view is null or the table has no columns.
        /// </summary>
        public GridColumnCollection(MPPFile mppFile, ViewData view, Table customTable = null)
            : this()
        {
            if (customTable == null && view != null) customTable = view.Table;

            this.mppFile = mppFile;
            this.view = view;
            if (view != null && customTable != null && customTable.Columns != null && customTable.Columns.Count > 0)
            {
                int index = 0;
                // Only the first column that is kept is marked fixed, and in a table named "Team
                // Planner" no column is.
                bool isFixed = customTable.Name != "Team Planner";
                foreach (object item in customTable.Columns)
                {
                    Column c = (Column)item;

                    // Null and zero-width columns are skipped before index is advanced, so the
                    // grid indexes stay contiguous.
                    if (c == null || c.Width <= 0)
                        continue;

                    // important that "isFixed" be overridden thereafter false;
                    // Required for Column layouts with more than two columns.
                    Add(new GridColumn(c, view, isFixed, index));
                    isFixed = false;

                    index++;
                }// for                    
            }// if
        }

        #region Creation

        /// <summary>
        /// Creates a <code>GridRow</code> from <code>ViewData</code> column headers
        /// Index -1.
        /// </summary>
        /// <returns>the <code>GridRow</code></returns>
        public GridRow GetHeaderRow()
        {
            GridRow row = new GridRow();
            foreach (GridColumn c in this)
            {
                row.Add(c.GetHeaderCell());
            }
            // Set only when the first column's parent table is named "Task Update". An empty
            // collection gives false.
            row.Update = Count > 0 && (this[0].BaseColumn.Parent.Name == "Task Update");

            return row;
        }// GetHeaderRow

        /// <summary>
        /// Creates a list of <code>GridCells</code> from <code>Task</code> data
        /// </summary>
        /// <param name="task"> the <code>Task</code> </param>
        /// <returns> the <code>GridCell</code> list</returns>
        public GridRow GetRow(Task task)
        {
            GridRow row = new GridRow();

            // zoom is always 1 here, so rows are 22 pixels high.
            int zoom = 1;
            int rowHeight = 22 * zoom;
            // task must not be null here, even though GridColumn accepts a null task.
            row.Id = task.UniqueID;
            row.IsHidden = task.IsHidden;

            foreach (GridColumn c in this)
            {
                row.Add(c.GetCellForTask(task, rowHeight));
            }
            return row;
        }// GetRow

        /// <summary>
        /// Creates a list of <code>GridCells</code> from <code>Task</code> data
        /// </summary>
        /// <param name="task"> the <code>Task</code> </param>
        /// <param name="pix"> the <code>Task</code> height in pixels</param>
        /// <returns> the <code>GridCell</code> list</returns>
        public GridRow GetRow(Task task, int pix)
        {
            GridRow row = new GridRow();
            int rowHeight = pix;
            row.Id = task.UniqueID;
            row.IsHidden = task.IsHidden;
            foreach (GridColumn c in this)
            {
                row.Add(c.GetCellForTask(task, rowHeight));
            }            
            return row;
        }// GetRow

        /// <summary>
        /// Creates a list of <code>GridCells</code> from <code>Task</code> data
        /// </summary>
        /// <param name="task"> the <code>Task</code> </param>
        /// <returns> the <code>GridCell</code> list</returns>
        public GridRow GetRow(Task task, bool isTaskUsage)
        {
            GridRow row = new GridRow();
            int rowHeight = HeightPixelsForRow(task);
            row.Id = task.UniqueID;
            foreach (GridColumn c in this)
            {
                row.Add(c.GetCellForTask(task, rowHeight, isTaskUsage));
            }
            return row;
        }

        /// <summary>
        /// Creates a list of <code>GridCell</code> from <code>Resource</code> data
        /// </summary>
        /// <param name="resource"> the <code>Resource</code> </param>
        /// <returns> the <code>GridCell</code> list</returns>
        public GridRow GetRow(Resource resource)
        {
            GridRow row = new GridRow();
            int rowHeight = HeightPixelsForRow(resource);
            row.Id = resource.UniqueID;
            foreach (GridColumn c in this)
            {
                row.Add(c.GetCellForResource(resource, rowHeight));
            }
            return row;
        }// GetRow

        /// <summary>
        /// Creates a list of <code>GridCell</code> from <code>ResourceAssignment</code> data
        /// </summary>
        /// <param name="resourceAssignment"> the <code>ResourceAssignment</code> </param>
        /// <returns> the <code>GridCell</code> list</returns>
        public GridRow GetRow(ResourceAssignment resourceAssignment)
        {
            GridRow row = new GridRow();
            int rowHeight = HeightPixelsForRow(resourceAssignment);
            row.Id = resourceAssignment.AssignmentUniqueID;
            foreach (GridColumn c in this)
            {
                // view.ItemsType decides the offset and the field text. This needs the view-based
                // constructor, because the parameterless one leaves view null.
                row.Add(c.GetCellForResourceAssignment(resourceAssignment, view.ItemsType, rowHeight));
            }
            return row;
        }// GetRow

        /// <summary>
        /// Creates a list of <code>GridCell</code> adjusted to the view 
        /// but with empty values. Used for Timeline view
        /// </summary>                   
        /// <returns> the <code>GridCell</code> list</returns>
        public GridRow GetRow()
        {
            GridRow row = new GridRow();
            int rowHeight = HeightPixelsForRow(null);
            // -1 marks a row that belongs to no task, resource or assignment.
            row.Id = -1;
            foreach (GridColumn c in this)
            {
                row.Add(c.GetCell(rowHeight));
            }
            return row;
        }//getRow

        /// <summary>
        /// Get the height of a item.
        /// </summary>
        /// <param name="item">the item to get height from</param>
        /// <returns>the heigh of the item</returns>
        public static int HeightPixelsForRow(object item)
        {
            int height = 22;

            return height;
        }// HeightPixelsForRow

        #endregion
    }//GridColumnCollection
}
