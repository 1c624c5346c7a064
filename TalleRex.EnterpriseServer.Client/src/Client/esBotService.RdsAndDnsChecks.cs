/*
 * Client-side proxy calls that pass bot requests to server endpoints under the esBotService path.
 * The requests cover managed devices, Remote Desktop sessions and collections, AI-flagged notes,
 * customer lookups, and DNS and mail-authentication checks. Each operation comes as a blocking
 * method and an Async twin, which build the same URI through EnviromentHelper.GetUri and post the
 * same body through the inherited SendPostRequestAsync. Both forms read the reply the same way:
 * when IsSuccess is false they throw whatever GetException produces, and otherwise they return
 * Data. No fields are declared alongside these methods, so no call depends on an earlier one on
 * the client side.
 */
namespace TalleRex.EnterpriseServer.Client
{
	using System;    
	using System.Data.Common;
	using System.Net.Http;
	using System.Xml.Serialization;
	using System.Threading.Tasks;

	using TalleRex.Base.BaseProxy.Base;
	using TalleRex.Base.BaseProxy.Base.Models;
	using TalleRex.Base.BaseProxy.Helpers;

	using TalleRex.Base.BaseProxy;
	using TalleRex.Providers.Base.RemoteDesktopServices;
	using TalleRex.EnterpriseServer.Base.Bot;
	using TalleRex.EnterpriseServer.Base.DnsServers;
	using TalleRex.Providers.Base.DNS;
	using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
	using TalleRex.EnterpriseServer.Base.WindowsAgent;


	// esBotService
	public partial class esBotService: TalleRex.Base.BaseProxy.Base.ServiceProxy
	{

