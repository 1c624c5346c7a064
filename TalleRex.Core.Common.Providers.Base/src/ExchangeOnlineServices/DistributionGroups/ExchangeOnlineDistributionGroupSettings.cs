/*
 * Base settings type holding only a DisplayName tagged PsObjectProperty; the general settings type
 * extends it.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    [AutoDataContract]
    public class ExchangeOnlineDistributionGroupSettings
    {
        [PsObjectProperty]
        public string DisplayName { get; set; }
    }
}
