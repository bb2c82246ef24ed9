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
        #region Public Members
        #region 'Public Properties'
        public ScreenTypes ScreenType;
        public TCell FocusedCell { get; set; }
        /// <summary>
        /// The items chosen for multi-item actions. More than one entry makes CutResource cut them
        /// all together.
        /// </summary>
        public ArrayList SelectedItems;
        public bool IsCollaborative { get; set; }
        public Lang Lang;
        public MPPFile mFile;
        public ViewData mView;
        public TColumnsCollection TColumns;
        public TRowsCollection TRows;
        public TRow TRowEmpty;
        /// <summary>
        /// Placeholder rows drawn after the real rows. Row indices past TRows.Count map into this
        /// list.
        /// </summary>
        public TRowsCollection TRowsEmpty;
        /// <summary>
        /// Index of the first row shown. Row geometry is measured from this row, just below the
        /// TColumns header height.
        /// </summary>
        public int vScrollBar_Value;
        #endregion

        #region 'Public Methods'

        /// <summary>
        /// Called with the message text and the dialog title. It may be null, in which case no
        /// message is shown.
        /// </summary>
        public Action<string, string> ShowMessageBox;

        #endregion



        #endregion


        public ArrayList SelectedColumns;
        public ArrayList SelectedRows;
        public ArrayList SelectedCells;

        public ScreenControl ScreenControlParent { get; set; }


    }
}
