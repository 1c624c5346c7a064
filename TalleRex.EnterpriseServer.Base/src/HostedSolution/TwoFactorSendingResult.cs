/*
 * Carries the provider and code produced for one account within an organization item.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class TwoFactorSendingResult
    {
        public int OrgItemId { get; set; }
        public int AccountId { get; set; }
        public TwoFactorProvider Provider { get; set; }
        public string Code { get; set; }
    }
}
