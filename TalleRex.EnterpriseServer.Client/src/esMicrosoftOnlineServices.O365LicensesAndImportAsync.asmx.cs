/*
 * Gives the enterprise service's Office 365 offer, licence, role, sync and import operations an
 * awaitable form. Each method passes its arguments unchanged to the member of the same name
 * without the Async suffix on this partial class. It runs that call on a thread-pool thread
 * through Task.Run and awaits it. No state is kept here, and no call order is imposed beyond what
 * those members need. Results and exceptions reach the caller when it awaits the returned task.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;

using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer
{
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract
    {
        #region Offers

        /// <summary>
        /// Task.Run queues the lambda to the thread pool, so the caller's thread is freed, but one
        /// pool thread stays busy for the whole lookup. No cancellation token is taken, so a
        /// started call always runs to completion.
        /// </summary>
        public async Task<O365Offer> GetO365OfferByIdAsync(string offerId)
        {
            // An exception thrown by GetO365OfferById is stored in the task and rethrown at the
            // caller's await. No argument check happens here, so a null or empty offerId reaches
            // the synchronous method as is.
            return await Task.Run(() => GetO365OfferById(offerId));
        }

        public async Task<O365Offer> GetO365OfferWithPrerequisiteOffersAsync(string offerId)
        {
            return await Task.Run(() => GetO365OfferWithPrerequisiteOffers(offerId));
        }

        public async Task<ResultObject> AddO365OfferAsync(O365Offer offer)
        {
            return await Task.Run(() => AddO365Offer(offer));
        }

        public async Task<ResultObject> UpdateO365OfferAsync(O365Offer offer)
        {
            return await Task.Run(() => UpdateO365Offer(offer));
        }

        public async Task<ResultObject> DeleteO365OfferAsync(string offerId)
        {
            return await Task.Run(() => DeleteO365Offer(offerId));
        }

        /// <summary>
        /// offerIdChain and quantity are not parsed or range-checked here. A zero or negative
        /// quantity goes through exactly as given.
        /// </summary>
        public async Task<ResultObject> AddOrUpdateFullQuotaSubscriptionForAddonAsync(int itemId, string offerIdChain, int quantity)
        {
            return await Task.Run(() => AddOrUpdateFullQuotaSubscriptionForAddon(itemId, offerIdChain, quantity));
        }

        #endregion

        #region User

        /// <summary>
        /// isUserNew is forwarded untouched. How it changes the licence assignment is decided
        /// entirely by AddO365LicenseToUser.
        /// </summary>
        public async Task<ResultObject> AddO365LicenseToUserAsync(O365UserLicense license, bool isUserNew)
        {
            return await Task.Run(() => AddO365LicenseToUser(license, isUserNew));
        }

        /// <summary>
        /// accountIds is an array, so the lambda holds the same array object the caller passed, not
        /// a copy. Changing its elements after this call, but before the pool thread reads them,
        /// would change which accounts are processed.
        /// </summary>
        public async Task<BulkAssignResultItem[]> AddO365LicenseToUsersAsync(O365UserLicense license, int[] accountIds, UserInfo selectedUser)
        {
            return await Task.Run(() => AddO365LicenseToUsers(license, accountIds, selectedUser));
        }

        /// <summary>
        /// The task completes as soon as RunAssignO365LicenseTask returns its int. The wrapper does
        /// not wait for or track anything that method may leave running.
        /// </summary>
        public async Task<int> RunAssignO365LicenseTaskAsync(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
        {
            return await Task.Run(() => RunAssignO365LicenseTask(itemId, license, accountIds, selectedUser));
        }

        public async Task<int> RunChangeO365ServicePlansTaskAsync(int itemId, string[] actionsData)
        {
            return await Task.Run(() => RunChangeO365ServicePlansTask(itemId, actionsData));
        }

        public async Task<int> RunSyncUsersWithO365TaskAsync(int itemId, int[] accountIds, bool syncStatus)
        {
            return await Task.Run(() => RunSyncUsersWithO365Task(itemId, accountIds, syncStatus));
        }

        public async Task<O365UserLicense[]> GetUserO365LicensesAsync(int itemId, int accountId, bool useExtraData, bool withFullOfferPath)
        {
            return await Task.Run(() => GetUserO365Licenses(itemId, accountId, useExtraData, withFullOfferPath));
        }

        public async Task<ResultObject> DeleteUserO365LicenseAsync(int itemId, int licenseId)
        {
            return await Task.Run(() => DeleteUserO365License(itemId, licenseId));
        }

        public async Task<ResultObject> UpdateO365UserAttributesAsync(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
        {
            return await Task.Run(() => UpdateO365UserAttributes(orgUser, itemId, accountId, managerAccountName));
        }

        public async Task<ResultObject> UpdateAzureADUserMobilePhoneAsync(int itemId, int accountId, string mobilePhone)
        {
            return await Task.Run(() => UpdateAzureADUserMobilePhone(itemId, accountId, mobilePhone));
        }

        public async Task<ResultObject> ChangeUserO365LicenseAsync(O365UserLicense licenseToAdd, int licenseToRemoveId)
        {
            return await Task.Run(() => ChangeUserO365License(licenseToAdd, licenseToRemoveId));
        }

        /// <summary>
        /// The return type is plain Task, so the caller learns only of completion or a thrown
        /// exception. No value from StartSetFullQuotaTask reaches it.
        /// </summary>
        public async Task StartSetFullQuotaTaskAsync(int packageId)
        {
            await Task.Run(() => StartSetFullQuotaTask(packageId));
        }

        /// <summary>
        /// licenses is passed as the same array reference, so the caller should not reuse or mutate
        /// it until the returned task has completed.
        /// </summary>
        public async Task<ResultObject> UpdateUserO365LicensesAsync(int itemId, int accountId, O365UserLicense[] licenses)
        {
            return await Task.Run(() => UpdateUserO365Licenses(itemId, accountId, licenses));
        }

        public async Task<ResultObject> SyncUserO365LicensesAsync(int itemId, int accountId)
        {
            return await Task.Run(() => SyncUserO365Licenses(itemId, accountId));
        }

        public async Task<O365UserLicense[]> GetLocalO365UserLicensesAsync(int itemId, int accountId)
        {
            return await Task.Run(() => GetLocalO365UserLicenses(itemId, accountId));
        }

        public async Task<O365UserLicense[]> GetRemoteO365UserLicensesAsync(int itemId, int accountId)
        {
            return await Task.Run(() => GetRemoteO365UserLicenses(itemId, accountId));
        }

        public async Task<O365UserLicense[]> GetRemoteO365UserLicensesByUpnAsync(int itemId, string userPrincipalName)
        {
            return await Task.Run(() => GetRemoteO365UserLicensesByUpn(itemId, userPrincipalName));
        }

        /// <summary>
        /// As with StartSetFullQuotaTaskAsync, nothing is returned. Faults in SetUserO365Roles show
        /// up only when the caller awaits.
        /// </summary>
        public async Task SetUserO365RolesAsync(int itemId, int accountId, O365UserRoles roles)
        {
            await Task.Run(() => SetUserO365Roles(itemId, accountId, roles));
        }

        public async Task<O365UserRoles> GetUserO365RolesAsync(int itemId, int accountId)
        {
            return await Task.Run(() => GetUserO365Roles(itemId, accountId));
        }

        public async Task<O365UserRolesResult> SyncUserO365RolesAsync(int itemId, int accountId)
        {
            return await Task.Run(() => SyncUserO365Roles(itemId, accountId));
        }

        public async Task<ExchangeAccount[]> GetO365UsersForImportAsync(int itemId)
        {
            return await Task.Run(() => GetO365UsersForImport(itemId));
        }

        public async Task<string[]> GetO365UsersAsync(int itemId, string tenantId)
        {
            return await Task.Run(() => GetO365Users(itemId, tenantId));
        }

        public async Task<OrganizationSecurityGroup[]> GetO365GroupsForImportAsync(int itemId)
        {
            return await Task.Run(() => GetO365GroupsForImport(itemId));
        }

        /// <summary>
        /// The import runs entirely on one pool thread until ImportO365Users returns. A large
        /// accounts array therefore holds that thread for the whole run. The IntResult is handed
        /// back exactly as produced.
        /// </summary>
        public async Task<IntResult> ImportO365UsersAsync(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser)
        {
            return await Task.Run(() => ImportO365Users(itemId, accounts, locationId, serviceLevelId, selectedUser));
        }

        public async Task<int> RunImportAADUsersTaskAsync(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser)
        {
            return await Task.Run(() => RunImportAADUsersTask(itemId, accounts, locationId, serviceLevelId, selectedUser));
        }

        public async Task<IntResult> ImportO365GroupsAsync(int itemId, ExchangeAccount[] accounts, int locationId)
        {
            return await Task.Run(() => ImportO365Groups(itemId, accounts, locationId));
        }

        /// <summary>
        /// usersToDelete is shared by reference with the synchronous call, so its contents at the
        /// moment the pool thread reads them are what SyncGroupWithO365 acts on.
        /// </summary>
        public async Task<ResultObject> SyncGroupWithO365Async(int itemId, int accountId, ExchangeAccount[] usersToDelete)
        {
            return await Task.Run(() => SyncGroupWithO365(itemId, accountId, usersToDelete));
        }

        #endregion
    }
}
