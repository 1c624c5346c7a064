/*
 * Splits a domain name into its registrable parts by passing it to the injected public suffix list
 * and returning what ParseForRegistration gives.
 */
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using Nager.PublicSuffix;

namespace TalleRex.EnterpriseServer.Code.Common;

public class DomainPartsHelper : IDomainPartsHelper
{
    private readonly IPublicSuffixList _publicSuffixList;

    public DomainPartsHelper(IPublicSuffixList publicSuffixList) => _publicSuffixList = publicSuffixList;

    public DomainInfo? GetDomainInfo(string domainName) => _publicSuffixList.ParseForRegistration(domainName);
}
