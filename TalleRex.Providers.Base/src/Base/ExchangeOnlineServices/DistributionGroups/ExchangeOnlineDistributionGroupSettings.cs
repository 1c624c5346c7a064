/*
 * Base settings that the distribution group settings types share. Its one property, DisplayName,
 * carries PsObjectProperty with a null argument.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    public class ExchangeOnlineDistributionGroupSettings
    {
        [PsObjectProperty(null)]
        public string DisplayName { get; set; }
    }
}
