/*
 * Groups a selection, an ordered list of task unique ids, the set of collapsed task ids and
 * per-column field-type codes.
 */
using ValdeTra;
using System.Collections.Generic;

namespace CollaborationService.Shared.Models
{
    public class CollaborationViewModel
    {
        public SharedBitMatrix Selection { get; set; }
        public List<int> TaskUniqueIdList { get; set; }
        public HashSet<int> CollapsedTasksUniqueIds { get; set; }
        public int[] ColumnsFieldType { get; set; }
    }
}
