using System;

// The Exchange provider (TalleRex.Providers.HostedSolution ExchangeBase.GetMailboxesStatistics), the proxy
// (TalleRex.CoreEsToServerProxy), the enterprise server (TalleRex.EnterpriseServer.Code, TalleRex.EnterpriseServer) and TalleRex.EnterpriseServer.Base's InitialOrganizationData hand an array of it on.
namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// Statistics of one mailbox or public folder of an organization.
    /// </summary>
    [Serializable]
    public class ExchangeItemStatistics
    {
    }
}
