/*
 * Pairs a feature's Name with a separate DisplayName.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class Feature
    {
        public string DisplayName { get; set; }

        public string Name { get; set; }
    }
}
