using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A link between two tasks. In a task's Predecessors list RelTask is the predecessor; in its
    /// Successors list RelTask is the successor. Duration is the lag (negative for a lead).
    /// </summary>
    public class MPPRelation
    {
        private static readonly string[] s_types = { "FF", "FS", "SF", "SS" };
        private static readonly string[] s_longTypes = { "Finish-to-Finish", "Finish-to-Start", "Start-to-Finish", "Start-to-Start" };

        public MPPFile ParentFile { get; private set; }
        public Task RelTask { get; set; }
        public Task ParentTask { get; set; }
        public RelationEnum Type { get; set; }
        public MPPDuration Duration { get; set; }

        public int TaskUniqueID { get { return RelTask != null ? RelTask.UniqueID : -1; } }

        /// <summary>The short name of the link type: FS, SS, FF or SF.</summary>
        public string TypeString { get { return s_types[(int)Type]; } }

        public string LongTypeString { get { return s_longTypes[(int)Type]; } }

        public MPPRelation(MPPFile file)
        {
            ParentFile = file;
            Type = RelationEnum.FINISH_START;
            Duration = new MPPDuration(file, TimeSpan.Zero);
        }

        /// <summary>
        /// The same link seen from the other task: for a link in a task's Predecessors list, the
        /// one for its predecessor's Successors list, and the other way round.
        /// </summary>
        public MPPRelation GetAsSuccessor()
        {
            return new MPPRelation(ParentFile) { RelTask = ParentTask, ParentTask = RelTask, Type = Type, Duration = Duration };
        }

        /// <summary>
        /// The link type for a short name (FS, SS, FF, SF, any case), or null.
        /// </summary>
        internal static RelationEnum? ParseType(string text)
        {
            int i = Array.IndexOf(s_types, text.ToUpperInvariant());
            return i < 0 ? (RelationEnum?)null : (RelationEnum)i;
        }
    }
}
