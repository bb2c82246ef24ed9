/*
 * Wraps one column of a view's table so it can be drawn as a grid column. The constructor takes
 * the column's custom field, cell color and title from the column and the view's file. The cell
 * builders turn the column, plus an optional task, resource or assignment, into a GridCell. Each
 * builder copies the field type, fixed flag, pixel width and height, asks TextStyles for a style
 * for the item, and turns that style into CSS-style entries through GetStyle. FieldType, Width and
 * the alignments read and write straight through to the wrapped Column, so BaseColumn must be set
 * before they are used.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using ValdeTra.Mpp;

namespace Velvario.CommonAppLogic.Useful
{
    /// <summary>
    /// Represents a view's table column
    /// </summary>
    public class GridColumn
    {
        /// <summary>
        /// Multiplier between the column width (in characters) and the grid width (in pixels).
        /// There are small rounding issues on conversions both ways so that the exact same value won't always come back.
        /// </summary>
        public static double iWidthMultiplier = 6.3;

        /// <summary>
        /// Holds the three horizontal alignment keywords in left, center, right order.
        /// </summary>
        static string[] sHorizontalAlign = { "left", "center", "right" };

        #region Attributes
        private int m_Height;
        private bool m_Enabled;
        private string m_ColumnTitle;
        private bool m_Fixed;
        private MPPColor m_CColor;
        private ClassType m_ColumnType;
        private bool m_HasImage;
        private Column m_BaseColumn;
        private ViewData m_CView;

        /// <summary>
        /// Set to 0 when the file's header shows the project summary task, and to 1 otherwise.
        /// </summary>
        private int m_OutlineZero;

        /// <summary>
        /// MPP column Class ID.
        /// </summary>
        public int FieldType { get { return m_BaseColumn.FieldType; } set { m_BaseColumn.FieldType = value; } }

        /// <summary>
        /// column width
        /// </summary>
        public int Width { get { return (int)Math.Ceiling(m_BaseColumn.Width * iWidthMultiplier); } set { m_BaseColumn.Width = (int)(value / iWidthMultiplier); } }

        /// <summary>
        /// Column height
        /// </summary>
        public int Height { get { return m_Height; } set { m_Height = value; } }

        /// <summary>
        ///  Defined by one of the implemented class constants.
        ///  Same constants as text and horizontal data alignment.
        /// </summary>
        public int DataAlignment { get { return m_BaseColumn.AlignData; } set { m_BaseColumn.AlignData = value; } }

        /// <summary>
        /// Defined by one of the implemented class constants.
        ///  Same constants as text and vertical data alignment.
        /// </summary>
        public int TitleAlignment { get { return m_BaseColumn.AlignTitle; } set { m_BaseColumn.AlignTitle = value; } }      

        /// <summary>
        /// Can be used to disable a column from processing.
        /// </summary>
        public bool Enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>
        /// MPP Language of the view's file.
        /// </summary>
        public Lang Language { get { return View.mFile.Lang; } }

        /// <summary>
        ///  Column title text
        /// Read from the column's title and then from the
        ///  file's column names if it is empty.
        /// </summary>
        public string ColumnTitle { get { return m_ColumnTitle; } set { m_ColumnTitle = value; } }

        /// <summary>
        /// If true, this column is used for fixed columns display.
        /// </summary>
        public bool Fixed { get { return m_Fixed; } set { m_Fixed = value; } }

        public MPPColor CColor { get { return m_CColor; } set { m_CColor = value; } }

        /// <summary>
        /// Worked out again on every read from the parent table's ResourceFlag, so a column belongs
        /// to the resource side exactly when its table is a resource table.
        /// </summary>
        public ClassType ColumnType { get { return m_BaseColumn.Parent.ResourceFlag ? ClassType.Resource : ClassType.Task; } }

        public bool HasImage { get { return m_HasImage; } set { m_HasImage = value; } }

        public Column BaseColumn { get { return m_BaseColumn; } set { m_BaseColumn = value; } }

        public ViewData View { get { return m_CView; } }

        public bool TextWrapping { get { return m_BaseColumn.TextWrapping; } }

        /// <summary>
        /// Graphical indicators of the column's custom field - <code>null</code> is returned if column is
        /// not represented by a custom field.
        /// See <code>GraphicalIndicators</code>.
        /// </summary>
        public GraphicalIndicators Indicators { get { if (Custom != null) return Custom.Indicators; else return null; } }

        /// <summary>
        /// Custom Fields
        /// if not a custom field - the null
        /// </summary>
        private CustomField Custom;
        #endregion

        /// <summary>
        /// The column's position among the columns passed in by the caller, stored as given.
        /// </summary>
        int m_ColumnIndexInGrid = 0;

        /// <summary>
        /// Sets the defaults that the public constructor then overrides: enabled, empty title, not
        /// fixed, black color, no view.
        /// </summary>
        private GridColumn()
        {
            m_Enabled = true;
            m_ColumnTitle = "";
            m_Fixed = false;
            m_CColor = MPPColor.Black;
            m_ColumnType = ClassType.Task;
            m_CView = null;
        }

        public GridColumn(Column baseColumn,
             ViewData view, bool isFixed, int columnIndexInGrid)
            : this()
        {
            m_BaseColumn = baseColumn;
            m_Fixed = isFixed;
            m_CView = view;
            m_ColumnIndexInGrid = columnIndexInGrid;

            // The custom-field table is picked by the column's side, resource or task, and indexed
            // by field type; the Indicators property treats a null result here as "not a custom
            // field".
            Custom = (CustomField)(m_BaseColumn.Parent.ResourceFlag ?
                view.mFile.Resource_Custom_Fields[m_BaseColumn.FieldType] :
                view.mFile.Task_Custom_Fields[m_BaseColumn.FieldType]);

            // update style
            TextStyle textStyle = TextStyles.GetStyle(view, this, null, isFixed);
            // The stored color comes from a style requested with no item, so it is the
            // column-level color rather than any row's color.
            m_CColor = textStyle.CellColor;

            m_OutlineZero = view.mFile.ProjectHeader.ShowProjectSummaryTask ? 0 : 1;

            // SetTitle must run last because it reads BaseColumn, the view's file and Fixed, which
            // are all assigned above.
            SetTitle();
        }


        #region Helpers
        public GridCell GetHeaderCell()
        {
            GridCell cell = new GridCell();
            cell.FieldType = FieldType;
            cell.IsFixed = Fixed;
            // Width converts the base column's character width to pixels and rounds up: a base
            // width of 7 gives 7 × 6.3 = 44.1, shown as 45.
            cell.Width = Width;
            // Header height grows by 14 pixels per unit of the timescale's Show value: a Show of 3
            // gives 2 + 42 = 44.
            cell.Height = 2 + m_CView.Timescale.Show * 14;
            // The style is always requested as fixed, whatever this column's Fixed value, while
            // GetStyle below is passed the column's own flag.
            TextStyle style = TextStyles.GetStyle(m_CView, this, null, true);
            GetStyle(style, cell.Style, true, Fixed);
            cell.Content = ColumnTitle;
            return cell;
        }

        public GridCell GetCellForTask(Task task, int rowHeight)
        {
            GridCell cell = new GridCell();
            cell.FieldType = (FieldType);
            cell.IsFixed = (Fixed);
            cell.Width = (Width);
            cell.Height = (rowHeight);
            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, task, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);
            // With a null task, the cell still gets its size and default style but no content,
            // which gives an empty placeholder cell.
            if (task != null)
                cell.Content = (task.GetTaskFieldText(FieldType, View.mFile.OptionsViewDate.Default, Language));
            return cell;
        }

        public GridCell GetCellForResource(Resource resource, int rowHeight)
        {
            GridCell cell = new GridCell();
            cell.FieldType = (FieldType);
            cell.IsFixed = (Fixed);
            cell.Width = (Width);
            cell.Height = (rowHeight);
            // The resource is passed to TextStyles so that per-resource formatting can change the
            // style.
            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, resource, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);
            if (resource != null)
                cell.Content = (resource.GetResourceFieldText(FieldType, View.mFile.OptionsViewDate.Default, Language));
            return cell;
        }

        public GridCell GetCellForTask(Task task, int rowHeight, bool isTaskUsage)
        {
            GridCell cell = new GridCell();
            cell.FieldType = (FieldType);
            cell.IsFixed = (Fixed);
            cell.Width = (Width);
            cell.Height = (rowHeight);
            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, task, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);
            if (task != null)
                cell.Content = (task.GetTaskFieldText(FieldType, View.mFile.OptionsViewDate.Default, Language));
            return cell;
        }

        public GridCell GetCellForResourceAssignment(
            ResourceAssignment resourceAssignment,
            ClassType classType, int rowHeight)
        {
            GridCell cell = new GridCell();
            cell.FieldType = (FieldType);
            cell.IsFixed = (Fixed);
            cell.Width = (Width);
            cell.Height = (rowHeight);
            // Resource rows indent field type 1 by a fixed 32 pixels.
            if (classType == ClassType.Resource && FieldType == 1)
                cell.Offset = (32);
            // Task rows indent field type 14 by 32 pixels per outline level: level 2 gives an
            // offset of 64.
            if (classType == ClassType.Task && FieldType == 14 && resourceAssignment != null)
                cell.Offset = (resourceAssignment.Task.OutlineLevel * 32);
            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, resourceAssignment, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);
            if (resourceAssignment != null)
                cell.Content = (resourceAssignment.GetAssignmentFieldText(FieldType, resourceAssignment, classType,
                    View.mFile.OptionsViewDate.Default, Language));
            return cell;
        }

        /// <summary>
        /// Builds an item-free cell, sized and styled like the others but with no content and no
        /// offset.
        /// </summary>
        public GridCell GetCell(int rowHeight)
        {
            GridCell cell = new GridCell();
            cell.FieldType = (FieldType);
            cell.IsFixed = (Fixed);
            cell.Width = (Width);
            cell.Height = (rowHeight);
            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, null, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);
            return cell;
        }

        #region Utilities
        /// <summary>
        /// Resolves the column title in this order: the column's own non-empty Title, then the
        /// file's column name table (using the custom name when one is set), then the enterprise
        /// extra-field names for extra columns, then the built-in column title arrays.
        /// </summary>
        private void SetTitle()
        {
            MPPFile mppFile = m_CView.mFile;
            Column column = BaseColumn;
            // Field type 65535 gets an empty title and zero width; setting Width writes 0 to the
            // base column.
            if (column.FieldType == 65535)
            {
                ColumnTitle = "";
                Width = 0;
            }
            else
            {
                // Field 205 on task tables and field 86 on resource tables count as image columns.
                HasImage = (column.FieldType == 205 && ColumnType == ClassType.Task) ||
                    (column.FieldType == 86 && ColumnType == ClassType.Resource);

                if (column.Title != null && column.Title != string.Empty)
                {
                    ColumnTitle = (column.Title);
                }
                else
                {
                    // Image and fixed columns with no explicit title keep the empty title set in
                    // the default constructor.
                    if (!HasImage && !Fixed)
                    {
                        if (mppFile != null)
                        {
                            // The dictionary used depends on the column's side, so one field
                            // number can resolve to different names on task and resource tables.
                            if ((ColumnType == ClassType.Task) ? mppFile.ColumnsTask.ContainsKey(column.FieldType) :
                                mppFile.ColumnsResource.ContainsKey(column.FieldType))
                            {
                                ColumnTitle mppColumn = (ColumnType == ClassType.Task) ? mppFile.ColumnsTask[column.FieldType] :
                                    mppFile.ColumnsResource[column.FieldType];
                                // A user-defined custom name takes priority over the default name.
                                ColumnTitle = (mppColumn.HasCustom) ? mppColumn.CustomName : (mppColumn.Name);
                            }
                            else
                            {
                                if (column.IsExtra)
                                {
                                    ColumnTitle = (string)((ColumnType == ClassType.Task) ?
                                       mppFile.Task_Enterprise_Extra_Fields[column.FieldType] :
                                       mppFile.Resource_Enterprise_Extra_Fields[column.FieldType]);
                                }
                                else
                                {
                                    ColumnTitle = (ColumnType == ClassType.Task) ?
                                       mppFile.Column_Titles.TASK_COLUMNS[column.FieldType] :
                                    mppFile.Column_Titles.RESOURCE_COLUMNS[column.FieldType];
                                }
                            }
                        }
                        else
                        {
                            ColumnTitle = (ColumnType == ClassType.Task) ?
                               mppFile.Column_Titles.TASK_COLUMNS[column.FieldType] :
                               mppFile.Column_Titles.RESOURCE_COLUMNS[column.FieldType];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the text style into CSS property entries, overwriting any existing keys with the
        /// same names.
        /// </summary>
        private void GetStyle(TextStyle textStyle, Dictionary<string, string> styles, bool column, bool fix)
        {
            styles["font-weight"] = textStyle.Bold ? "bold" : "normal";
            styles["font-style"] = textStyle.Italic ? "italic" : "normal";
            styles["text-decoration"] = textStyle.Underline ? "underline" : "none";
            styles["font-family"] = textStyle.FontName;
            // Font size is given in points, for example 8 becomes "8pt".
            styles["font-size"] = textStyle.FontSize + "pt";

            // Each channel is written as two uppercase hex digits: R=255, G=128, B=0 gives
            // "#FF8000".
            styles["color"] = string.Format("#{0:X2}{1:X2}{2:X2}", textStyle.CellColor.R, textStyle.CellColor.G, textStyle.CellColor.B);
            styles["overflow"] = "hidden";
            // Hidden overflow with "pre" white-space clips long text at the cell edge instead of
            // wrapping it, and keeps the spaces inside it.
            styles["white-space"] = "pre";

        }
        #endregion Utilities
        #endregion
    }//GridColumn
}
