/*
 * Event data carrying a highlighted row index, which starts at -1.
 */
using System;

namespace AlveTra.Screens
{
    public class HighlightEventArgs: EventArgs
    {
        public int HighlightedRow;

        public HighlightEventArgs()
        {
            HighlightedRow = -1;
        }
    }
}
