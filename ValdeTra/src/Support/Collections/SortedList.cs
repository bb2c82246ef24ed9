namespace ValdeTra.Support.Collections
{
    /// <summary>
    /// Key-sorted table of the project model (for example tasks by unique ID), the plain
    /// System.Collections.SortedList.
    /// </summary>
    public class SortedList : System.Collections.SortedList
    {
    }
}
