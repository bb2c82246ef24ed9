/*
 * Pairs an integer field-type code with a value of any type.
 */
using ValdeTra.support;

namespace CollaborationService.Shared.Models
{
    public class FieldTypeAndValue
    {
        public int FieldType { get; set; }
        public object Value { get; set; }
    }
}
