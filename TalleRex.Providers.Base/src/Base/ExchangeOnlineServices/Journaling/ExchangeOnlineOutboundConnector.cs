/*
 * Outbound connector description with identity, name, smart hosts, MX and scoping flags, TLS
 * settings and recipient domains.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Getters;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Journaling
{
    public class ExchangeOnlineOutboundConnector
    {
        /// <summary>
        /// Starts both list properties empty, so a new connector can be filled without null checks.
        /// Their setters can still replace them.
        /// </summary>
        public ExchangeOnlineOutboundConnector()
        {
            SmartHosts = new List<string>();
            RecipientDomains = new List<string>();
        }

        [PsObjectProperty(null)]
        public string Identity { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }

        /// <summary>
        /// Both list properties name a custom getter type, unlike the scalar properties.
        /// </summary>
        [PsObjectProperty(null, GetterType = typeof(PsObjectMultiValuedPropertyToStringGetter))]
        public List<string> SmartHosts { get; set; }

        [PsObjectProperty(null)]
        public bool UseMxRecord { get; set; }

        [PsObjectProperty(null)]
        public bool IsTransportRuleScoped { get; set; }

        [PsObjectProperty(null)]
        public string TlsSettings { get; set; }

        [PsObjectProperty(null, GetterType = typeof(PsObjectMultiValuedPropertyToStringGetter))]
        public List<string> RecipientDomains { get; set; }
    }
}
