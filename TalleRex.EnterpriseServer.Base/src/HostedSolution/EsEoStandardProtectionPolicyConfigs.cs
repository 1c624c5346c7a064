/*
 * String arrays of the users and domains to protect, and the senders and domains excluded from
 * standard protection.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsEoStandardProtectionPolicyConfigs
    {
        public string[] TargetedUsersToProtect { get; set; }

        public string[] TargetedDomainsToProtect { get; set; }

        public string[] ExcludedSenders { get; set; }

        public string[] ExcludedDomains { get; set; }
    }
}
