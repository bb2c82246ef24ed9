namespace ValdeTra.Mpp
{
    /// <summary>
    /// The recurrence pattern of a recurring task (the summary task of its occurrences).
    /// </summary>
    public class RecurringTask
    {
        private readonly MPPFile m_parentfile;

        public RecurringTask(MPPFile file)
        {
            m_parentfile = file;
        }
    }
}
