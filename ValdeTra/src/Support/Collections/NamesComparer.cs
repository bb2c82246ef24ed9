using System;
using System.Collections;

namespace ValdeTra.Support.Collections
{
    /// <summary>Orders names (of tables, filters ...) alphabetically, ignoring case.</summary>
    public class NamesComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return string.Compare(x as string ?? Convert.ToString(x), y as string ?? Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
