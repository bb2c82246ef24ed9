using System;

namespace ValdeTra.support.CopyPasteCutDelete
{
    /// <summary>
    /// A grid selection that a copy, cut, paste or delete cannot work on.
    /// </summary>
    public class SelectionException : Exception
    {
        public SelectionException(string message) : base(message)
        {
        }
    }
}
