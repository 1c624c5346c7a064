/*
 * Describes one permission entry: an account with its access string, display and principal names,
 * nullable group and user account ids, and the member ExchangeAccount list for groups.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class ESPermission
    {
        public List<ExchangeAccount> GroupAccountList { get; set; }
        public int? GroupAccountId { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public int? UserAccointId { get; set; }

        public string Account { get; set; }

        public string Access { get; set; }

        public bool IsGroup { get; set; }

        public bool IsAccountDeleted { get; set; }
    }
}
