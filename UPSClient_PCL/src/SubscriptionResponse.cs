/*
 * Holds the subscription, team and account details that SubscriptionClient deserializes from the
 * service's JSON reply. Most properties map directly to JSON fields. QtyPurchased reads the QtyPmo
 * field, and the seat counts QtyAssigned and QtyAvailable are computed from QtyPurchased and the
 * team list rather than read from the reply.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UPSClient_PCL
{
    public class SubscriptionResponse
    {
        public SubscriptionResponse() { }

        public string SubscriptionType { get; set; }
        public string SubscriptionStatus { get; set; }
        public bool IsTrial { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? FinishDate { get; set; }
        public int? OrganizationId { get; set; }
        public bool IsInAnOrganization { get; set; }
        public string OrganizationName { get; set; }
        public string Drive365OrganizationFolderId { get; set; }
        public bool IsOrgEditor { get; set; }
        public string Role { get; set; }

        public bool IsAdmin { get; set; } = false;
        public bool IsAutoRenewEnabled { get; set; } = false;
        public bool HasBillingProfile { get; set; } = false;
        /// <summary>
        /// Starts as an empty array instead of null, so a reply without a Divisions field still
        /// leaves an array that can be used.
        /// </summary>
        public DivisionInformation[] Divisions { get; set; } = new DivisionInformation[0];

        public bool? BussinesTrialWhilePurchased { get; set; }
        public string FromStore { get; set; }
        public List<TeamMember> TeamMembers { get; set; }
        public bool IsTeamOwner { get; set; }
        public string TeamType { get; set; }
        public AccountDetails AccountDetails { get; set; }
        /// <summary>
        /// The JSON name differs from the property name; without this attribute the purchased count
        /// would never be filled.
        /// </summary>
        [JsonProperty(PropertyName = "QtyPmo")]
        public int QtyPurchased { get; set; }
        public int QtyAssigned
        {
            get
            {
                if (TeamMembers == null)
                    return 0;
                // Counts only members whose Role equals "Editor" exactly, with case mattering; a
                // null list counts as zero.
                return TeamMembers.Count(t => t.Role == "Editor");
            }
        }
        public int QtyAvailable
        {
            get
            {
                var result = QtyPurchased - QtyAssigned;
                // Clamped at zero: 5 purchased with 3 editors gives 2, while 2 purchased with 3
                // editors gives 0, not -1.
                return result > 0 ? result : 0;
            }
        }

        public bool IsInAutoRenewableTrial { get; set; }
        public bool IsTrialNotStarted { get; set; }
        public bool CreditCardRequired { get; set; }

        public class TeamMember
        {
            public TeamMember() { }
            /// <summary>
            /// Members built with this constructor and no role get "Read Only", which QtyAssigned
            /// does not count.
            /// </summary>
            public TeamMember(string name, string email, string role = "Read Only")
            {
                Name = name;
                Email = email;
                Role = role;
            }
            public string Name { get; set; }
            public string Email { get; set; }
            public string Role { get; set; }
        }
    }

    public class AccountDetails
    {
        public string CompanySize { get; set; }
        public string Industry { get; set; }
    }
}
