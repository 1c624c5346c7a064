/*
 * Wraps endpoints under the esUsers route as typed client calls: notification groups, peer
 * accounts, and security compliance columns, history, facets and snapshots. Each operation appears
 * as a blocking method, most also with an awaitable Async twin. Both forms build the same URI with
 * EnviromentHelper.GetUri and post the same body through SendPostRequestAsync, inherited from
 * ServiceProxy. The reply's IsSuccess decides the outcome: on failure the exception from
 * GetException is thrown; otherwise Data is returned, or nothing for the void operations. None of
 * the methods here keeps state of its own.
 */
using System;
using System.Linq;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.Users;
using TalleRex.Base.BaseProxy.Base;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esUsers : ServiceProxy
    {
        #region Methods
        /// <summary>
        /// Sends the five arguments as one anonymous object. With C# projection initializers its
        /// property names are the parameter names, so renaming a parameter also renames the field
        /// the endpoint receives. For example, userId 5, filterValue "ops", orderBy "Name",
        /// pageSize 20 and pageIndex 2 post an object with exactly those five fields and values,
        /// unchanged.
        /// </summary>
        public PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo> GetNotificationGroupsForSending(int userId, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            // RunSync drives the asynchronous post to completion and hands back its result, so
            // this method blocks the calling thread until the reply arrives. The Async twin below
            // awaits the same request instead.
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>, object>(EnviromentHelper.GetUri("esUsers/GetNotificationGroupsForSending"), new { userId, filterValue, orderBy, pageSize, pageIndex }, true));
            // A failed reply never reaches the caller as data. This check turns it into an
            // exception, so callers see either a page or a thrown error.
            if (!returnValue.IsSuccess)
            {
                // The exception comes from the reply itself, so its type and message are whatever
                // GetException builds for this failure.
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Same endpoint and payload as GetNotificationGroupsForSending, awaited rather than
        /// blocked on; keep the two payloads in step whenever either changes.
        /// </summary>
        public async Task<PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>> GetNotificationGroupsForSendingAsync(int userId, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            var returnValue = await SendPostRequestAsync<PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>, object>(EnviromentHelper.GetUri("esUsers/GetNotificationGroupsForSending"), new { userId, filterValue, orderBy, pageSize, pageIndex }, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Posts the group object itself as the body, without wrapping it, and returns the int the
        /// endpoint sends back as Data.
        /// </summary>
        public int AddNotificationGroup(TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo group)
        {
            // The type arguments are the reply's Data type and then the body type; the body type
            // is object for every typed call in this class part.
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddNotificationGroup"), group, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of AddNotificationGroup. The returned Task completes with the same int,
        /// or faults with the reply's exception.
        /// </summary>
        public async Task<int> AddNotificationGroupAsync(TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo group)
        {
            var returnValue = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/AddNotificationGroup"), group, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Uses the overload of SendPostRequestAsync without type arguments, so only success or
        /// failure is read from the reply and nothing is returned.
        /// </summary>
        public void UpdateNotificationGroup(TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo group)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdateNotificationGroup"), group, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
        }
        /// <summary>
        /// Awaitable twin of UpdateNotificationGroup. The Task faults instead of completing when
        /// the reply reports failure.
        /// </summary>
        public async Task UpdateNotificationGroupAsync(TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo group)
        {
            var returnValue = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdateNotificationGroup"), group, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
        }
        /// <summary>
        /// The body is the bare groupId integer, not an object with a groupId field, so the
        /// endpoint receives a plain number.
        /// </summary>
        public void DeleteNotificationGroup(int groupId)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/DeleteNotificationGroup"), groupId, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
        }
        /// <summary>
        /// Posts the same bare integer as DeleteNotificationGroup and, like it, returns nothing on
        /// success.
        /// </summary>
        public async Task DeleteNotificationGroupAsync(int groupId)
        {
            var returnValue = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/DeleteNotificationGroup"), groupId, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
        }
        /// <summary>
        /// Looks up a single group by id, again posting the integer alone as the body. On success
        /// the object held in Data is returned as is.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo GetNotificationGroup(int groupId)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo, object>(EnviromentHelper.GetUri("esUsers/GetNotificationGroup"), groupId, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetNotificationGroup, with the same bare-integer body.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo> GetNotificationGroupAsync(int groupId)
        {
            var returnValue = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo, object>(EnviromentHelper.GetUri("esUsers/GetNotificationGroup"), groupId, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Takes no arguments but still posts an empty anonymous object as the body. The reply's
        /// Data is returned as an ExchangeAccount array.
        /// </summary>
        public ExchangeAccount[] GetEmployeesIncludedInEmployeeReportFromPartnerOrg()
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esUsers/GetEmployeesIncludedInEmployeeReportFromPartnerOrg"), new { }, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of the call above, with the same empty body and endpoint.
        /// </summary>
        public async Task<ExchangeAccount[]> GetEmployeesIncludedInEmployeeReportFromPartnerOrgAsync()
        {
            var returnValue = await SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esUsers/GetEmployeesIncludedInEmployeeReportFromPartnerOrg"), new { }, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Like GetEmployeesIncludedInEmployeeReportFromPartnerOrg, sends an empty object and
        /// returns the array found in Data, here of DeletedPeer.
        /// </summary>
        public DeletedPeer[] GetDeletedPeers()
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DeletedPeer[], object>(EnviromentHelper.GetUri("esUsers/GetDeletedPeers"), new { }, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetDeletedPeers.
        /// </summary>
        public async Task<DeletedPeer[]> GetDeletedPeersAsync()
        {
            var returnValue = await SendPostRequestAsync<DeletedPeer[], object>(EnviromentHelper.GetUri("esUsers/GetDeletedPeers"), new { }, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Sends accountId and orgItemId together under those names and returns the string the
        /// endpoint produces; the client builds no part of it.
        /// </summary>
        public string GeneratePeerUsernameForOrgUser(int accountId, int orgItemId)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GeneratePeerUsernameForOrgUser"), new { accountId, orgItemId }, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GeneratePeerUsernameForOrgUser, with the same two-field body.
        /// </summary>
        public async Task<string> GeneratePeerUsernameForOrgUserAsync(int accountId, int orgItemId)
        {
            var returnValue = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esUsers/GeneratePeerUsernameForOrgUser"), new { accountId, orgItemId }, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Posts the DataQueryOptions object whole, so any paging, sorting or filtering it carries
        /// is applied by the endpoint, not here.
        /// </summary>
        public PagedData<SecurityComplianceDataColumn> GetSecurityComplianceDataColumns(DataQueryOptions queryOptions)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<SecurityComplianceDataColumn>, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumns"), queryOptions, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetSecurityComplianceDataColumns, passing the same options object
        /// through.
        /// </summary>
        public async Task<PagedData<SecurityComplianceDataColumn>> GetSecurityComplianceDataColumnsAsync(DataQueryOptions queryOptions)
        {
            var returnValue = await SendPostRequestAsync<PagedData<SecurityComplianceDataColumn>, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumns"), queryOptions, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Fetches one column by id, posting the integer alone as the body, as the notification
        /// group lookups do.
        /// </summary>
        public SecurityComplianceDataColumn GetSecurityComplianceDataColumn(int id)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SecurityComplianceDataColumn, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumn"), id, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetSecurityComplianceDataColumn.
        /// </summary>
        public async Task<SecurityComplianceDataColumn> GetSecurityComplianceDataColumnAsync(int id)
        {
            var returnValue = await SendPostRequestAsync<SecurityComplianceDataColumn, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumn"), id, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Posts the whole column object and reads only success or failure back; the updated column
        /// is not returned.
        /// </summary>
        public void UpdateSecurityComplianceDataColumn(SecurityComplianceDataColumn column)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdateSecurityComplianceDataColumn"), column, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
        }
        /// <summary>
        /// Awaitable twin of UpdateSecurityComplianceDataColumn.
        /// </summary>
        public async Task UpdateSecurityComplianceDataColumnAsync(SecurityComplianceDataColumn column)
        {
            var returnValue = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdateSecurityComplianceDataColumn"), column, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
        }
        /// <summary>
        /// Sends the bare itemId and returns the snapshot array taken from Data.
        /// </summary>
        public SecurityComplianceDataColumnValueSnapshot[] GetSecurityComplianceDataColumnValuesSnapshot(int itemId)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SecurityComplianceDataColumnValueSnapshot[], object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumnValuesSnapshot"), itemId, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetSecurityComplianceDataColumnValuesSnapshot, with the same bare
        /// itemId body.
        /// </summary>
        public async Task<SecurityComplianceDataColumnValueSnapshot[]> GetSecurityComplianceDataColumnValuesSnapshotAsync(int itemId)
        {
            var returnValue = await SendPostRequestAsync<SecurityComplianceDataColumnValueSnapshot[], object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumnValuesSnapshot"), itemId, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Paging here uses startRow and maximumRows rather than the pageSize and pageIndex of
        /// GetNotificationGroupsForSending; both are passed through unchanged. columnId, from and
        /// to are nullable, so any of them left null is sent as a null field. For example, itemId
        /// 7, startRow 40 and maximumRows 20 with the rest null post those three numbers plus three
        /// nulls.
        /// </summary>
        public PagedData<SecurityComplianceHistoryEntry> GetSecurityComplianceHistory(int itemId, int? columnId, DateTime? from, DateTime? to, int startRow, int maximumRows)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<SecurityComplianceHistoryEntry>, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceHistory"), new { itemId, columnId, from, to, startRow, maximumRows }, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetSecurityComplianceHistory, posting the same six fields.
        /// </summary>
        public async Task<PagedData<SecurityComplianceHistoryEntry>> GetSecurityComplianceHistoryAsync(int itemId, int? columnId, DateTime? from, DateTime? to, int startRow, int maximumRows)
        {
            var returnValue = await SendPostRequestAsync<PagedData<SecurityComplianceHistoryEntry>, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceHistory"), new { itemId, columnId, from, to, startRow, maximumRows }, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Sends both id arrays together in one object, under the names orgItemIds and columnIds.
        /// </summary>
        public SecurityComplianceFacet[] GetSecurityComplianceFacets(int[] orgItemIds, int[] columnIds)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SecurityComplianceFacet[], object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceFacets"), new { orgItemIds, columnIds }, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetSecurityComplianceFacets.
        /// </summary>
        public async Task<SecurityComplianceFacet[]> GetSecurityComplianceFacetsAsync(int[] orgItemIds, int[] columnIds)
        {
            var returnValue = await SendPostRequestAsync<SecurityComplianceFacet[], object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceFacets"), new { orgItemIds, columnIds }, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Unlike GetSecurityComplianceFacets, the array goes out as the whole body rather than
        /// inside an object, so the two endpoints receive differently shaped requests.
        /// </summary>
        public SecurityComplianceOrgSnapshot[] GetSecurityComplianceSnapshotsByOrgs(int[] orgItemIds)
        {
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SecurityComplianceOrgSnapshot[], object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceSnapshotsByOrgs"), orgItemIds, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Awaitable twin of GetSecurityComplianceSnapshotsByOrgs, posting the same bare array.
        /// </summary>
        public async Task<SecurityComplianceOrgSnapshot[]> GetSecurityComplianceSnapshotsByOrgsAsync(int[] orgItemIds)
        {
            var returnValue = await SendPostRequestAsync<SecurityComplianceOrgSnapshot[], object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceSnapshotsByOrgs"), orgItemIds, true);
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        /// <summary>
        /// Combines a column id, an exact value, a pattern value and a set of org item ids into one
        /// body. How valueEquals and valueLike are matched is decided by the endpoint.
        /// </summary>
        public SecurityComplianceOrgSnapshot[] GetOrgsBySecurityCompliance(int columnId, string valueEquals, string valueLike, int[] orgItemIds)
        {
            // Returns the same SecurityComplianceOrgSnapshot array type as
            // GetSecurityComplianceSnapshotsByOrgs, so callers can handle both results alike.
            var returnValue = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SecurityComplianceOrgSnapshot[], object>(EnviromentHelper.GetUri("esUsers/GetOrgsBySecurityCompliance"), new { columnId, valueEquals, valueLike, orgItemIds }, true));
            if (!returnValue.IsSuccess)
            {
                throw returnValue.GetException();
            }
            else
            {
                return returnValue.Data;
            }
        }
        #endregion
    }
}
