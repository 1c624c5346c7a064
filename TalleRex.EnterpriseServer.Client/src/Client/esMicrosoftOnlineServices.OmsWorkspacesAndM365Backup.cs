/*
 * Sends Azure OMS workspace, activity-alert and M365 backup requests to server endpoints under the
 * esMicrosoftOnlineServices path, and hands back what they return. Every method has the same
 * shape. It builds the URI with EnviromentHelper.GetUri and posts either the bare itemId or an
 * anonymous object through the inherited SendPostRequestAsync. If IsSuccess is false it throws the
 * exception from GetException; otherwise it returns Data. Most operations come as a blocking
 * method that runs the post through AsyncHelpers.RunSync, paired with an awaitable Async twin that
 * posts to the same path. The methods keep no state of their own here, so nothing in this code
 * enforces an order between calls.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.ResultObjects;
namespace TalleRex.EnterpriseServer.Client {
    public partial class esMicrosoftOnlineServices : ServiceProxy {
        /// <summary>
        /// The seven arguments travel as one anonymous object, and its property names are what get
        /// serialized into the body. Renaming a property here therefore changes the field the
        /// endpoint receives. retentionInDays, the event log names and sku are forwarded unchecked,
        /// so any range or emptiness rules are left to the receiving side.
        /// </summary>
        public async Task<ResultObject> CreateOrUpdateAzureOMSWorkspaceAsync(int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum sku) {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateOrUpdateAzureOMSWorkspace"), new {
                itemId = itemId,
                resourceGroupName = resourceGroupName,
                workspaceName = workspaceName,
                azureLocation = azureLocation,
                retentionInDays = retentionInDays,
                windowsEventLogNames = windowsEventLogNames,
                sku = sku
            });
            // A failed response never reaches the caller as data. The exception built by
            // GetException is thrown instead, so callers must catch exceptions rather than test
            // for null to detect failures flagged by IsSuccess.
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            // On success Data is returned as is, and this method makes no further check of its
            // contents.
            return response.Data;
        }
        /// <summary>
        /// This is the blocking form of RemoveAzureOMSWorkspaceAsync. It uses the same path and the
        /// same three fields, but runs the post through AsyncHelpers.RunSync so it can return a
        /// plain ResultObject. A change to the path or the fields has to be made in both methods,
        /// or the two forms will diverge.
        /// </summary>
        public ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveAzureOMSWorkspace"), new {
                itemId = itemId,
                resourceGroupName = resourceGroupName,
                workspaceName = workspaceName
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The awaited twin of RemoveAzureOMSWorkspace. It awaits the post directly instead of
        /// wrapping it in RunSync, and handles errors the same way.
        /// </summary>
        public async Task<ResultObject> RemoveAzureOMSWorkspaceAsync(int itemId, string resourceGroupName, string workspaceName) {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveAzureOMSWorkspace"), new {
                itemId = itemId,
                resourceGroupName = resourceGroupName,
                workspaceName = workspaceName
            });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public AzureOMSWorkspace GetAzureOMSWorkspace(int itemId) {
            // With a single argument, itemId itself is passed as the request body rather than
            // wrapped in an object. The endpoint therefore gets a bare value, not a named itemId
            // field, unlike the multi-argument calls in this class.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureOMSWorkspace, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureOMSWorkspace"), itemId));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<AzureOMSWorkspace> GetAzureOMSWorkspaceAsync(int itemId) {
            // Posts the same bare itemId to the same path as GetAzureOMSWorkspace and throws on
            // failure in the same way.
            var response = await SendPostRequestAsync<AzureOMSWorkspace, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureOMSWorkspace"), itemId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId) {
            // Differs from the single-workspace call only in its path and in returning an array.
            // It is keyed by the same itemId. The array comes straight from Data, and nothing here
            // turns a missing array into an empty one.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureOMSWorkspace[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureOMSWorkspaces"), itemId));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<AzureOMSWorkspace[]> GetAzureOMSWorkspacesAsync(int itemId) {
            // The awaitable form of GetAzureOMSWorkspaces, posting the bare itemId to the same
            // path.
            var response = await SendPostRequestAsync<AzureOMSWorkspace[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureOMSWorkspaces"), itemId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName) {
            // Takes the same resource group and workspace names as workspace removal but posts
            // them to a different path. The returned alert array is passed through untouched, so
            // callers should be ready for whatever Data holds, including null.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureActivityItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/QueryAzureActivityAlerts"), new {
                itemId = itemId,
                resourceGroupName = resourceGroupName,
                workspaceName = workspaceName
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<AzureActivityItem[]> QueryAzureActivityAlertsAsync(int itemId, string resourceGroupName, string workspaceName) {
            // The awaitable form of QueryAzureActivityAlerts, with the same three fields and the
            // same path.
            var response = await SendPostRequestAsync<AzureActivityItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/QueryAzureActivityAlerts"), new {
                itemId = itemId,
                resourceGroupName = resourceGroupName,
                workspaceName = workspaceName
            });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupProtectionOverview GetM365BackupProtectionOverview(int itemId) {
            // Returns the same M365BackupProtectionOverview type as the WithUnits call below, from
            // a different path. The returned object alone does not show which call produced it.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupProtectionOverview, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupProtectionOverview"), itemId));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupProtectionOverview> GetM365BackupProtectionOverviewAsync(int itemId) {
            // The awaitable form of GetM365BackupProtectionOverview. It posts the bare itemId.
            var response = await SendPostRequestAsync<M365BackupProtectionOverview, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupProtectionOverview"), itemId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupProtectionOverview GetM365BackupProtectionOverviewWithUnits(int itemId) {
            // Differs from GetM365BackupProtectionOverview only in the endpoint path. The argument
            // and result types are identical.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupProtectionOverview, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupProtectionOverviewWithUnits"), itemId));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupProtectionOverview> GetM365BackupProtectionOverviewWithUnitsAsync(int itemId) {
            // The awaitable form of GetM365BackupProtectionOverviewWithUnits, using the same path.
            var response = await SendPostRequestAsync<M365BackupProtectionOverview, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupProtectionOverviewWithUnits"), itemId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupProtectionUnitList GetM365BackupProtectionUnits(int itemId, string workloadName, string policyId) {
            // workloadName and policyId are forwarded as given. No null or empty check happens
            // here, so filtering by either value is decided by the endpoint.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupProtectionUnitList, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupProtectionUnits"), new {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupProtectionUnitList> GetM365BackupProtectionUnitsAsync(int itemId, string workloadName, string policyId) {
            // The awaitable form of GetM365BackupProtectionUnits, sending the same three fields.
            var response = await SendPostRequestAsync<M365BackupProtectionUnitList, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupProtectionUnits"), new {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId
            });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupRegressionReport CheckM365BackupProtection(int itemId) {
            // Posts the bare itemId and returns an M365BackupRegressionReport rather than a
            // ResultObject. Errors still surface only as thrown exceptions.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupRegressionReport, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckM365BackupProtection"), itemId));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupRegressionReport> CheckM365BackupProtectionAsync(int itemId) {
            // The awaitable form of CheckM365BackupProtection, using the same path.
            var response = await SendPostRequestAsync<M365BackupRegressionReport, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckM365BackupProtection"), itemId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupTakeoverResult RunM365BackupTakeover(int itemId, string authCode, string redirectUri, bool confirmTakeover, string subscriptionId, string resourceGroup, string region) {
            // All seven arguments, including authCode and redirectUri, ride in the POST body
            // exactly as passed. The client does not inspect confirmTakeover; it is only sent on,
            // so acting on a false value is up to the endpoint.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupTakeoverResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunM365BackupTakeover"), new {
                itemId = itemId,
                authCode = authCode,
                redirectUri = redirectUri,
                confirmTakeover = confirmTakeover,
                subscriptionId = subscriptionId,
                resourceGroup = resourceGroup,
                region = region
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupTakeoverResult> RunM365BackupTakeoverAsync(int itemId, string authCode, string redirectUri, bool confirmTakeover, string subscriptionId, string resourceGroup, string region) {
            // The awaitable form of RunM365BackupTakeover. The seven field names must stay
            // identical to the blocking form's for the endpoint to read both alike.
            var response = await SendPostRequestAsync<M365BackupTakeoverResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunM365BackupTakeover"), new {
                itemId = itemId,
                authCode = authCode,
                redirectUri = redirectUri,
                confirmTakeover = confirmTakeover,
                subscriptionId = subscriptionId,
                resourceGroup = resourceGroup,
                region = region
            });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupPolicyChangeResult CreateM365BackupPolicy(int itemId, string workloadName, string displayName, string[] resourceIds) {
            // Sends the workload, display name and resource id array as one object. The result
            // type is shared with the update, bulk-protect and job-status calls.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupPolicyChangeResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateM365BackupPolicy"), new {
                itemId = itemId,
                workloadName = workloadName,
                displayName = displayName,
                resourceIds = resourceIds
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupPolicyChangeResult> CreateM365BackupPolicyAsync(int itemId, string workloadName, string displayName, string[] resourceIds) {
            // The awaitable form of CreateM365BackupPolicy, with the same four fields.
            var response = await SendPostRequestAsync<M365BackupPolicyChangeResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateM365BackupPolicy"), new {
                itemId = itemId,
                workloadName = workloadName,
                displayName = displayName,
                resourceIds = resourceIds
            });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupPolicyChangeResult UpdateM365BackupPolicyUnits(int itemId, string workloadName, string policyId, string[] addResourceIds, string[] removeUnitIds) {
            // Additions are given as resource ids, while removals are given as unit ids. The two
            // arrays hold different kinds of identifier, so swapping them sends the wrong ids to
            // the endpoint.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupPolicyChangeResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateM365BackupPolicyUnits"), new {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                addResourceIds = addResourceIds,
                removeUnitIds = removeUnitIds
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupPolicyChangeResult> UpdateM365BackupPolicyUnitsAsync(int itemId, string workloadName, string policyId, string[] addResourceIds, string[] removeUnitIds) {
            // The awaitable form of UpdateM365BackupPolicyUnits. Its addResourceIds and
            // removeUnitIds carry the same distinction as in the blocking form.
            var response = await SendPostRequestAsync<M365BackupPolicyChangeResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateM365BackupPolicyUnits"), new {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                addResourceIds = addResourceIds,
                removeUnitIds = removeUnitIds
            });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupPolicyChangeResult BulkProtectM365BackupUnits(int itemId, string workloadName, string policyId, string displayName, string[] resourceIds) {
            // Carries both policyId and displayName alongside the resource ids. Both are forwarded
            // whether or not they are empty, and the endpoint decides how to use them.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupPolicyChangeResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/BulkProtectM365BackupUnits"), new {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                displayName = displayName,
                resourceIds = resourceIds
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<M365BackupPolicyChangeResult> BulkProtectM365BackupUnitsAsync(int itemId, string workloadName, string policyId, string displayName, string[] resourceIds) {
            // The awaitable form of BulkProtectM365BackupUnits, posting the same five fields to
            // the same path.
            var response = await SendPostRequestAsync<M365BackupPolicyChangeResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/BulkProtectM365BackupUnits"), new {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                displayName = displayName,
                resourceIds = resourceIds
            });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
        public M365BackupPolicyChangeResult GetM365BackupBulkJobStatus(int itemId, string workloadName, string policyId, string jobId) {
            // Posts jobId together with the workload and policy id. It returns the same
            // M365BackupPolicyChangeResult type as the three policy-changing calls above.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupPolicyChangeResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupBulkJobStatus"), new {
                itemId = itemId,
                workloadName = workloadName,
                policyId = policyId,
                jobId = jobId
            }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
