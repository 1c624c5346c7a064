/*
 * Client-side wrappers for the server's domain operations. Each method posts its arguments to an
 * "esServers/..." endpoint built by EnviromentHelper.GetUri and receives an ApiResponse<T>. If
 * IsSuccess is false it throws the exception that response.GetException supplies; otherwise it
 * returns Data unchanged. Most operations come as a pair: a blocking version that runs the request
 * through AsyncHelpers.RunSync, and an Async version that awaits the same call. Arguments go
 * either as one bare value or wrapped in an anonymous object, and this part of the class keeps no
 * state of its own.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.DNS;
using System;
using System.Data;
using TalleRex.Base.BaseProxy.Base.Models;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esServers : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		/// <summary>
		/// Blocks the calling thread until the post completes. The packageId is sent as the bare
		/// request body, not wrapped in an object, so the endpoint receives a single integer.
		/// </summary>
		public DomainInfo[] GetResellerDomains(int packageId)
		{
			// The lambda defers the request so that RunSync itself starts the task and waits for
			// it. A task started outside the lambda would already be running before RunSync took
			// control.
			ApiResponse<DomainInfo[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo[], object>(EnviromentHelper.GetUri("esServers/GetResellerDomains"), packageId));
			// A failed response never falls through to return Data. The caller gets the exception
			// from GetException rather than a default or partial result.
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Same endpoint and payload as GetResellerDomains but awaited instead of blocked on.
		/// Change both together so the two stay equivalent.
		/// </summary>
		public async Task<DomainInfo[]> GetResellerDomainsAsync(int packageId)
		{
			ApiResponse<DomainInfo[]> response = await SendPostRequestAsync<DomainInfo[], object>(EnviromentHelper.GetUri("esServers/GetResellerDomains"), packageId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Same shape as the other list lookups: packageId goes as a bare value to its own
		/// endpoint, and the DomainInfo array comes back as returned.
		/// </summary>
		public DomainInfo[] GetDomainsForInstantAlias(int packageId)
		{
			ApiResponse<DomainInfo[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo[], object>(EnviromentHelper.GetUri("esServers/GetDomainsForInstantAlias"), packageId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of GetDomainsForInstantAlias; endpoint and payload must match it.
		/// </summary>
		public async Task<DomainInfo[]> GetDomainsForInstantAliasAsync(int packageId)
		{
			ApiResponse<DomainInfo[]> response = await SendPostRequestAsync<DomainInfo[], object>(EnviromentHelper.GetUri("esServers/GetDomainsForInstantAlias"), packageId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Sends packageId alone to the HyperV-specific endpoint and returns the array without
		/// filtering or copying on the client.
		/// </summary>
		public DomainInfo[] GetDomainsForHyperV(int packageId)
		{
			ApiResponse<DomainInfo[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo[], object>(EnviromentHelper.GetUri("esServers/GetDomainsForHyperV"), packageId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of GetDomainsForHyperV; keep the endpoint string identical.
		/// </summary>
		public async Task<DomainInfo[]> GetDomainsForHyperVAsync(int packageId)
		{
			ApiResponse<DomainInfo[]> response = await SendPostRequestAsync<DomainInfo[], object>(EnviromentHelper.GetUri("esServers/GetDomainsForHyperV"), packageId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Posts the whole DomainInfo as the body and returns the integer the server sends back.
		/// Nothing on the client inspects or validates the domain before sending.
		/// </summary>
		public int AddDomain(DomainInfo domain)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDomain"), domain));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async Task<int> AddDomainAsync(DomainInfo domain)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDomain"), domain);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Wraps all eight paging and filter arguments in one anonymous object. No client-side
		/// checks apply, so for example startRow 0 with maximumRows 20 is passed through as is, and
		/// null filter strings are sent as null. The rows come back as a DataSet.
		/// </summary>
		public DataSet GetDomainsPaged(int packageId, int serverId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			// The anonymous object takes its property names from the parameter names, so renaming
			// a parameter also renames the matching property in the payload.
			ApiResponse<DataSet> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetDomainsPaged"), new
			{
				packageId,
				serverId,
				recursive,
				filterColumn,
				filterValue,
				sortColumn,
				startRow,
				maximumRows
			}));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of GetDomainsPaged. Its anonymous object must list the same eight
		/// properties, or the two versions send different payloads.
		/// </summary>
		public async Task<DataSet> GetDomainsPagedAsync(int packageId, int serverId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			ApiResponse<DataSet> response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetDomainsPaged"), new
			{
				packageId,
				serverId,
				recursive,
				filterColumn,
				filterValue,
				sortColumn,
				startRow,
				maximumRows
			});
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Keyed by userId rather than packageId, sent as a bare integer. Returns the server's
		/// count unchanged.
		/// </summary>
		public int GetActiveDomainsCountByUserId(int userId)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/GetActiveDomainsCountByUserId"), userId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of GetActiveDomainsCountByUserId.
		/// </summary>
		public async Task<int> GetActiveDomainsCountByUserIdAsync(int userId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/GetActiveDomainsCountByUserId"), userId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Fetches a single domain by id. Whatever Data holds on success is returned, with no check
		/// on the client that a domain was found.
		/// </summary>
		public DomainInfo GetDomain(int domainId)
		{
			ApiResponse<DomainInfo> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo, object>(EnviromentHelper.GetUri("esServers/GetDomain"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async Task<DomainInfo> GetDomainAsync(int domainId)
		{
			ApiResponse<DomainInfo> response = await SendPostRequestAsync<DomainInfo, object>(EnviromentHelper.GetUri("esServers/GetDomain"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// The result type is nullable, and Data is returned directly. A successful call can
		/// therefore still hand the caller null, which the caller must handle.
		/// </summary>
		public DomainStatus? GetDomainStatus(int domainId)
		{
			ApiResponse<DomainStatus?> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainStatus?, object>(EnviromentHelper.GetUri("esServers/GetDomainStatus"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of GetDomainStatus; the same nullable result passes straight through.
		/// </summary>
		public async Task<DomainStatus?> GetDomainStatusAsync(int domainId)
		{
			ApiResponse<DomainStatus?> response = await SendPostRequestAsync<DomainStatus?, object>(EnviromentHelper.GetUri("esServers/GetDomainStatus"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Flattens twenty separate arguments into one anonymous object for the provisioning
		/// endpoint. Adding or removing an option means changing this signature, the object below
		/// and the async twin together.
		/// </summary>
		public int AddDomainWithProvisioning(int packageId, string domainName, DomainType domainType, bool createWebSite, bool enableSSLForWebSite, int pointWebSiteId, int pointMailDomainId, bool createDnsZone, bool allowSubDomains, string hostName, bool isAutoRenew, bool isUseForInstanceAliasHostnames, bool allowHypervHostnames, bool allowHypervForAllCustomers, bool excludeDomainFromDmarcAutoCorrection, bool cwDisableTicketCreationDkimDnsMissing, bool cwDisableTicketCreationSpfDnsMissing, bool cwDisableTicketCreationDmarcDnsMissing, bool cwDisableTicketCreationDkimSignatureNotConfigured, bool cwDisableTicketCreationDmarcRecordIsNonCompliant)
		{
			// Property names follow the parameter names exactly, including the cw-prefixed flags.
			// A misspelled or renamed parameter changes the property that is sent.
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDomainWithProvisioning"), new
			{
				packageId,
				domainName,
				domainType,
				createWebSite,
				enableSSLForWebSite,
				pointWebSiteId,
				pointMailDomainId,
				createDnsZone,
				allowSubDomains,
				hostName,
				isAutoRenew,
				isUseForInstanceAliasHostnames,
				allowHypervHostnames,
				allowHypervForAllCustomers,
				excludeDomainFromDmarcAutoCorrection,
				cwDisableTicketCreationDkimDnsMissing,
				cwDisableTicketCreationSpfDnsMissing,
				cwDisableTicketCreationDmarcDnsMissing,
				cwDisableTicketCreationDkimSignatureNotConfigured,
				cwDisableTicketCreationDmarcRecordIsNonCompliant
			}));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of AddDomainWithProvisioning. It must keep the same twenty properties, in
		/// the same names, as the blocking version.
		/// </summary>
		public async Task<int> AddDomainWithProvisioningAsync(int packageId, string domainName, DomainType domainType, bool createWebSite, bool enableSSLForWebSite, int pointWebSiteId, int pointMailDomainId, bool createDnsZone, bool allowSubDomains, string hostName, bool isAutoRenew, bool isUseForInstanceAliasHostnames, bool allowHypervHostnames, bool allowHypervForAllCustomers, bool excludeDomainFromDmarcAutoCorrection, bool cwDisableTicketCreationDkimDnsMissing, bool cwDisableTicketCreationSpfDnsMissing, bool cwDisableTicketCreationDmarcDnsMissing, bool cwDisableTicketCreationDkimSignatureNotConfigured, bool cwDisableTicketCreationDmarcRecordIsNonCompliant)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDomainWithProvisioning"), new
			{
				packageId,
				domainName,
				domainType,
				createWebSite,
				enableSSLForWebSite,
				pointWebSiteId,
				pointMailDomainId,
				createDnsZone,
				allowSubDomains,
				hostName,
				isAutoRenew,
				isUseForInstanceAliasHostnames,
				allowHypervHostnames,
				allowHypervForAllCustomers,
				excludeDomainFromDmarcAutoCorrection,
				cwDisableTicketCreationDkimDnsMissing,
				cwDisableTicketCreationSpfDnsMissing,
				cwDisableTicketCreationDmarcDnsMissing,
				cwDisableTicketCreationDkimSignatureNotConfigured,
				cwDisableTicketCreationDmarcRecordIsNonCompliant
			});
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Background variant that bundles the provisioning options in one
		/// AddDomainWithProvisioningModel. The payload has exactly two properties, packageId and
		/// addDomain.
		/// </summary>
		public int AddDomainWithBackgroundProvisioning(int packageId, AddDomainWithProvisioningModel addDomain)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDomainWithBackgroundProvisioning"), new { packageId, addDomain }));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of AddDomainWithBackgroundProvisioning with the identical two-property
		/// payload.
		/// </summary>
		public async Task<int> AddDomainWithBackgroundProvisioningAsync(int packageId, AddDomainWithProvisioningModel addDomain)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddDomainWithBackgroundProvisioning"), new { packageId, addDomain });
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Posts the full DomainInfo, like AddDomain, but to the update endpoint. The integer
		/// result is returned without interpretation.
		/// </summary>
		public int UpdateDomain(DomainInfo domain)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateDomain"), domain));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of UpdateDomain.
		/// </summary>
		public async Task<int> UpdateDomainAsync(DomainInfo domain)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateDomain"), domain);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Sends only the domainId. The returned integer is passed back as the server produced it,
		/// so any meaning it carries is decided on the server.
		/// </summary>
		public int DeleteDomain(int domainId)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDomain"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of DeleteDomain.
		/// </summary>
		public async Task<int> DeleteDomainAsync(int domainId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteDomain"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Same id-only payload as DeleteDomain but aimed at the detach endpoint; the two differ
		/// here only in the endpoint name.
		/// </summary>
		public int DetachDomain(int domainId)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DetachDomain"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of DetachDomain.
		/// </summary>
		public async Task<int> DetachDomainAsync(int domainId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DetachDomain"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// This is the first of four DNS state calls that share one pattern: domainId goes out as a
		/// bare value, and the server's integer comes back unchanged.
		/// </summary>
		public int EnableDomainDns(int domainId)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/EnableDomainDns"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of EnableDomainDns.
		/// </summary>
		public async Task<int> EnableDomainDnsAsync(int domainId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/EnableDomainDns"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Counterpart endpoint to EnableDomainDns, with the same payload and result handling.
		/// </summary>
		public int DisableDomainDns(int domainId)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DisableDomainDns"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of DisableDomainDns.
		/// </summary>
		public async Task<int> DisableDomainDnsAsync(int domainId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DisableDomainDns"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Suspend endpoint, paired with ResumeDomainDns below; both send only the domainId.
		/// </summary>
		public int SuspendDomainDns(int domainId)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/SuspendDomainDns"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of SuspendDomainDns.
		/// </summary>
		public async Task<int> SuspendDomainDnsAsync(int domainId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/SuspendDomainDns"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Resume endpoint and counterpart to SuspendDomainDns, with the same payload and result
		/// handling.
		/// </summary>
		public int ResumeDomainDns(int domainId)
		{
			ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/ResumeDomainDns"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaited twin of ResumeDomainDns.
		/// </summary>
		public async Task<int> ResumeDomainDnsAsync(int domainId)
		{
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/ResumeDomainDns"), domainId);
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Reads the DNS zone state for one domain. Only a blocking version appears here, so
		/// callers on an async path block a thread while it runs.
		/// </summary>
		public DnsZoneState GetDomainDnsState(int domainId)
		{
			// DnsZoneState comes back as the response's Data. The client does not map or check it.
			ApiResponse<DnsZoneState> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DnsZoneState, object>(EnviromentHelper.GetUri("esServers/GetDomainDnsState"), domainId));
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}
	}
}
