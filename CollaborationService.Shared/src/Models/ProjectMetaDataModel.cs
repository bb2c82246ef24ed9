/*
 * Carries project-wide values: the earliest start, the header finish date, and whether undo or
 * redo is possible.
 */
using System;

namespace CollaborationService.Shared.Models
{
    public class ProjectMetaDataModel
    {
        public DateTime EarliestStart { get; set; }
        public DateTime ProjectHeaderFinishDate { get; set; }
        public bool CanUndo { get; set; }
        public bool CanRedo { get; set; }
    }
}
