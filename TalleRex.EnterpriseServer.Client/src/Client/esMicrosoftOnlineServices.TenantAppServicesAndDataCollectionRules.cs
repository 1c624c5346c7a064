/*
 * Client-side proxy methods that send tenant Azure queries and updates to enterprise-server routes
 * under esMicrosoftOnlineServices. They cover app services with their certificates and backups,
 * Azure resources (whole or paged), workspace lists, the system preferred MFA policy, and data
 * collection rules. Every operation comes as a blocking method and an Async twin that build the
 * same URI and payload, and the blocking form hands the async send to AsyncHelpers.RunSync. Each
 * call posts once through the inherited SendPostRequestAsync, turns an unsuccessful ApiResponse
 * into a thrown exception, and otherwise returns the response Data or nothing. No state is kept
 * between calls.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;


namespace TalleRex.EnterpriseServer.Client
{
	public partial class esMicrosoftOnlineServices : ServiceProxy
	{

		/// <summary>
		/// Posts the bare itemId as the request body rather than wrapping it in an object. The
		/// route string must stay identical to the one in the Async twin so both forms reach the
		/// same endpoint.
		/// </summary>
		public AzureAppServiceCertificateItem[] GetTenantAppServiceCertificates(int itemId)
		{
			// RunSync waits for the async send to finish, so this call holds the caller for the
			// full round trip.
			ApiResponse<AzureAppServiceCertificateItem[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureAppServiceCertificateItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppServiceCertificates"), itemId));

			// An unsuccessful response is never handed back. GetException supplies the exception
			// thrown here, so callers only receive Data when IsSuccess is true.
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Sends the same request as GetTenantAppServiceCertificates but awaits it, so the caller's
		/// thread is not held while the post is in flight.
		/// </summary>
		public async Task<AzureAppServiceCertificateItem[]> GetTenantAppServiceCertificatesAsync(int itemId)
		{
			ApiResponse<AzureAppServiceCertificateItem[]> response = await SendPostRequestAsync<AzureAppServiceCertificateItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppServiceCertificates"), itemId);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public AzureAppServiceItem[] GetTenantAppServices(int itemId)
		{
			// Uses the same single-integer body as the certificate lookup; only the route and the
			// element type of the returned array differ.
			ApiResponse<AzureAppServiceItem[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureAppServiceItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppServices"), itemId));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<AzureAppServiceItem[]> GetTenantAppServicesAsync(int itemId)
		{
			ApiResponse<AzureAppServiceItem[]> response = await SendPostRequestAsync<AzureAppServiceItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppServices"), itemId);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public AzureAppServiceBackupItem[] GetTenantAppServiceBackups(int itemId, string resourceGroupName, string siteName)
		{
			// Several arguments travel as one anonymous object whose property names become the
			// keys of the posted payload. Renaming itemId, resourceGroupName or siteName here
			// changes what is sent, and the Async twin must build the same shape.
			ApiResponse<AzureAppServiceBackupItem[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureAppServiceBackupItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppServiceBackups"), new { itemId = itemId, resourceGroupName = resourceGroupName, siteName = siteName }));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<AzureAppServiceBackupItem[]> GetTenantAppServiceBackupsAsync(int itemId, string resourceGroupName, string siteName)
		{
			ApiResponse<AzureAppServiceBackupItem[]> response = await SendPostRequestAsync<AzureAppServiceBackupItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAppServiceBackups"), new { itemId = itemId, resourceGroupName = resourceGroupName, siteName = siteName });

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}




		public AzureResource[] GetTenantAzureResources(int itemId)
		{
			// Asks for the resources in a single response, with no paging arguments.
			ApiResponse<AzureResource[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureResource[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureResources"), itemId));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<AzureResource[]> GetTenantAzureResourcesAsync(int itemId)
		{
			ApiResponse<AzureResource[]> response = await SendPostRequestAsync<AzureResource[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureResources"), itemId);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public AzureResourcesPage GetTenantAzureResourcesPage(int itemId, int pageSize, int pageIndex)
		{
			// pageSize and pageIndex are forwarded unchanged, with no range check on this side.
			// For example, (5, 20, 0) posts { itemId = 5, pageSize = 20, pageIndex = 0 }, and a
			// zero or negative value is sent just as given.
			ApiResponse<AzureResourcesPage> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureResourcesPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureResourcesPage"), new { itemId = itemId, pageSize = pageSize, pageIndex = pageIndex }));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<AzureResourcesPage> GetTenantAzureResourcesPageAsync(int itemId, int pageSize, int pageIndex)
		{
			ApiResponse<AzureResourcesPage> response = await SendPostRequestAsync<AzureResourcesPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureResourcesPage"), new { itemId = itemId, pageSize = pageSize, pageIndex = pageIndex });

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}




		public AzureOMSWorkspace[] GetAzureWorkspacesSimplify(int itemId)
		{
			// Sends a single itemId body, as the tenant lookups above do.
			ApiResponse<AzureOMSWorkspace[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureOMSWorkspace[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureWorkspacesSimplify"), itemId));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<AzureOMSWorkspace[]> GetAzureWorkspacesSimplifyAsync(int itemId)
		{
			ApiResponse<AzureOMSWorkspace[]> response = await SendPostRequestAsync<AzureOMSWorkspace[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureWorkspacesSimplify"), itemId);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}




		public AzureOMSWorkspace[] GetAzureWorkspacesBySubscriptionSimplify(int orgItemId, string subcriptionId)
		{
			// The payload keys orgItemId and subcriptionId come from the anonymous property names.
			// The spelling here is what goes on the wire, and the Async twin uses the same names.
			ApiResponse<AzureOMSWorkspace[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureOMSWorkspace[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureWorkspacesBySubscriptionSimplify"), new { orgItemId = orgItemId, subcriptionId = subcriptionId }));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<AzureOMSWorkspace[]> GetAzureWorkspacesBySubscriptionSimplifyAsync(int orgItemId, string subcriptionId)
		{
			ApiResponse<AzureOMSWorkspace[]> response = await SendPostRequestAsync<AzureOMSWorkspace[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureWorkspacesBySubscriptionSimplify"), new { orgItemId = orgItemId, subcriptionId = subcriptionId });

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}



		/// <summary>
		/// Returns the same SystemPreferredMfaPolicy type that UpdateSystemPreferredMfaPolicy
		/// posts, so a caller can read it, change it and post it back under the same itemId.
		/// </summary>
		public SystemPreferredMfaPolicy GetSystemPreferredMfaPolicy(int itemId)
		{
			ApiResponse<SystemPreferredMfaPolicy> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemPreferredMfaPolicy, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSystemPreferredMfaPolicy"), itemId));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<SystemPreferredMfaPolicy> GetSystemPreferredMfaPolicyAsync(int itemId)
		{
			ApiResponse<SystemPreferredMfaPolicy> response = await SendPostRequestAsync<SystemPreferredMfaPolicy, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSystemPreferredMfaPolicy"), itemId);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public void UpdateSystemPreferredMfaPolicy(int itemId, SystemPreferredMfaPolicy policy)
		{
			// Uses the non-generic SendPostRequestAsync because no data is read back. Success is
			// signalled only by the absence of an exception.
			ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateSystemPreferredMfaPolicy"), new { itemId = itemId, policy = policy }));

			if (!response.IsSuccess)
				throw response.GetException();

			return;
		}


		public async Task UpdateSystemPreferredMfaPolicyAsync(int itemId, SystemPreferredMfaPolicy policy)
		{
			// Awaited form of the policy update with the same route and payload keys. It completes
			// without a value once the response is checked.
			ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateSystemPreferredMfaPolicy"), new { itemId = itemId, policy = policy });

			if (!response.IsSuccess)
				throw response.GetException();

			return;
		}



		public DataCollectionRuleModel GetDataCollectionRule(int orgItemId, int workspaceId)
		{
			// Here workspaceId is an int, unlike the string azureWorkspaceId that the other data
			// collection rule methods take, and it is posted under that exact key.
			ApiResponse<DataCollectionRuleModel> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataCollectionRuleModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDataCollectionRule"), new { orgItemId = orgItemId, workspaceId = workspaceId }));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<DataCollectionRuleModel> GetDataCollectionRuleAsync(int orgItemId, int workspaceId)
		{
			ApiResponse<DataCollectionRuleModel> response = await SendPostRequestAsync<DataCollectionRuleModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDataCollectionRule"), new { orgItemId = orgItemId, workspaceId = workspaceId });

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public void UpdateDataCollectionRule(DataCollectionRuleModel dataCollectionRule, string azureWorkspaceId, int orgItemId, string subscriptionId)
		{
			// Posts the whole rule model together with the workspace, organisation and
			// subscription identifiers in one payload. Nothing is returned, so a caller that needs
			// the stored result must read it again with GetDataCollectionRules.
			ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateDataCollectionRule"), new { dataCollectionRule = dataCollectionRule, azureWorkspaceId = azureWorkspaceId, orgItemId = orgItemId, subscriptionId = subscriptionId }));

			if (!response.IsSuccess)
				throw response.GetException();

			return;
		}


		public async Task UpdateDataCollectionRuleAsync(DataCollectionRuleModel dataCollectionRule, string azureWorkspaceId, int orgItemId, string subscriptionId)
		{
			ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateDataCollectionRule"), new { dataCollectionRule = dataCollectionRule, azureWorkspaceId = azureWorkspaceId, orgItemId = orgItemId, subscriptionId = subscriptionId });

			if (!response.IsSuccess)
				throw response.GetException();

			return;
		}


		public void RemoveDataCollectionRule(string ruleName, string azureWorkspaceId, int orgItemId, string subscriptionId)
		{
			// Identifies the rule by ruleName rather than by a model. The other three keys match
			// those posted by UpdateDataCollectionRule.
			ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveDataCollectionRule"), new { ruleName = ruleName, azureWorkspaceId = azureWorkspaceId, orgItemId = orgItemId, subscriptionId = subscriptionId }));

			if (!response.IsSuccess)
				throw response.GetException();

			return;
		}


		public async Task RemoveDataCollectionRuleAsync(string ruleName, string azureWorkspaceId, int orgItemId, string subscriptionId)
		{
			ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveDataCollectionRule"), new { ruleName = ruleName, azureWorkspaceId = azureWorkspaceId, orgItemId = orgItemId, subscriptionId = subscriptionId });

			if (!response.IsSuccess)
				throw response.GetException();

			return;
		}


		public DataCollectionRuleModel[] GetDataCollectionRules(int orgItemId, string azureWorkspaceId, string subscriptionId)
		{
			// Takes the same three identifiers as Update and Remove, without the rule itself, and
			// returns an array of rule models.
			ApiResponse<DataCollectionRuleModel[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataCollectionRuleModel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDataCollectionRules"), new { orgItemId = orgItemId, azureWorkspaceId = azureWorkspaceId, subscriptionId = subscriptionId }));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<DataCollectionRuleModel[]> GetDataCollectionRulesAsync(int orgItemId, string azureWorkspaceId, string subscriptionId)
		{
			ApiResponse<DataCollectionRuleModel[]> response = await SendPostRequestAsync<DataCollectionRuleModel[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDataCollectionRules"), new { orgItemId = orgItemId, azureWorkspaceId = azureWorkspaceId, subscriptionId = subscriptionId });

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public AssociateDataCollectionRuleResponse AssociateDataCollectionRule(Guid deviceGuid)
		{
			// The Guid is posted as the bare body. This is the only method here whose single
			// argument is not an int.
			ApiResponse<AssociateDataCollectionRuleResponse> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AssociateDataCollectionRuleResponse, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssociateDataCollectionRule"), deviceGuid));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


		public async Task<AssociateDataCollectionRuleResponse> AssociateDataCollectionRuleAsync(Guid deviceGuid)
		{
			// Awaited twin of AssociateDataCollectionRule, using the same route and the same bare
			// Guid body.
			ApiResponse<AssociateDataCollectionRuleResponse> response = await SendPostRequestAsync<AssociateDataCollectionRuleResponse, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssociateDataCollectionRule"), deviceGuid);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}


	}
}
