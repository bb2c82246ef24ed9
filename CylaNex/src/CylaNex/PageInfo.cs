using System.Collections.Generic;

namespace CylaNex
{
	/// <summary>
	/// One page of an HTML crosstab: its first and last column index and its first and last item
	/// row index (both inclusive).
	/// </summary>
	public class PageInfo
	{
		public int PageIndex { get; set; }
		public int ColumnIndex { get; set; }

		public List<int> GridColumnsIndexes { get; set; }
		public List<int> GridRowsIndexes { get; set; }
	}
}
