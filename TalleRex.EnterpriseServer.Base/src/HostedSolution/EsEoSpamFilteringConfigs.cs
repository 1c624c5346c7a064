/*
 * Bundles spam filtering configuration: an override flag and the anti-malware, anti-phish and
 * anti-spam policy objects from the Azure namespace.
 */
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsEoSpamFilteringConfigs
    {
        public bool OverrideGlobalPolicy { get; set; }

        public Microsoft365SecurityAntiMalwarePolicy AntiMalwarePolicy { get; set; }

        public Microsoft365SecurityAntiPhishPolicy AntiPhishPolicy { get; set; }

        public Microsoft365SecurityAntiSpamPolicy AntiSpamPolicy { get; set; }
    }
}
