/*
 * One report page's 1-based index and column, plus two-item lists bounding its days and rows.
 */
using System;
using System.Collections.Generic;


namespace PrileFen
{
    public class PageInfo
    {
        public int PageIndex { get; set; }
        public int ColumnIndex { get; set; }

        public List<DateTime> GridColumnsIndexes { get; set; }
        public List<int> GridRowsIndexes { get; set; }
    }
}
