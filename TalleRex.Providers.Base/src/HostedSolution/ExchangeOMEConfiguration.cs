/*
 * Holds the identity and name of an ExchangeOMEConfiguration entry, each tagged with a
 * PsObjectProperty attribute that takes null.
 */
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.HostedSolution
{
    public class ExchangeOMEConfiguration
    {
        [PsObjectProperty(null)]
        public string Identity { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }
    }
}
