/*
 * Calls remote esMicrosoftOnlineServices endpoints for tenant audit-log queries, Copilot
 * interaction audits, cognitive services and machine learning resources, SharePoint usage and
 * settings, and key vault listings. Every operation comes as a pair: a blocking method that runs
 * the request through AsyncHelpers.RunSync, and an async method that awaits the same request. Both
 * build a route from a relative path with EnviromentHelper.GetUri and post a payload through the
 * inherited SendPostRequestAsync. Both throw the response's exception when IsSuccess is false and
 * otherwise return its Data. This class holds no state of its own, so the client imposes no order
 * on the calls.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Posts itemId and daysBack as an anonymous object and returns the AuditLogQuery from the
        /// response. daysBack has no range check here, so zero or negative values reach the server
        /// unchanged.
        /// </summary>
        public AuditLogQuery StartTenantCopilotInteractionAuditQuery(int itemId, int daysBack)
        {
            // The anonymous object's property names come from the parameter names, so renaming
            // itemId or daysBack also renames the payload properties the endpoint receives.
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AuditLogQuery, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartTenantCopilotInteractionAuditQuery"), new { itemId, daysBack }));
            // The exception is taken from the response rather than built here, so callers see
            // whatever GetException produces. Data is read only after this check passes.
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async twin of the method above. It repeats the route literal and the payload shape
        /// rather than sharing them, so both methods must change together.
        /// </summary>
        public async Task<AuditLogQuery> StartTenantCopilotInteractionAuditQueryAsync(int itemId, int daysBack)
        {
            // Awaited directly instead of through RunSync, so the calling thread is not blocked
            // while the request is in flight.
            var response = await SendPostRequestAsync<AuditLogQuery, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartTenantCopilotInteractionAuditQuery"), new { itemId, daysBack });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Sends the full filter set in one payload. toUtc is nullable, and the string arrays and
        /// freeText may be null. None of them is checked or defaulted here, so a null goes into the
        /// payload as null and its meaning is left to the endpoint.
        /// </summary>
        public AuditLogQuery StartTenantAuditLogQuery(int itemId, DateTime fromUtc, DateTime? toUtc, string[] operations, string[] userPrincipalNames, string[] recordTypes, string[] objectIds, string freeText)
        {
            // Adding or renaming any of the eight parameters changes this payload object. The
            // async method below builds the same object separately, so the two must be edited
            // together.
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AuditLogQuery, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartTenantAuditLogQuery"), new { itemId, fromUtc, toUtc, operations, userPrincipalNames, recordTypes, objectIds, freeText }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async form of StartTenantAuditLogQuery, with the identical route and payload.
        /// </summary>
        public async Task<AuditLogQuery> StartTenantAuditLogQueryAsync(int itemId, DateTime fromUtc, DateTime? toUtc, string[] operations, string[] userPrincipalNames, string[] recordTypes, string[] objectIds, string freeText)
        {
            var response = await SendPostRequestAsync<AuditLogQuery, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartTenantAuditLogQuery"), new { itemId, fromUtc, toUtc, operations, userPrincipalNames, recordTypes, objectIds, freeText });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Posts itemId and a queryId string and returns an AuditLogQuery from the server. queryId
        /// is not validated here, so an empty or unknown id is rejected, if at all, only by the
        /// server through IsSuccess.
        /// </summary>
        public AuditLogQuery GetTenantAuditLogQueryStatus(int itemId, string queryId)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AuditLogQuery, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAuditLogQueryStatus"), new { itemId, queryId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async counterpart of GetTenantAuditLogQueryStatus.
        /// </summary>
        public async Task<AuditLogQuery> GetTenantAuditLogQueryStatusAsync(int itemId, string queryId)
        {
            var response = await SendPostRequestAsync<AuditLogQuery, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAuditLogQueryStatus"), new { itemId, queryId });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Returns the records as one AuditLogRecord array. The paged method below takes the same
        /// itemId and queryId, plus pageSize and pageToken.
        /// </summary>
        public AuditLogRecord[] GetTenantAuditLogQueryRecords(int itemId, string queryId)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AuditLogRecord[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAuditLogQueryRecords"), new { itemId, queryId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<AuditLogRecord[]> GetTenantAuditLogQueryRecordsAsync(int itemId, string queryId)
        {
            var response = await SendPostRequestAsync<AuditLogRecord[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAuditLogQueryRecords"), new { itemId, queryId });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// pageSize and pageToken are forwarded unchanged. The client neither bounds pageSize nor
        /// builds or inspects pageToken, so any paging rules live on the server.
        /// </summary>
        public AuditLogRecordsPage GetTenantAuditLogQueryRecordsPage(int itemId, string queryId, int pageSize, string pageToken)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AuditLogRecordsPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAuditLogQueryRecordsPage"), new { itemId, queryId, pageSize, pageToken }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async counterpart, with the same route and the same four payload properties.
        /// </summary>
        public async Task<AuditLogRecordsPage> GetTenantAuditLogQueryRecordsPageAsync(int itemId, string queryId, int pageSize, string pageToken)
        {
            var response = await SendPostRequestAsync<AuditLogRecordsPage, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAuditLogQueryRecordsPage"), new { itemId, queryId, pageSize, pageToken });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Unlike the multi-argument methods, the payload here is the bare itemId integer rather
        /// than an object with an itemId property, so the endpoint receives a different shape.
        /// </summary>
        public AzureCognitiveServicesAccountItem[] GetTenantCognitiveServicesAccounts(int itemId)
        {
            // The lambda awaits the same call the async method makes. RunSync turns it into a
            // blocking call, so this method returns only after the request has completed.
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AzureCognitiveServicesAccountItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCognitiveServicesAccounts"), itemId));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<AzureCognitiveServicesAccountItem[]> GetTenantCognitiveServicesAccountsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureCognitiveServicesAccountItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCognitiveServicesAccounts"), itemId);
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// resourceGroupName and accountName are posted alongside itemId without checks, so null or
        /// empty names reach the endpoint unchanged.
        /// </summary>
        public AzureCognitiveServicesDeploymentItem[] GetTenantCognitiveServicesDeployments(int itemId, string resourceGroupName, string accountName)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AzureCognitiveServicesDeploymentItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCognitiveServicesDeployments"), new { itemId, resourceGroupName, accountName }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<AzureCognitiveServicesDeploymentItem[]> GetTenantCognitiveServicesDeploymentsAsync(int itemId, string resourceGroupName, string accountName)
        {
            var response = await SendPostRequestAsync<AzureCognitiveServicesDeploymentItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantCognitiveServicesDeployments"), new { itemId, resourceGroupName, accountName });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Uses the same bare-itemId payload as GetTenantCognitiveServicesAccounts. Only the route
        /// and the element type of the returned array differ.
        /// </summary>
        public AzureMachineLearningWorkspaceItem[] GetTenantMachineLearningWorkspaces(int itemId)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AzureMachineLearningWorkspaceItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMachineLearningWorkspaces"), itemId));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<AzureMachineLearningWorkspaceItem[]> GetTenantMachineLearningWorkspacesAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureMachineLearningWorkspaceItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantMachineLearningWorkspaces"), itemId);
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Returns the response Data as a plain string, with no parsing here. period is posted as
        /// given, so the endpoint decides which values it accepts.
        /// </summary>
        public string GetTenantSharePointSiteUsageDetail(int itemId, string period)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSharePointSiteUsageDetail"), new { itemId, period }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<string> GetTenantSharePointSiteUsageDetailAsync(int itemId, string period)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSharePointSiteUsageDetail"), new { itemId, period });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Returns the SharePointTenantSettingsModel carried in the response. The request carries
        /// only the bare itemId.
        /// </summary>
        public SharePointTenantSettingsModel GetTenantSharePointTenantSettings(int itemId)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<SharePointTenantSettingsModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSharePointTenantSettings"), itemId));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<SharePointTenantSettingsModel> GetTenantSharePointTenantSettingsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<SharePointTenantSettingsModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSharePointTenantSettings"), itemId);
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Posts the bare itemId and returns the AzureKeyVaultItem array from Data. The metadata
        /// methods below also take a resourceGroupName and a vaultName.
        /// </summary>
        public AzureKeyVaultItem[] GetTenantKeyVaults(int itemId)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AzureKeyVaultItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantKeyVaults"), itemId));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<AzureKeyVaultItem[]> GetTenantKeyVaultsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureKeyVaultItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantKeyVaults"), itemId);
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Posts itemId, resourceGroupName and vaultName and returns AzureKeyVaultObjectItem
        /// entries. The keys method below uses the same payload and return type and differs only in
        /// its route.
        /// </summary>
        public AzureKeyVaultObjectItem[] GetTenantKeyVaultSecretsMetadata(int itemId, string resourceGroupName, string vaultName)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AzureKeyVaultObjectItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantKeyVaultSecretsMetadata"), new { itemId, resourceGroupName, vaultName }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public async Task<AzureKeyVaultObjectItem[]> GetTenantKeyVaultSecretsMetadataAsync(int itemId, string resourceGroupName, string vaultName)
        {
            var response = await SendPostRequestAsync<AzureKeyVaultObjectItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantKeyVaultSecretsMetadata"), new { itemId, resourceGroupName, vaultName });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Shares its payload shape and result type with the secrets method, so the route string is
        /// the only thing that tells the two calls apart. Swapping the route would return the other
        /// listing without any type error.
        /// </summary>
        public AzureKeyVaultObjectItem[] GetTenantKeyVaultKeysMetadata(int itemId, string resourceGroupName, string vaultName)
        {
            var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AzureKeyVaultObjectItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantKeyVaultKeysMetadata"), new { itemId, resourceGroupName, vaultName }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async counterpart of GetTenantKeyVaultKeysMetadata, awaiting the same route and payload.
        /// </summary>
        public async Task<AzureKeyVaultObjectItem[]> GetTenantKeyVaultKeysMetadataAsync(int itemId, string resourceGroupName, string vaultName)
        {
            var response = await SendPostRequestAsync<AzureKeyVaultObjectItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantKeyVaultKeysMetadata"), new { itemId, resourceGroupName, vaultName });
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
    }
}
