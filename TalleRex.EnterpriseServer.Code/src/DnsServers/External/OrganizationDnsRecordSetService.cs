using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using BaseHostedSolution = TalleRex.Base;
using ProviderBase = TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
/// An organization's own-domain DNS as resolved by the panel's
/// organization-scoped server resolution (<see cref="IServerController"/>).
/// </summary>
public sealed class OrganizationDnsRecordSetService : IOrganizationDnsRecordSetService
{
	private BaseHostedSolution.Defer.Defer<IOrganizationController> _organizationController;

	private BaseHostedSolution.Defer.Defer<IServerController> _serverController;

	public OrganizationDnsRecordSetService(
		BaseHostedSolution.Defer.Defer<IOrganizationController> organizationController,
		BaseHostedSolution.Defer.Defer<IServerController> serverController)
	{
		_organizationController = organizationController;
		_serverController = serverController;
	}

	public ExternalDnsLookupResult GetRecordSet(
		int orgItemId,
		string recordName,
		ProviderBase.DNS.DnsRecordType recordType)
	{
		// Null here means "no answer for this organization", not an empty record set.
		if (orgItemId <= 0 || string.IsNullOrWhiteSpace(recordName))
		{
			return null;
		}

		List<ProviderBase.HostedSolution.OrganizationDomainName> domains =
			_organizationController.Value.GetOrganizationDomains(orgItemId, false);
		if (domains == null)
		{
			return null;
		}

		// The longest matching domain wins, so a record under "eu.contoso.com" resolves to that
		// domain's zone rather than to "contoso.com".
		ProviderBase.HostedSolution.OrganizationDomainName match =
			domains
				.Where(d => !string.IsNullOrWhiteSpace(d.DomainName)
					&& IsNameInDomain(recordName, d.DomainName))
				.OrderByDescending(d => d.DomainName.Length)
				.FirstOrDefault();
		if (match == null)
		{
			return null;
		}

		return _serverController.Value.GetDomainDnsRecordSet(
			match.DomainId, recordName.Trim().TrimEnd('.'), recordType);
	}

	/// <summary>
	/// Whether a DNS name is the apex <paramref name="domainName"/> or a
	/// subdomain of it, judged on whole labels so that
	/// <c>notcontoso.com</c> is not taken to be in <c>contoso.com</c>.
	/// </summary>
	public static bool IsNameInDomain(string name, string domainName)
	{
		string n = (name ?? string.Empty).Trim().TrimEnd('.');
		string d = (domainName ?? string.Empty).Trim().TrimEnd('.');
		if (n.Length == 0 || d.Length == 0)
		{
			return false;
		}

		// Prefixing the dot forces a label boundary: "a.contoso.com" matches "contoso.com" but
		// "notcontoso.com" does not.
		return n.Equals(d, StringComparison.OrdinalIgnoreCase)
			|| n.EndsWith("." + d, StringComparison.OrdinalIgnoreCase);
	}
}
