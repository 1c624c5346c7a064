using System;

// The Exchange provider (017 ExchangeBase.GetMailboxesStatistics), the proxy
// (001), the enterprise server (015, 023) and 010's InitialOrganizationData hand an array of it on.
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
