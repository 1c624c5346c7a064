/*
 * Holds the identity and name of an ExchangeRMSTemplate entry, both tagged with a null
 * PsObjectProperty attribute.
 */
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.HostedSolution
{
    public class ExchangeRMSTemplate
    {
        [PsObjectProperty(null)]
        public string Identity { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }
    }
}
