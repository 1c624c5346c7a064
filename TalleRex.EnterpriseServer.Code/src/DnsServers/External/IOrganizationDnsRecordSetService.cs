/*
 * Declares a synchronous lookup of one record set, by name and type, within an organization item.
 */
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IOrganizationDnsRecordSetService
    {
        ExternalDnsLookupResult GetRecordSet(int orgItemId, string recordName, DnsRecordType recordType);
    }
}
