/*
 * Copies a Resource's fields into plain values: strings, one decimal and enum values. The
 * parameterless constructor leaves every field at its default, while the Resource constructor
 * fills them through SetFieldFrom.
 */
using ValdeTra.Mpp;

namespace ValdeTra.support.CopyPasteCutDelete
{
    public class ClipboadResource
    {
        public string Name;
        public string Initials;
        public string Group;
        public string BaseCalendar;
        public string StandardRate;
        /// <summary>
        /// The only rate kept as a number: it holds the Cost amount, while StandardRate and
        /// CostPerUse keep their ToString text.
        /// </summary>
        public decimal OvertimeRate;
        public string Code;
        public string CostPerUse;
        public string Notes;
        public string Hyperlink;
        public string HyperlinkAddress;
        public string HyperlinkSubAddress;
        public MPPWorkgroupEnum Workgroup;
        public string MaterialLabel;
        public MPPResourceTypeEnum Type;
        public MPPBookingTypeEnum BookingType;
        public string BaselineCost;
        public string BaselineWork;

        public ClipboadResource()
        {
            
        }

        public ClipboadResource(Resource resource)
        {
            SetFieldFrom(resource);
        }

        public void SetFieldFrom(Resource resource)
        {
            // The resource must be non-null, and so must StandardRate, OvertimeRate, CostPerUse,
            // Type, BaselineCost and BaselineWork, since they are used without checks.
            Name = resource.Name;
            Initials = resource.Initials;
            Group = resource.Group;
            BaseCalendar = resource.BaseCalendar;
            StandardRate = resource.StandardRate.ToString();
            OvertimeRate = resource.OvertimeRate.Cost;
            Code = resource.Code;
            CostPerUse = resource.CostPerUse.ToString();
            Notes = resource.Notes;
            Hyperlink = resource.Hyperlink;
            HyperlinkAddress = resource.HyperlinkAddress;
            HyperlinkSubAddress = resource.HyperlinkSubAddress;
            // A null Workgroup or BookingType leaves the field as it was: the enum default on a
            // new object, or the value from an earlier call.
            if (resource.Workgroup != null) Workgroup = resource.Workgroup.Workgroup;
            MaterialLabel = resource.MaterialLabel;
            Type = resource.Type.ResourceType;
            if (resource.BookingType != null) BookingType = resource.BookingType.BookingType;
            BaselineCost = resource.BaselineCost.ToString();
            BaselineWork = resource.BaselineWork.ToString();
        }

      
    }
}
