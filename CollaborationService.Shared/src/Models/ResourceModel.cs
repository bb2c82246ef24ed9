/*
 * Describes one resource by unique id, name, email, resource type and material label; MaxUnits and
 * CalendarId are nullable, so either can be left unset.
 */
using ValdeTra.Mpp;

namespace CollaborationService.Shared.Models
{

    public class ResourceModel
    {
        public int UniqueId { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }

        /// <summary>
        /// Indicates that this a placeholder object indicating no resource.
        /// </summary>
        public bool IsNull { get; set; }
        public MPPResourceTypeEnum MppResourceTypeEnum { get; set; }
        public decimal? MaxUnits { get; set; }
        public int? CalendarId { get; set; }
        public string MaterialLabel { get; set; }
    }
}
