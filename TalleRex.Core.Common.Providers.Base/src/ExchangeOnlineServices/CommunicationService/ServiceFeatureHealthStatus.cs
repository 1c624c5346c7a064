/*
 * The status of one feature within a service, with a feature name and a separate InternalName.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class ServiceFeatureHealthStatus
    {
        public string FeatureName { get; set; }

        public ServiceStatus Status { get; set; }

        public string InternalName { get; set; }
    }
}
