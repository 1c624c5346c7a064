/*
 * Declares public suffix list parsing and upkeep of the list. Parse and GetOrganizationalDomain
 * each have a registration counterpart, and both string forms also return a usedList flag.
 * SyncIfDueAsync differs from SyncAsync by also taking a maxAge, and both record who requested the
 * sync.
 */
using TalleRex.EnterpriseServer.Base.DnsServers;
using Nager.PublicSuffix;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IPublicSuffixList
    {
        DomainInfo Parse(string domain);
        string GetOrganizationalDomain(string domain, out bool usedList);
        DomainInfo ParseForRegistration(string domain);
        string GetRegistrationDomain(string domain, out bool usedList);
        PublicSuffixListInfo GetInfo();
        Task<PublicSuffixSyncResult> SyncAsync(string requestedBy, CancellationToken cancellationToken = default);
        Task<PublicSuffixSyncResult> SyncIfDueAsync(string requestedBy, TimeSpan maxAge, CancellationToken cancellationToken = default);
    }
}
