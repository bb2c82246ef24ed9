/*
 * Attaches a list of field-type and value pairs to one unique id.
 */
using System.Collections.Generic;

namespace CollaborationService.Shared.Models
{
    public class TaskOtherFields
    {
        public int UniqueId { get; set; }
        public List<FieldTypeAndValue> FieldTypeAndValues { get; set; }
    }
}