		/// <summary>
		/// Posts orgItemId and deviceName as one body object; how the name is matched within the
		/// organization is left to the server, and a failed reply surfaces as the exception from
		/// GetException rather than as a null result.
		/// </summary>
		public ManagedDeviceInfo GetManagedDeviceByOrg(int orgItemId, string deviceName)
		{
			// The lambda gives RunSync a task factory rather than a started task; the anonymous
			// object's property names, not the C# parameter names, are the field names the
			// endpoint receives.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ManagedDeviceInfo, object>(EnviromentHelper.GetUri("esBotService/GetManagedDeviceByOrg"), new
			{
				orgItemId = orgItemId,
				deviceName = deviceName
			}));
			// Checking IsSuccess before reading Data keeps a failed call from handing a default or
			// partial value back to the caller.
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async twin of GetManagedDeviceByOrg with the same endpoint path and body shape, awaited
		/// instead of run through RunSync, so any change to one must be copied to the other.
		/// </summary>
		public async Task<ManagedDeviceInfo> GetManagedDeviceByOrgAsync(int orgItemId, string deviceName)
		{
			var response = await SendPostRequestAsync<ManagedDeviceInfo, object>(EnviromentHelper.GetUri("esBotService/GetManagedDeviceByOrg"), new
			{
				orgItemId = orgItemId,
				deviceName = deviceName
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Takes the Guid first and the organization id second, the reverse of
		/// GetManagedDeviceByOrg's order, so callers moving between the two must watch argument
		/// order.
		/// </summary>
		public DeviceInfo GetDeviceByManagedDeviceIdForOrg(Guid deviceId, int orgItemId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfo, object>(EnviromentHelper.GetUri("esBotService/GetDeviceByManagedDeviceIdForOrg"), new
			{
				deviceId = deviceId,
				orgItemId = orgItemId
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<DeviceInfo> GetDeviceByManagedDeviceIdForOrgAsync(Guid deviceId, int orgItemId)
		{
			var response = await SendPostRequestAsync<DeviceInfo, object>(EnviromentHelper.GetUri("esBotService/GetDeviceByManagedDeviceIdForOrg"), new
			{
				deviceId = deviceId,
				orgItemId = orgItemId
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Both filters are nullable and are posted even when null, so the body always carries
		/// collectionId and itemId fields; what a null filter means is decided by the server.
		/// </summary>
		public RdsUserSession[] GetRdsUserSessions(int? collectionId, int? itemId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RdsUserSession[], object>(EnviromentHelper.GetUri("esBotService/GetRdsUserSessions"), new
			{
				collectionId = collectionId,
				itemId = itemId
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<RdsUserSession[]> GetRdsUserSessionsAsync(int? collectionId, int? itemId)
		{
			var response = await SendPostRequestAsync<RdsUserSession[], object>(EnviromentHelper.GetUri("esBotService/GetRdsUserSessions"), new
			{
				collectionId = collectionId,
				itemId = itemId
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Uses the non-generic SendPostRequestAsync because nothing is read back; success is the
		/// only outcome, and failure is reported by throwing.
		/// </summary>
		public void LogOffRdsUser(int itemId, string unifiedSessionId, string hostServer, int? serverId, int? azureServiceId)
		{
			// The nullable serverId and azureServiceId go out as null fields when unset, and
			// nothing here checks which of them is given.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/LogOffRdsUser"), new
			{
				itemId = itemId,
				unifiedSessionId = unifiedSessionId,
				hostServer = hostServer,
				serverId = serverId,
				azureServiceId = azureServiceId
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Returns a plain Task, so awaiting it is the only way the caller sees the exception
		/// thrown when IsSuccess is false.
		/// </summary>
		public async Task LogOffRdsUserAsync(int itemId, string unifiedSessionId, string hostServer, int? serverId, int? azureServiceId)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/LogOffRdsUser"), new
			{
				itemId = itemId,
				unifiedSessionId = unifiedSessionId,
				hostServer = hostServer,
				serverId = serverId,
				azureServiceId = azureServiceId
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}


		/// <summary>
		/// Unlike the calls with several arguments, this one posts the bare accountId as the whole
		/// body rather than wrapping it in a named field, so the endpoint must read a plain value.
		/// </summary>
		public RdsCollection[] GetAccessibleRdsCollections(int accountId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RdsCollection[], object>(EnviromentHelper.GetUri("esBotService/GetAccessibleRdsCollections"), accountId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<RdsCollection[]> GetAccessibleRdsCollectionsAsync(int accountId)
		{
			var response = await SendPostRequestAsync<RdsCollection[], object>(EnviromentHelper.GetUri("esBotService/GetAccessibleRdsCollections"), accountId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Uses the same bare-value body as GetAccessibleRdsCollections, here customerId; the array
		/// from Data is passed through unchanged, whether empty or not.
		/// </summary>
		public AIFlaggedNote[] GetAIFlaggedNotesByCustomerId(int customerId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AIFlaggedNote[], object>(EnviromentHelper.GetUri("esBotService/GetAIFlaggedNotesByCustomerId"), customerId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<AIFlaggedNote[]> GetAIFlaggedNotesByCustomerIdAsync(int customerId)
		{
			var response = await SendPostRequestAsync<AIFlaggedNote[], object>(EnviromentHelper.GetUri("esBotService/GetAIFlaggedNotesByCustomerId"), customerId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// The nullable int return lets a successful call yield no id, so callers must test
		/// HasValue rather than wait for an exception when a name has no match.
		/// </summary>
		public int? GetCustomerIdByCompanyName(string companyName)
		{
			// companyName is posted as the bare body with no client-side check, so a null or empty
			// name reaches the server as-is.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esBotService/GetCustomerIdByCompanyName"), companyName));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<int?> GetCustomerIdByCompanyNameAsync(string companyName)
		{
			var response = await SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esBotService/GetCustomerIdByCompanyName"), companyName);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Both the identifier and the name are sent, and neither is required here; which one the
		/// server matches on is not decided in this method.
		/// </summary>
		public ConnectWiseCompanyCustomer[] GetCustomersByConnectWiseCompany(string companyIdentifier, string companyName)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectWiseCompanyCustomer[], object>(EnviromentHelper.GetUri("esBotService/GetCustomersByConnectWiseCompany"), new
			{
				companyIdentifier = companyIdentifier,
				companyName = companyName
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<ConnectWiseCompanyCustomer[]> GetCustomersByConnectWiseCompanyAsync(string companyIdentifier, string companyName)
		{
			var response = await SendPostRequestAsync<ConnectWiseCompanyCustomer[], object>(EnviromentHelper.GetUri("esBotService/GetCustomersByConnectWiseCompany"), new
			{
				companyIdentifier = companyIdentifier,
				companyName = companyName
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// recordType is the DnsRecordType enum from the DNS provider library and is posted with
		/// the record name and itemId; the lookup itself runs behind the endpoint.
		/// </summary>
		public ExternalDnsLookupResult LookupDnsRecords(int itemId, string name, DnsRecordType recordType)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExternalDnsLookupResult, object>(EnviromentHelper.GetUri("esBotService/LookupDnsRecords"), new
			{
				itemId = itemId,
				name = name,
				recordType = recordType
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Same body and path as LookupDnsRecords; keep the two in step when adding fields.
		/// </summary>
		public async Task<ExternalDnsLookupResult> LookupDnsRecordsAsync(int itemId, string name, DnsRecordType recordType)
		{
			var response = await SendPostRequestAsync<ExternalDnsLookupResult, object>(EnviromentHelper.GetUri("esBotService/LookupDnsRecords"), new
			{
				itemId = itemId,
				name = name,
				recordType = recordType
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// The domain is sent unchanged, with no trimming or case folding on the client.
		/// </summary>
		public DnssecStatusResult GetDnssecStatus(int itemId, string domain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DnssecStatusResult, object>(EnviromentHelper.GetUri("esBotService/GetDnssecStatus"), new
			{
				itemId = itemId,
				domain = domain
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<DnssecStatusResult> GetDnssecStatusAsync(int itemId, string domain)
		{
			var response = await SendPostRequestAsync<DnssecStatusResult, object>(EnviromentHelper.GetUri("esBotService/GetDnssecStatus"), new
			{
				itemId = itemId,
				domain = domain
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// dkimSelector and senderIp default to null and are then posted as null fields, so callers
		/// may omit them without the body changing shape.
		/// </summary>
		public DomainMailAuthResult GetDomainMailAuth(int itemId, string domain, string dkimSelector = null, string senderIp = null)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainMailAuthResult, object>(EnviromentHelper.GetUri("esBotService/GetDomainMailAuth"), new
			{
				itemId = itemId,
				domain = domain,
				dkimSelector = dkimSelector,
				senderIp = senderIp
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<DomainMailAuthResult> GetDomainMailAuthAsync(int itemId, string domain, string dkimSelector = null, string senderIp = null)
		{
			var response = await SendPostRequestAsync<DomainMailAuthResult, object>(EnviromentHelper.GetUri("esBotService/GetDomainMailAuth"), new
			{
				itemId = itemId,
				domain = domain,
				dkimSelector = dkimSelector,
				senderIp = senderIp
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Here the signature requires senderIp, unlike GetDomainMailAuth, though a null value
		/// still passes through unchanged.
		/// </summary>
		public SpfCheckResult CheckSpfResult(int itemId, string domain, string senderIp)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SpfCheckResult, object>(EnviromentHelper.GetUri("esBotService/CheckSpfResult"), new
			{
				itemId = itemId,
				domain = domain,
				senderIp = senderIp
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<SpfCheckResult> CheckSpfResultAsync(int itemId, string domain, string senderIp)
		{
			var response = await SendPostRequestAsync<SpfCheckResult, object>(EnviromentHelper.GetUri("esBotService/CheckSpfResult"), new
			{
				itemId = itemId,
				domain = domain,
				senderIp = senderIp
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Only itemId and headerFrom are required, and the other four go out as null when omitted.
		/// spfResult and dkimResult are plain strings, so an earlier verdict is passed as text
		/// rather than as a typed result such as SpfCheckResult.
		/// </summary>
		public DmarcAlignmentResult CheckDmarcAlignment(int itemId, string headerFrom, string mailFrom = null, string dkimDomain = null, string spfResult = null, string dkimResult = null)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DmarcAlignmentResult, object>(EnviromentHelper.GetUri("esBotService/CheckDmarcAlignment"), new
			{
				itemId = itemId,
				headerFrom = headerFrom,
				mailFrom = mailFrom,
				dkimDomain = dkimDomain,
				spfResult = spfResult,
				dkimResult = dkimResult
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<DmarcAlignmentResult> CheckDmarcAlignmentAsync(int itemId, string headerFrom, string mailFrom = null, string dkimDomain = null, string spfResult = null, string dkimResult = null)
		{
			var response = await SendPostRequestAsync<DmarcAlignmentResult, object>(EnviromentHelper.GetUri("esBotService/CheckDmarcAlignment"), new
			{
				itemId = itemId,
				headerFrom = headerFrom,
				mailFrom = mailFrom,
				dkimDomain = dkimDomain,
				spfResult = spfResult,
				dkimResult = dkimResult
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Uses the same itemId plus domain body as GetDnssecStatus and GetDomainAge; only the path
		/// string and result type differ, so a new call copied from one of these needs both changed
		/// in both methods.
		/// </summary>
		public EmailRoutingProfile GetEmailRoutingProfile(int itemId, string domain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailRoutingProfile, object>(EnviromentHelper.GetUri("esBotService/GetEmailRoutingProfile"), new
			{
				itemId = itemId,
				domain = domain
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<EmailRoutingProfile> GetEmailRoutingProfileAsync(int itemId, string domain)
		{
			var response = await SendPostRequestAsync<EmailRoutingProfile, object>(EnviromentHelper.GetUri("esBotService/GetEmailRoutingProfile"), new
			{
				itemId = itemId,
				domain = domain
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


		/// <summary>
		/// Returns the DomainRegistrationResult straight from Data; this method computes nothing
		/// from it.
		/// </summary>
		public DomainRegistrationResult GetDomainAge(int itemId, string domain)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainRegistrationResult, object>(EnviromentHelper.GetUri("esBotService/GetDomainAge"), new
			{
				itemId = itemId,
				domain = domain
			}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaits without ConfigureAwait, so the continuation that checks IsSuccess resumes on the
		/// caller's captured context when one exists.
		/// </summary>
		public async Task<DomainRegistrationResult> GetDomainAgeAsync(int itemId, string domain)
		{
			var response = await SendPostRequestAsync<DomainRegistrationResult, object>(EnviromentHelper.GetUri("esBotService/GetDomainAge"), new
			{
				itemId = itemId,
				domain = domain
			});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}


	}
}
