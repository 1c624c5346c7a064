/*
 * Wraps the server's esConnectors operations as pairs of client methods, one returning the result
 * directly and one returning a Task, with both built the same way. Each method builds a URI from a
 * relative esConnectors path with EnviromentHelper.GetUri and posts a body through the inherited
 * SendPostRequestAsync. It then reads the response: when IsSuccess is false it throws what
 * response.GetException() returns, otherwise it returns response.Data, or nothing for the void
 * operations. The class declares no fields, and no method here reads the result of an earlier
 * call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Connectors;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Every member uses the inherited SendPostRequestAsync and differs only in path, body shape
    /// and expected result type. The server endpoint of the same name must accept exactly the body
    /// a method posts here, so a change to either side has to be matched on the other.
    /// </summary>
    public class esConnectors : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region Connector Types

        /// <summary>
        /// Posts an empty anonymous object, so the request carries no parameters. The path string
        /// must stay identical to the one in GetAvailableConnectorTypesAsync, or the two variants
        /// would reach different endpoints.
        /// </summary>
        public IList<ConnectorTypeInfo> GetAvailableConnectorTypes()
        {
            // The non-async variant passes a lambda that produces the post task to
            // AsyncHelpers.RunSync. It then checks the response RunSync returns exactly as the
            // async twin checks its awaited one, so both variants give the same result or the same
            // exception for the same server reply.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorTypeInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetAvailableConnectorTypes"), new { }));

            // A failed response becomes an exception instead of a return value, so a caller never
            // receives Data from an unsuccessful call. What is thrown, and what it carries, is
            // decided by GetException.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Data is handed back as received, with no null or empty check, so a null or empty
            // list from the server reaches the caller unchanged.
            return response.Data;
        }

        /// <summary>
        /// Same request and checks as GetAvailableConnectorTypes, but the caller awaits the post
        /// instead of having it run through AsyncHelpers.RunSync.
        /// </summary>
        public async Task<IList<ConnectorTypeInfo>> GetAvailableConnectorTypesAsync()
        {
            var response = await SendPostRequestAsync<IList<ConnectorTypeInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetAvailableConnectorTypes"), new { });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public ConnectorOffboardPreviewInfo GetOffboardPreview(int orgItemId, int accountId)
        {
            // The anonymous object takes its property names from the parameter names, so the body
            // has orgItemId and accountId fields. Renaming either parameter would rename the
            // posted field and break the match with the server.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorOffboardPreviewInfo>(
                EnviromentHelper.GetUri("esConnectors/GetOffboardPreview"), new { orgItemId, accountId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorOffboardPreviewInfo> GetOffboardPreviewAsync(int orgItemId, int accountId)
        {
            // Same two-field body as the non-async GetOffboardPreview; the two must change
            // together.
            var response = await SendPostRequestAsync<ConnectorOffboardPreviewInfo>(
                EnviromentHelper.GetUri("esConnectors/GetOffboardPreview"), new { orgItemId, accountId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Connections

        public IList<ConnectorConnectionInfo> GetConnections(int orgItemId)
        {
            // The body is the bare orgItemId int itself, not an object with an orgItemId property.
            // The GetConnections endpoint therefore has to read a plain value, unlike the
            // two-parameter calls that post an anonymous object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorConnectionInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetConnections"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorConnectionInfo>> GetConnectionsAsync(int orgItemId)
        {
            // Posts the same bare int as GetConnections. The result list is returned as received,
            // so an organization with no connections yields whatever the server sends for that
            // case.
            var response = await SendPostRequestAsync<IList<ConnectorConnectionInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetConnections"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public ConnectorConnectionInfo GetConnection(int orgItemId, int connectionId)
        {
            // Identifies one connection by the pair orgItemId and connectionId, both posted as
            // named fields of an anonymous object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorConnectionInfo>(
                EnviromentHelper.GetUri("esConnectors/GetConnection"), new { orgItemId, connectionId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorConnectionInfo> GetConnectionAsync(int orgItemId, int connectionId)
        {
            var response = await SendPostRequestAsync<ConnectorConnectionInfo>(
                EnviromentHelper.GetUri("esConnectors/GetConnection"), new { orgItemId, connectionId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public bool HasEnabledConnections(int orgItemId)
        {
            // The result type is bool, so response.Data is the flag itself. When IsSuccess is
            // false the method throws before Data is read, so a failed call never shows up as
            // false.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool>(
                EnviromentHelper.GetUri("esConnectors/HasEnabledConnections"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<bool> HasEnabledConnectionsAsync(int orgItemId)
        {
            // Awaitable form of HasEnabledConnections with the same bare-int body and the same
            // throw on failure.
            var response = await SendPostRequestAsync<bool>(
                EnviromentHelper.GetUri("esConnectors/HasEnabledConnections"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Organization Products

        public IList<ConnectorLicenseInfo> GetLicensesForUserProvisioning(int orgItemId)
        {
            // Posts the bare orgItemId to GetLicensesForUserProvisioning. This is a separate path
            // from GetLicenses below, so the two lists can differ, and each method must keep its
            // own path.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetLicensesForUserProvisioning"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorLicenseInfo>> GetLicensesForUserProvisioningAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetLicensesForUserProvisioning"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorLicenseInfo> GetLicenses(int orgItemId)
        {
            // Same body and result type as GetLicensesForUserProvisioning but a different path.
            // Swapping the two path strings would silently return the other list, since nothing in
            // the client can tell them apart.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetLicenses"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorLicenseInfo>> GetLicensesAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetLicenses"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Synchronization

        public ConnectorSyncResultInfo SyncOrganization(int orgItemId)
        {
            // SyncOrganization posts only the bare orgItemId and returns the
            // ConnectorSyncResultInfo from Data. The client adds no retry, so a failed sync
            // surfaces once as the exception from GetException.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorSyncResultInfo>(
                EnviromentHelper.GetUri("esConnectors/SyncOrganization"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorSyncResultInfo> SyncOrganizationAsync(int orgItemId)
        {
            // Awaitable form of SyncOrganization. The caller gets control back at the await while
            // the post is pending, instead of holding the calling thread through
            // AsyncHelpers.RunSync.
            var response = await SendPostRequestAsync<ConnectorSyncResultInfo>(
                EnviromentHelper.GetUri("esConnectors/SyncOrganization"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Recommendations

        public IList<ConnectorRecommendationInfo> GetRecommendations(int orgItemId)
        {
            // Recommendations are requested per organization by the bare orgItemId, and the list
            // comes back unfiltered.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorRecommendationInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetRecommendations"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorRecommendationInfo>> GetRecommendationsAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorRecommendationInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetRecommendations"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region User Products

        public IList<ConnectorUserLicenseInfo> GetUserLicenses(int orgItemId, int accountId)
        {
            // The body names both orgItemId and accountId. Unlike GetOrganizationUserLicenses,
            // which posts only orgItemId, this reaches the per-account endpoint GetUserLicenses.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorUserLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetUserLicenses"), new { orgItemId, accountId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorUserLicenseInfo>> GetUserLicensesAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorUserLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetUserLicenses"), new { orgItemId, accountId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Access Groups

        public EntraAccessGroupCandidatesInfo GetEntraAccessGroupCandidates(int orgItemId)
        {
            // The single bare orgItemId is posted, and one EntraAccessGroupCandidatesInfo comes
            // back rather than a list.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EntraAccessGroupCandidatesInfo>(
                EnviromentHelper.GetUri("esConnectors/GetEntraAccessGroupCandidates"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<EntraAccessGroupCandidatesInfo> GetEntraAccessGroupCandidatesAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<EntraAccessGroupCandidatesInfo>(
                EnviromentHelper.GetUri("esConnectors/GetEntraAccessGroupCandidates"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorUserAccessGroupStatusInfo> GetUserAccessGroupStatus(int orgItemId, int accountId)
        {
            // Per-account status call: the anonymous body carries orgItemId and accountId, and the
            // result is a list of ConnectorUserAccessGroupStatusInfo.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorUserAccessGroupStatusInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetUserAccessGroupStatus"), new { orgItemId, accountId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorUserAccessGroupStatusInfo>> GetUserAccessGroupStatusAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorUserAccessGroupStatusInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetUserAccessGroupStatus"), new { orgItemId, accountId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorUserLicenseInfo> GetOrganizationUserLicenses(int orgItemId)
        {
            // Shares the result type ConnectorUserLicenseInfo with GetUserLicenses but posts only
            // orgItemId to a different path, so it covers the organization rather than a single
            // account.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorUserLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetOrganizationUserLicenses"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorUserLicenseInfo>> GetOrganizationUserLicensesAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorUserLicenseInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetOrganizationUserLicenses"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Storage

        public IList<ConnectorUserStorageInfo> GetOrganizationUserStorage(int orgItemId)
        {
            // Organization-wide storage call posting the bare orgItemId; its per-account
            // counterpart GetUserStorage posts an object with orgItemId and accountId instead.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorUserStorageInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetOrganizationUserStorage"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorUserStorageInfo>> GetOrganizationUserStorageAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorUserStorageInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetOrganizationUserStorage"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorUserStorageInfo> GetUserStorage(int orgItemId, int accountId)
        {
            // The two-field anonymous body distinguishes this from GetOrganizationUserStorage,
            // which returns the same list type for a bare orgItemId.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorUserStorageInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetUserStorage"), new { orgItemId, accountId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorUserStorageInfo>> GetUserStorageAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorUserStorageInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetUserStorage"), new { orgItemId, accountId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorSharedStorageInfo> GetSharedStorage(int orgItemId)
        {
            // Shared storage is requested with the bare orgItemId and returned as a list of
            // ConnectorSharedStorageInfo.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorSharedStorageInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetSharedStorage"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorSharedStorageInfo>> GetSharedStorageAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorSharedStorageInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetSharedStorage"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorStoragePositionInfo> GetStoragePositions(int orgItemId)
        {
            // Posts the bare orgItemId to GetStoragePositions and returns the list from Data
            // unchanged.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorStoragePositionInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetStoragePositions"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorStoragePositionInfo>> GetStoragePositionsAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorStoragePositionInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetStoragePositions"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Sso

        public IList<ConnectorSsoInfo> GetSsoStatus(int orgItemId)
        {
            // Reads SSO information for an organization as a list, one request for the bare
            // orgItemId.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorSsoInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetSsoStatus"), orgItemId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorSsoInfo>> GetSsoStatusAsync(int orgItemId)
        {
            var response = await SendPostRequestAsync<IList<ConnectorSsoInfo>>(
                EnviromentHelper.GetUri("esConnectors/GetSsoStatus"), orgItemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public ConnectorSsoInfo RefreshSsoStatus(int orgItemId, int connectionId)
        {
            // Unlike GetSsoStatus, this targets one connection: the body names orgItemId and
            // connectionId, and one ConnectorSsoInfo comes back instead of a list.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorSsoInfo>(
                EnviromentHelper.GetUri("esConnectors/RefreshSsoStatus"), new { orgItemId, connectionId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorSsoInfo> RefreshSsoStatusAsync(int orgItemId, int connectionId)
        {
            var response = await SendPostRequestAsync<ConnectorSsoInfo>(
                EnviromentHelper.GetUri("esConnectors/RefreshSsoStatus"), new { orgItemId, connectionId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public ConnectorActionResultInfo ProvisionSso(int orgItemId, ConnectorSsoProvisionModel model)
        {
            // The model is nested as the model field of the anonymous body next to orgItemId, not
            // posted on its own. Renaming the model parameter would rename that field.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/ProvisionSso"), new { orgItemId, model }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorActionResultInfo> ProvisionSsoAsync(int orgItemId, ConnectorSsoProvisionModel model)
        {
            // Awaitable form of ProvisionSso with the same nested body. A server-side failure that
            // still reports IsSuccess comes back only inside the returned
            // ConnectorActionResultInfo.
            var response = await SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/ProvisionSso"), new { orgItemId, model });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region User Licensing

        public ConnectorActionResultInfo AssignUserLicense(int orgItemId, int accountId, int connectionId, string sku)
        {
            // All four parameters become named fields of the body. The sku string is passed
            // unchanged, so any trimming or case handling happens outside this method.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/AssignUserLicense"), new { orgItemId, accountId, connectionId, sku }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorActionResultInfo> AssignUserLicenseAsync(int orgItemId, int accountId, int connectionId, string sku)
        {
            var response = await SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/AssignUserLicense"), new { orgItemId, accountId, connectionId, sku });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public ConnectorActionResultInfo RevokeUserLicense(int orgItemId, int accountId, int connectionId, string sku)
        {
            // Same four-field body as AssignUserLicense but a different path; the two differ only
            // in the path string, so that string alone decides whether a license is assigned or
            // revoked.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/RevokeUserLicense"), new { orgItemId, accountId, connectionId, sku }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorActionResultInfo> RevokeUserLicenseAsync(int orgItemId, int accountId, int connectionId, string sku)
        {
            var response = await SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/RevokeUserLicense"), new { orgItemId, accountId, connectionId, sku });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorBulkUserResultInfo> AssignUserLicensesBulk(int orgItemId, int[] accountIds, int connectionId, string sku)
        {
            // The accountIds array is posted as one field, so the whole batch goes in a single
            // request. A null or empty array is sent as is, and the result is a list of
            // ConnectorBulkUserResultInfo rather than one ConnectorActionResultInfo.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorBulkUserResultInfo>>(
                EnviromentHelper.GetUri("esConnectors/AssignUserLicensesBulk"), new { orgItemId, accountIds, connectionId, sku }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorBulkUserResultInfo>> AssignUserLicensesBulkAsync(int orgItemId, int[] accountIds, int connectionId, string sku)
        {
            // Awaitable bulk assignment. A non-success response throws for the whole batch, so a
            // thrown exception returns no per-account results.
            var response = await SendPostRequestAsync<IList<ConnectorBulkUserResultInfo>>(
                EnviromentHelper.GetUri("esConnectors/AssignUserLicensesBulk"), new { orgItemId, accountIds, connectionId, sku });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public IList<ConnectorBulkUserResultInfo> RevokeUserLicensesBulk(int orgItemId, int[] accountIds, int connectionId, string sku)
        {
            // Bulk revocation posts the same field set as AssignUserLicensesBulk. The path string
            // is the only thing that separates the two operations.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<ConnectorBulkUserResultInfo>>(
                EnviromentHelper.GetUri("esConnectors/RevokeUserLicensesBulk"), new { orgItemId, accountIds, connectionId, sku }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<IList<ConnectorBulkUserResultInfo>> RevokeUserLicensesBulkAsync(int orgItemId, int[] accountIds, int connectionId, string sku)
        {
            var response = await SendPostRequestAsync<IList<ConnectorBulkUserResultInfo>>(
                EnviromentHelper.GetUri("esConnectors/RevokeUserLicensesBulk"), new { orgItemId, accountIds, connectionId, sku });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Connection CRUD

        public int AddConnection(ConnectorConnectionSaveModel model)
        {
            // The save model itself is the body, not wrapped in an anonymous object. The int
            // returned is whatever the server puts in Data; it is not read or validated here.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(
                EnviromentHelper.GetUri("esConnectors/AddConnection"), model));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<int> AddConnectionAsync(ConnectorConnectionSaveModel model)
        {
            // Awaitable form of AddConnection, posting the model directly and returning the int
            // from Data.
            var response = await SendPostRequestAsync<int>(
                EnviromentHelper.GetUri("esConnectors/AddConnection"), model);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync because no data is expected back. Success is
        /// judged only by IsSuccess, and the method returns nothing when it is true.
        /// </summary>
        public void UpdateConnection(ConnectorConnectionSaveModel model)
        {
            // Unlike AddConnection, there is no result type argument here, so the response is
            // checked for IsSuccess only and no Data is read.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esConnectors/UpdateConnection"), model));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task UpdateConnectionAsync(ConnectorConnectionSaveModel model)
        {
            // Awaitable update; the returned Task completes after the IsSuccess check, so an
            // awaiting caller sees the exception from GetException on failure.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esConnectors/UpdateConnection"), model);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public void DeleteConnection(int orgItemId, int connectionId)
        {
            // Delete posts orgItemId and connectionId as named fields through the non-generic
            // call, and nothing is returned on success.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esConnectors/DeleteConnection"), new { orgItemId, connectionId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task DeleteConnectionAsync(int orgItemId, int connectionId)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esConnectors/DeleteConnection"), new { orgItemId, connectionId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public ConnectorActionResultInfo TestConnection(int orgItemId, int connectionId)
        {
            // TestConnection returns a ConnectorActionResultInfo from Data. A transport-level or
            // server failure reported by IsSuccess throws instead, so callers must handle both the
            // exception and the outcome held in the result.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/TestConnection"), new { orgItemId, connectionId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<ConnectorActionResultInfo> TestConnectionAsync(int orgItemId, int connectionId)
        {
            var response = await SendPostRequestAsync<ConnectorActionResultInfo>(
                EnviromentHelper.GetUri("esConnectors/TestConnection"), new { orgItemId, connectionId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        #endregion

        #region Suspend Exclusion

        public bool GetSuspendOptOut(int orgItemId, int accountId)
        {
            // Reads a per-account bool flag by orgItemId and accountId. As with
            // HasEnabledConnections, a failed call throws rather than yielding false.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool>(
                EnviromentHelper.GetUri("esConnectors/GetSuspendOptOut"), new { orgItemId, accountId }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<bool> GetSuspendOptOutAsync(int orgItemId, int accountId)
        {
            var response = await SendPostRequestAsync<bool>(
                EnviromentHelper.GetUri("esConnectors/GetSuspendOptOut"), new { orgItemId, accountId });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public void SetSuspendOptOut(int orgItemId, int accountId, bool optOut)
        {
            // The body adds optOut to the account identifiers, so the flag value travels as a
            // third named field; renaming the parameter would change that field's name.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esConnectors/SetSuspendOptOut"), new { orgItemId, accountId, optOut }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task SetSuspendOptOutAsync(int orgItemId, int accountId, bool optOut)
        {
            // Awaitable setter matching SetSuspendOptOut; GetSuspendOptOut reads the flag this
            // posts, and the two must keep the same orgItemId and accountId field names.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esConnectors/SetSuspendOptOut"), new { orgItemId, accountId, optOut });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        #endregion
    }
}
