/*
 * Describes a distribution list and its managers in two forms: raw identity strings read through a
 * multi-valued string getter, and the account objects resolved from them. Both manager lists start
 * empty, not null, so callers can add to them directly.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Getters;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineEmptyDistributionListModel
    {
        [PsObjectProperty(null)]
        public string DisplayName { get; set; }

        [PsObjectProperty(null)]
        public string PrimarySMTPAddress { get; set; }

        [PsObjectProperty(null)]
        public string DistinguishedName { get; set; }

        [PsObjectProperty(null)]
        public bool RequireSenderAuthenticationEnabled { get; set; }

        /// <summary>
        /// Carries no attribute, unlike the tagged properties above it.
        /// </summary>
        public bool ManagerAddedAsMember { get; set; }

        /// <summary>
        /// The identity of exchange accounts
        /// </summary>
        [PsObjectProperty(null, Name = "ManagedBy", GetterType = typeof(PsObjectMultiValuedPropertyToStringGetter))]
        public List<string> ManagedByIdentity { get; set; } = new List<string>();

        /// <summary>
        /// The exchange accounts retrieved by the identity
        /// </summary>
        public List<ExchangeOnlineAccount> ManagedBy { get; set; } = new List<ExchangeOnlineAccount>();
    }
}
