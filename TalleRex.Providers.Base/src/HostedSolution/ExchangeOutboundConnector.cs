/*
 * Holds the identity and name of an outbound connector, both tagged with a PsObjectProperty
 * attribute that takes null.
 */
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.HostedSolution
{
    public class ExchangeOutboundConnector
    {
        [PsObjectProperty(null)]
        public string Identity { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }
    }
}
