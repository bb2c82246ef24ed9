namespace ValdeTra.Support.Collections
{
    /// <summary>
    /// Key-sorted table with typed keys and values; a derived table may decide what a missing key
    /// reads as.
    /// </summary>
    public class SortedList<TKey, TValue> : System.Collections.Generic.SortedList<TKey, TValue>
    {
        public new virtual TValue this[TKey key]
        {
            get { return base[key]; }
            set { base[key] = value; }
        }
    }
}
