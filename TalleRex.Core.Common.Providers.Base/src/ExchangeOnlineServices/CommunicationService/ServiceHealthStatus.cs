/*
 * The status of one service, with per-feature statuses nested in ServiceFeatureStatus; each level
 * has its own ServiceStatus and InternalName.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class ServiceHealthStatus
    {
        public string ServiceName { get; set; }

        public ServiceStatus Status { get; set; }

        public ServiceFeatureHealthStatus[] ServiceFeatureStatus { get; set; }

        public string InternalName { get; set; }
    }
}
