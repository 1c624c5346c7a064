/*
 * Client-side async wrappers for remote user, group, domain and offer-reference operations. Each
 * method awaits the inherited InvokeTaskAsync with an operation name string and its own parameters
 * in declaration order, then casts the first element of the returned array to its declared return
 * type. The methods share no state beyond what the base proxy holds, and the code here imposes no
 * call order among them. The class also implements a contract interface, so these signatures must
 * stay in step with it.
 */
using System;
using TalleRex.Core.Web;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Common;
namespace TalleRex.EnterpriseServer
{
    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract
    {
        #region Status management
        public async System.Threading.Tasks.Task UnsetFullQuotaSubscriptions(int itemId)
        {
            // The result array is awaited but never read; the method completes once the call
            // returns, and any exception from InvokeTaskAsync surfaces to the caller through the
            // await.
            object[] results = await InvokeTaskAsync("UnsetFullQuotaSubscriptions",
                itemId);
            return;
        }
        #endregion

        #region Services Management
        public async System.Threading.Tasks.Task<string[]> GetO365Users(int itemId, string tenantId)
        {
            object[] results = await InvokeTaskAsync("GetO365Users", itemId, tenantId);
            // Arguments travel positionally, so renaming the operation string or reordering the
            // parameters changes what the remote side receives. A null first element casts to a
            // null array rather than throwing.
            return (string[])results[0];
        }

        public async System.Threading.Tasks.Task<ExchangeAccount[]> GetO365UsersForImport(int itemId)
        {
            object[] results = await InvokeTaskAsync("GetO365UsersForImport", itemId);
            return (ExchangeAccount[])results[0];
        }

        public async System.Threading.Tasks.Task<IntResult> ImportO365Users(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser)
        {
            object[] results = await InvokeTaskAsync("ImportO365Users", itemId, accounts, locationId, serviceLevelId, selectedUser);
            return (IntResult)results[0];
        }

        public async System.Threading.Tasks.Task<int> RunImportAADUsersTask(int itemId, ExchangeAccount[] accounts,
            int locationId, int serviceLevelId, UserInfo selectedUser)
        {
            object[] results = await InvokeTaskAsync("RunImportAADUsersTask", itemId, accounts, locationId, serviceLevelId, selectedUser);
            // Unlike ImportO365Users, which returns an IntResult, this returns a bare int;
            // unboxing a null or non-int first element throws at this cast.
            return (int)results[0];
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.Office365OfferReference[]> GetOfferReferences(string offerId)
        {
            object[] results = await InvokeTaskAsync("GetOfferReferences", offerId);
            return (TalleRex.Providers.MicrosoftOnlineServices.Office365.Office365OfferReference[])results[0];
        }

        public async System.Threading.Tasks.Task<ResultObject> AddOfferReferences(string offerId, string[] references)
        {
            // The references array is forwarded as given; empty or null arrays reach the remote
            // operation unchanged.
            object[] results = await InvokeTaskAsync("AddOfferReferences", offerId, references);
            return (ResultObject)results[0];
        }

        public async System.Threading.Tasks.Task<OrganizationSecurityGroup[]> GetO365GroupsForImport(int itemId)
        {
            object[] results = await InvokeTaskAsync("GetO365GroupsForImport", itemId);
            return (OrganizationSecurityGroup[])results[0];
        }

        public async System.Threading.Tasks.Task<IntResult> ImportO365Groups(int itemId, ExchangeAccount[] accounts, int locationId)
        {
            object[] results = await InvokeTaskAsync("ImportO365Groups", itemId, accounts,
                locationId);
            return (IntResult)results[0];
        }

        public async System.Threading.Tasks.Task<ResultObject> SyncGroupWithO365(
            int itemId, int accountId, ExchangeAccount[] usersToDelete)
        {
            // usersToDelete is passed through untouched, so any filtering of the list must happen
            // before this call.
            object[] results = await InvokeTaskAsync("SyncGroupWithO365",
                itemId, accountId, usersToDelete);
            return (ResultObject)results[0];
        }

        public async System.Threading.Tasks.Task<ResultObject> UnSyncGroupWithO365(
            int itemId, int accountId)
        {
            object[] results = await InvokeTaskAsync("UnSyncGroupWithO365", itemId, accountId);
            return (ResultObject)results[0];
        }

        public async System.Threading.Tasks.Task<ResultObject> SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull)
        {
            // A null domain array is forwarded unchanged, leaving its meaning to the remote
            // operation.
            object[] results = await InvokeTaskAsync("SyncDomainsWithAAD", itemId, domainsForImportOrNull);
            return (ResultObject)results[0];
        }
        #endregion
    }

}
