/*
 * Outbound connector settings: identity, name, smart hosts, recipient domains, and two flags for
 * MX record use and transport-rule scoping.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Runspace.Getters;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Journaling
{
    public class ExchangeOnlineOutboundConnector
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can enumerate or add to them without
        /// a null check, unless something later assigns null.
        /// </summary>
        public ExchangeOnlineOutboundConnector()
        {
            SmartHosts = new List<string>();
            RecipientDomains = new List<string>();
        }

        [PsObjectProperty]
        public string Identity { get; set; }

        [PsObjectProperty]
        public string Name { get; set; }

        /// <summary>
        /// Uses an explicit multi-valued getter type, as RecipientDomains does.
        /// </summary>
        [PsObjectProperty(GetterType = typeof(PsObjectMultiValuedPropertyToStringGetter))]
        public List<string> SmartHosts { get; set; }

        [PsObjectProperty]
        public bool UseMxRecord { get; set; }

        [PsObjectProperty]
        public bool IsTransportRuleScoped { get; set; }

        [PsObjectProperty(GetterType = typeof(PsObjectMultiValuedPropertyToStringGetter))]
        public List<string> RecipientDomains { get; set; }
    }
}
