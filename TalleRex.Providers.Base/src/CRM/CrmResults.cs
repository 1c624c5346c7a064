using System;

// Results of the CRM and BlackBerry provider contracts (ICRM, IBlackBerry): the server agent (TalleRex.Server's
// controllers, TalleRex.Providers.WebServices's services) and the proxy (TalleRex.CoreEsToServerProxy) hand them on.
namespace TalleRex.Providers.Common
{
    [Serializable]
    public class OrganizationResult : ResultObject
    {
    }
}

namespace TalleRex.Providers.ResultObjects
{
    [Serializable]
    public class UserResult : TalleRex.Providers.Common.ResultObject
    {
    }

    [Serializable]
    public class CRMBusinessUnitsResult : TalleRex.Providers.Common.ResultObject
    {
    }

    [Serializable]
    public class CrmRolesResult : TalleRex.Providers.Common.ResultObject
    {
    }

    [Serializable]
    public class CrmUserResult : TalleRex.Providers.Common.ResultObject
    {
    }

    [Serializable]
    public class BlackBerryUserStatsResult : TalleRex.Providers.Common.ResultObject
    {
    }
}

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>A currency a CRM organization can take as its base currency (ICRM.GetCurrencyList).</summary>
    [Serializable]
    public class Currency
    {
    }
}
