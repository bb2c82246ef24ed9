using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Sorts the items of a view by the view's sort criteria into its AllItemsSorted: for tasks
    /// the tasks the view holds (AllTasks), for resources every resource of the file.
    /// </summary>
    public class SortFunctions
    {
        private readonly ClassType m_itemsType;
        private readonly MPPFile m_file;

        public SortFunctions(ClassType itemsType, MPPFile file)
        {
            m_itemsType = itemsType;
            m_file = file;
        }

        public void Sort(ViewData view)
        {
            view.mFile = m_file;
            var items = (ArrayList)(m_itemsType == ClassType.Resource ? m_file.AllResources : view.AllTasks).Clone();
            view.SortItems(items);
            view.AllItemsSorted = items;
        }
    }
}
