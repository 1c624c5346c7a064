/*
 * Inbound connector settings: identity, name, enable and TLS switches, sender address and domain
 * lists, and EF lists.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Getters;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineInboundConnector
    {
        [PsObjectProperty(null)]
        public string Identity { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }

        [PsObjectProperty(null)]
        public bool Enabled { get; set; }

        [PsObjectProperty(null)]
        public bool RequireTls { get; set; }

        [PsObjectProperty(null)]
        public bool RestrictDomainsToIPAddresses { get; set; }

        /// <summary>
        /// The array properties are read through PsObjectMultiValuedPropertyToArrayGetter, while
        /// the scalar properties take the plain attribute with null.
        /// </summary>
        [PsObjectProperty(null, GetterType = typeof(PsObjectMultiValuedPropertyToArrayGetter))]
        public string[] SenderIPAddresses { get; set; }

        [PsObjectProperty(null, GetterType = typeof(PsObjectMultiValuedPropertyToArrayGetter))]
        public string[] SenderDomains { get; set; }

        [PsObjectProperty(null, GetterType = typeof(PsObjectMultiValuedPropertyToArrayGetter))]
        public string[] EFUsers { get; set; }

        [PsObjectProperty(null, GetterType = typeof(PsObjectMultiValuedPropertyToArrayGetter))]
        public string[] EFSkipIPs { get; set; }

        [PsObjectProperty(null)]
        public bool EFSkipLastIP { get; set; }

        /// <summary>
        /// Carries no attribute, unlike every other property in this class.
        /// </summary>
        public bool IsEmailRouteAttached { get; set; }
    }
}
