using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Provides object properties for a given service
    /// </summary>
    [AutoDataContract]
    public class ExchangeOnlineServiceSettingsConstants
    {
        /// <summary>
        /// These values are setting names, not credentials, so they must keep matching the keys
        /// under which the settings are stored.
        /// </summary>
        public const string PartnerUsername = "PartnerUsername";
        public const string PartnerPassword = "PartnerPassword";
    }
}
