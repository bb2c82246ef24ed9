/*
 * Pairs a unique id with a field-type code.
 */
namespace CollaborationService.Shared.Models
{
    public class UniqueIdAndFieldType
    {
        public UniqueIdAndFieldType(int uniqueId, int fieldType)
        {
            UniqueId = uniqueId;
            FieldType = fieldType;
        }

        /// <summary>
        /// Leaves both properties at 0; it has to be written out because declaring the two-argument
        /// constructor removes the implicit parameterless one.
        /// </summary>
        public UniqueIdAndFieldType()
        {
            
        }
        public int UniqueId { get; set; }
        public int FieldType { get; set; }
    }
}
