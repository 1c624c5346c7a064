using System;
using TalleRex.Providers.Base.ExchangeOnlineServices;

// The on-premises transport rule parameters have the members of their Exchange Online
// counterparts, so they are those classes under the names ExchangeTransportRule uses.
namespace TalleRex.Providers.Base.HostedSolution
{
    [Serializable]
    public class ExchangeTransportRulePropertyParameter : ExchangeOnlineTransportRulePropertyParameter
    {
    }

    [Serializable]
    public class ExchangeTransportSensitiveInfoParameter : ExchangeOnlineTransportSensitiveInfoParameter
    {
    }
}
