/*
 * Links a task to a resource by their unique ids, with the assignment's own id, units text, cost
 * and an optional calendar id.
 */
namespace CollaborationService.Shared.Models
{
    public class ResourceAssignmentModel
    {
        public int AssignmentUniqueID { get; set; }
        public int TaskUniqueId { get; set; }
        public int ResourceUniqueId { get; set; }
        public string Units { get; set; }
        public decimal Cost { get; set; }
        public int? CalendarId { get; set; }
    }
}
