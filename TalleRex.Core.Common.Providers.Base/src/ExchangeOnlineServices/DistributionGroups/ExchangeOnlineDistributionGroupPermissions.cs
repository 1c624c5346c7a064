/*
 * Lists the accounts holding SendAs and SendOnBehalf rights on a group; both lists start null,
 * since nothing here initializes them.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    [AutoDataContract]
    public class ExchangeOnlineDistributionGroupPermissions
    {
        public List<ExchangeOnlineAccount> SendAs { get; set; }

        public List<ExchangeOnlineAccount> SendOnBehalf { get; set; }
    }
}
