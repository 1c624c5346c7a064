/*
 * Describes a service by name and display name, and lists its features twice: as a name array and
 * as Feature objects.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class ServiceInformation
    {
        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public string[] FeatureNames { get; set; }

        public Feature[] Features { get; set; }
    }
}
