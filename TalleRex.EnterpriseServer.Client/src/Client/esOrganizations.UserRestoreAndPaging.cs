/*
 * Client proxy calls for the esOrganizations service: moving and importing users, reading deleted
 * users and restore state, and paged, filtered or id-based lookups of organization users. Every
 * method posts its arguments to a relative endpoint resolved by EnviromentHelper.GetUri and reads
 * back an ApiResponse. When IsSuccess is false it throws the exception that response supplies;
 * otherwise it returns the response's Data. Each operation but GetOrganizationUserProjectionsPaged
 * comes as a pair: a synchronous form that drives SendPostRequestAsync through
 * AsyncHelpers.RunSync, and an Async form that awaits the same call. These methods read or write
 * no fields, so each call stands alone.
 */
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Base;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Provides the esOrganizations service.
    /// </summary>
    public partial class esOrganizations : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region Methods

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public int MoveUserAnotherOrganization(int oldItemId, int destinationItemID, int accountId, string displayName, string accountName, string domainName, string password)
        {
            // The anonymous object takes its property names from the parameters, so the body
            // carries fields named oldItemId, destinationItemID, accountId and so on. Renaming a
            // parameter changes the posted field name. RunSync wraps the same call that the Async
            // variant awaits, so the endpoint and body of the two must be kept identical.
            var result = AsyncHelpers.RunSync<ApiResponse<int>>(() =>
                SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esOrganizations/MoveUserAnotherOrganization"), new { oldItemId, destinationItemID, accountId, displayName, accountName, domainName, password }, true));

            // A failed response never reaches the return. Callers get an exception instead of a
            // default int such as 0, so a zero that does come back was sent by the service.
            if (!result.IsSuccess)
            {
                // GetException builds the exception object, so the error type and message come
                // from the response, not from this proxy.
                throw result.GetException();
            }

            // The int is handed back exactly as deserialized; nothing here checks or interprets
            // it.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<int> MoveUserAnotherOrganizationAsync(int oldItemId, int destinationItemID, int accountId, string displayName, string accountName, string domainName, string password)
        {
            // Same endpoint and same seven named fields as MoveUserAnotherOrganization, with await
            // in place of RunSync. A change to one must be mirrored in the other.
            var result = await SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esOrganizations/MoveUserAnotherOrganization"), new { oldItemId, destinationItemID, accountId, displayName, accountName, domainName, password }, true);

            // The check runs after the await completes, so a failure surfaces as an exception from
            // the awaited task.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public int ImportUser(int itemId, string accountName, string displayName, string name, string domain, string password, string subscriberNumber)
        {
            // Seven fields named after the parameters are posted, subscriberNumber among them. The
            // int that comes back is whatever the ImportUser endpoint reports on success.
            var result = AsyncHelpers.RunSync<ApiResponse<int>>(() =>
                SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esOrganizations/ImportUser"), new { itemId, accountName, displayName, name, domain, password, subscriberNumber }, true));

            // Only IsSuccess decides between throwing and returning. Data is not inspected before
            // this point.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<int> ImportUserAsync(int itemId, string accountName, string displayName, string name, string domain, string password, string subscriberNumber)
        {
            // Mirrors ImportUser field for field. Both must change together if the endpoint's body
            // changes.
            var result = await SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esOrganizations/ImportUser"), new { itemId, accountName, displayName, name, domain, password, subscriberNumber }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Posts two fields, itemId and dataQueryOptions. Paging, filtering and sorting for deleted
        /// users all ride inside that one options object, unlike GetOrganizationUsersPaged, which
        /// takes them as separate arguments.
        /// </summary>
        public OrganizationDeletedUsersPaged GetOrganizationDeletedUsersPaged(int itemId, DataQueryOptions dataQueryOptions)
        {
            // The type argument to RunSync has to match the response type given to
            // SendPostRequestAsync, here OrganizationDeletedUsersPaged, or the lambda will not
            // compile.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationDeletedUsersPaged>>(() =>
                SendPostRequestAsync<OrganizationDeletedUsersPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDeletedUsersPaged"), new { itemId, dataQueryOptions }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Returns the paged container as deserialized; no count or page bounds are checked
            // here.
            return result.Data;
        }

        /// <summary>
        /// Async twin of GetOrganizationDeletedUsersPaged, with the same endpoint and body.
        /// </summary>
        public async Task<OrganizationDeletedUsersPaged> GetOrganizationDeletedUsersPagedAsync(int itemId, DataQueryOptions dataQueryOptions)
        {
            var result = await SendPostRequestAsync<OrganizationDeletedUsersPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDeletedUsersPaged"), new { itemId, dataQueryOptions }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Reads one deleted user, selected by the pair itemId and accountId, both posted as named
        /// fields.
        /// </summary>
        public OrganizationDeletedUser GetOrganizationDeletedUser(int itemId, int accountId)
        {
            // Same pattern as the paged call, but the response type is a single
            // OrganizationDeletedUser.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationDeletedUser>>(() =>
                SendPostRequestAsync<OrganizationDeletedUser, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDeletedUser"), new { itemId, accountId }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Whatever object the service deserializes to is returned unchanged to the caller.
            return result.Data;
        }

        /// <summary>
        /// Async twin of GetOrganizationDeletedUser.
        /// </summary>
        public async Task<OrganizationDeletedUser> GetOrganizationDeletedUserAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<OrganizationDeletedUser, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDeletedUser"), new { itemId, accountId }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public bool IsUserRestorableFromAzureRecycleBin(int itemId, int accountId)
        {
            // The body is { itemId, accountId }. A false result is a successful answer and is
            // returned, while only a failed response throws. Callers can therefore tell "not
            // restorable" apart from an error.
            var result = AsyncHelpers.RunSync<ApiResponse<bool>>(() =>
                SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esOrganizations/IsUserRestorableFromAzureRecycleBin"), new { itemId, accountId}, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Data here is the bool answer itself. There is no separate status beyond IsSuccess.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<bool> IsUserRestorableFromAzureRecycleBinAsync(int itemId, int accountId)
        {
            // Async twin. The same false-versus-exception distinction applies.
            var result = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esOrganizations/IsUserRestorableFromAzureRecycleBin"), new { itemId, accountId}, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }
        
        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public int SetRestoredUser(RestoreUserTaskExecuteDataModel data)
        {
            // data is posted as the whole body, not wrapped in an anonymous object. The model's
            // own property names become the top-level fields.
            var result = AsyncHelpers.RunSync<ApiResponse<int>>(() =>
                SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esOrganizations/SetRestoredUser"), data, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // The int returned is the endpoint's answer to the posted model, passed through
            // unchanged.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<int> SetRestoredUserAsync(RestoreUserTaskExecuteDataModel data)
        {
            // Async twin, also posting the model itself as the body.
            var result = await SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esOrganizations/SetRestoredUser"), data, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }
        
        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public BackgroundTask GetRestoreUserTask(int accountId)
        {
            // accountId is sent as the bare body value rather than as a named field. The posted
            // body is just the number, unlike the other lookups here that wrap ids in an anonymous
            // object.
            var result = AsyncHelpers.RunSync<ApiResponse<BackgroundTask>>(() =>
                SendPostRequestAsync<BackgroundTask, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetRestoreUserTask"), accountId, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Returns the BackgroundTask as deserialized from the response.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<BackgroundTask> GetRestoreUserTaskAsync(int accountId)
        {
            // Async twin. It posts the bare accountId as well, so any change to the body shape
            // must be made in both.
            var result = await SendPostRequestAsync<BackgroundTask, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetRestoreUserTask"), accountId, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public LicenseRestoreMatch[] MatchLicensesForRestore(int itemId, int accountId)
        {
            // Posts itemId and accountId as named fields and expects an array of
            // LicenseRestoreMatch back.
            var result = AsyncHelpers.RunSync<ApiResponse<LicenseRestoreMatch[]>>(() =>
                SendPostRequestAsync<LicenseRestoreMatch[], dynamic>(EnviromentHelper.GetUri("esOrganizations/MatchLicensesForRestore"), new { itemId, accountId }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // The array is returned as is; this method does not check it for null or for being
            // empty.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<LicenseRestoreMatch[]> MatchLicensesForRestoreAsync(int itemId, int accountId)
        {
            // Async twin of MatchLicensesForRestore.
            var result = await SendPostRequestAsync<LicenseRestoreMatch[], dynamic>(EnviromentHelper.GetUri("esOrganizations/MatchLicensesForRestore"), new { itemId, accountId }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Ten parameters are posted as fields of the same names, and no range check happens here.
        /// For example, startRow 20 and maximumRows 10 go out as exactly those two numbers. The id
        /// filter travels under the name organizationUsers, whereas the Simple variant posts
        /// organizationUserIds.
        /// </summary>
        public OrganizationUsersPaged GetOrganizationUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam)
        {
            // The anonymous object's property order follows the parameter list, but fields are
            // matched by name. Only the names matter to the body.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationUsersPaged>>(() =>
                SendPostRequestAsync<OrganizationUsersPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, userStatus, organizationUsers, userStatusParam }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetOrganizationUsersPaged. It uses the same field names, including
        /// organizationUsers.
        /// </summary>
        public async Task<OrganizationUsersPaged> GetOrganizationUsersPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam)
        {
            var result = await SendPostRequestAsync<OrganizationUsersPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, userStatus, organizationUsers, userStatusParam }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public OrganizationUsersPaged GetOrganizationUsersPagedSimple(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUserIds, string userStatusParam, string jobTitle, string department)
        {
            // Posts the same fields as GetOrganizationUsersPaged plus jobTitle and department. The
            // id list is named organizationUserIds, and the call goes to its own
            // GetOrganizationUsersPagedSimple endpoint.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationUsersPaged>>(() =>
                SendPostRequestAsync<OrganizationUsersPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedSimple"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, userStatus, organizationUserIds, userStatusParam, jobTitle, department }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Deserializes into the same OrganizationUsersPaged type as the non-Simple call, so
            // callers can handle both results alike.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<OrganizationUsersPaged> GetOrganizationUsersPagedSimpleAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUserIds, string userStatusParam, string jobTitle, string department)
        {
            // Async twin. Its twelve fields must stay in step with the synchronous form.
            var result = await SendPostRequestAsync<OrganizationUsersPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedSimple"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, userStatus, organizationUserIds, userStatusParam, jobTitle, department }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public OrganizationUserSummariesPaged GetOrganizationUserSummariesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam)
        {
            // Takes the same ten parameters and field names as GetOrganizationUsersPaged. It posts
            // to GetOrganizationUserSummariesPaged and deserializes into
            // OrganizationUserSummariesPaged instead.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationUserSummariesPaged>>(() =>
                SendPostRequestAsync<OrganizationUserSummariesPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, userStatus, organizationUsers, userStatusParam }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam)
        {
            // Async twin of GetOrganizationUserSummariesPaged.
            var result = await SendPostRequestAsync<OrganizationUserSummariesPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, userStatus, organizationUsers, userStatusParam }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public OrganizationUserFacets GetUserFacets(int itemId, int organizationLocationId, string[] facets)
        {
            // The facets array is posted as is, alongside itemId and organizationLocationId. No
            // paging or filter fields are sent for this lookup.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationUserFacets>>(() =>
                SendPostRequestAsync<OrganizationUserFacets, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetUserFacets"), new { itemId, organizationLocationId, facets }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // The OrganizationUserFacets object is returned as deserialized.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<OrganizationUserFacets> GetUserFacetsAsync(int itemId, int organizationLocationId, string[] facets)
        {
            // Async twin of GetUserFacets.
            var result = await SendPostRequestAsync<OrganizationUserFacets, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetUserFacets"), new { itemId, organizationLocationId, facets }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }


        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public OrganizationUserSummariesPaged GetOrganizationUserSummariesByIds(int itemId, int[] accountIds)
        {
            // Selects users by an explicit accountIds array with no paging arguments. It still
            // deserializes into the same OrganizationUserSummariesPaged type as the paged
            // summaries call.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationUserSummariesPaged>>(() =>
                SendPostRequestAsync<OrganizationUserSummariesPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesByIds"), new { itemId, accountIds }, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Returns the container as sent by the service; this method does not check whether it
            // holds one summary per requested id.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesByIdsAsync(int itemId, int[] accountIds)
        {
            // Async twin of GetOrganizationUserSummariesByIds.
            var result = await SendPostRequestAsync<OrganizationUserSummariesPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesByIds"), new { itemId, accountIds }, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }


        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public OrganizationUserSummary[] GetOrganizationUserSummariesByUpns(string[] userPrincipalNames)
        {
            // userPrincipalNames is posted as the bare body rather than as a named field. No
            // itemId is sent, so nothing in this request scopes the lookup to one item.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationUserSummary[]>>(() =>
                SendPostRequestAsync<OrganizationUserSummary[], dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesByUpns"), userPrincipalNames, true));

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Unlike the by-id lookup, this returns a plain OrganizationUserSummary array rather
            // than a paged container.
            return result.Data;
        }

        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public async Task<OrganizationUserSummary[]> GetOrganizationUserSummariesByUpnsAsync(string[] userPrincipalNames)
        {
            // Async twin. It also posts the bare array body.
            var result = await SendPostRequestAsync<OrganizationUserSummary[], dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesByUpns"), userPrincipalNames, true);

            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }


        /// <summary>
        /// Invokes proxy
        /// </summary>
        /// <returns>Result.</returns>
        public OrganizationUserProjectionsPaged GetOrganizationUserProjectionsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, string[] fields, bool expandManager)
        {
            // fields and expandManager are posted alongside the usual paging, filter and location
            // fields, and no userStatus is sent. This operation has no Async counterpart in this
            // set of methods.
            var result = AsyncHelpers.RunSync<ApiResponse<OrganizationUserProjectionsPaged>>(() =>
                SendPostRequestAsync<OrganizationUserProjectionsPaged, dynamic>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserProjectionsPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, organizationLocationId, fields, expandManager }, true));

            // A failed response throws before any projection data is returned.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Returns the OrganizationUserProjectionsPaged result as deserialized.
            return result.Data;
        }

        #endregion Methods
    }
}
