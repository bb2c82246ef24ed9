/*
 * Records one user's focused cell: colour, field type, edit flag, and a task id and empty-row
 * index that both default to -1.
 */
namespace CollaborationService.Shared.Models
{
    public class FocusCellModel
    {
        public int UserId { get; set; }
        public int Color { get; set; }
        public int FieldType { get; set; }
        public bool InEdit { get; set; } = false;
        public int TaskUniqueId { get; set; } = -1;
        public int EmptyRowIndex { get; set; } = -1;
    }
}
