/*
 * Declares two enterprise-server contracts for Office 365 organizations: one for licensing and
 * subscriptions, one for moving groups, users, domains and mailbox email addresses between the
 * local repository and AAD or Exchange Online. The licensing operations come in pairs: a direct
 * call returns per-user results, and a Run…Task variant takes the same actions data or account ids
 * and returns only an int task identifier. The lower-level licensing members are passed the same
 * shared inputs rather than looking them up: a MicrosoftOnlineServices proxy, a QuotaValueInfo,
 * the organization's OrganizationO365Settings, and the partner's MosSubscription list. The
 * optional flags leaveUserInO365 and deleteUser default to false, so callers keep both the AAD
 * user and the local user unless they opt in.
 */
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;

using System;
using System.Collections.Generic;

using TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRexCoreEsToServerProxyProxy = TalleRex.CoreEsToServerProxy.Proxy;
using TalleRexCoreEnterpriseServerBaseUsers = TalleRex.CoreEnterpriseServer.Base.Users;


namespace TalleRex.EnterpriseServer
{
	/// <summary>
    /// Provides the yor organization management operations 
    /// </summary>
    public interface IOffice365LicensesController
    {
        /// <summary>
        /// Changes o365 licenses of users.
        /// </summary>
        List<ChangeO365LicenseResultObject> ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser);

        /// <summary>
        /// Runs change o365 licenses task
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="actionsData"></param>
        /// <param name="selectedUser"></param>
        /// <returns>Task for operation result</returns>
        int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser);

        /// <summary>
        /// Changes o365 service plans to o365 users.
        /// </summary>
        /// <param name="actionsData">Actions data.</param>
        /// <param name="maxThreadsNumber"></param>
        /// <returns>Results.</returns>
        List<ChangeO365LicenseResultObject> ChangeO365UsersServicePlans(string[] actionsData, int maxThreadsNumber = 0);

        /// <summary>
        /// Gets organization o365 licenses with extra data: users, assigned users, offers, subscriptions.
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <returns>List of organization o365 licenses with extra data.</returns>
        List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense> GetOrganizationO365LicensesWithExtraData(int itemId);

        /// <summary>
        /// Adds o365 license to user.
        /// </summary>
        /// <param name="license">O365 license.</param>
        /// <param name="isUserNew">New user flag.</param>
        /// <returns>Operation result.</returns>
        ResultObject AddO365LicenseToUser(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense license, bool isUserNew = false);

        /// <summary>
        /// Validate the following cases here: empty pool, already existed user's subscription
        /// </summary>
        /// <param name="license">Target license</param>
        /// <param name="org">Target organization</param>
        /// <param name="partnerSubscriptions">Available subscriptions</param>
        /// <param name="result">Result object</param>
        ResultObject CheckFailCasesWithLicenses(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense license, Organization org,
            List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.MosSubscription> partnerSubscriptions,
            ResultObject result);

        /// <summary>
        /// Performs adding or changing of o365 subscription core.
        /// </summary>
        /// <param name="mos">Mos service.</param>
        /// <param name="quota">Sku quota.</param>
        /// <param name="settings">Organization o365 settings.</param>
        /// <param name="partnerSubscriptions">Partner subscriptions.</param>
        /// <param name="offer">O365 offer.</param>
        /// <param name="parentOffers">Offer parents.</param>
        /// <param name="licenseOfferIsAddOn"></param>
        void AddOrChangeO365SubscriptionCore(TalleRexCoreEsToServerProxyProxy.MicrosoftOnlineServices mos,
            QuotaValueInfo quota,
            OrganizationO365Settings settings,
            List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.MosSubscription> partnerSubscriptions,
            TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365Offer offer,
            TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365Offer[] parentOffers, bool licenseOfferIsAddOn = false);

        /// <summary>
        /// Repair possible inconsistent situation of applying the full quota
        /// </summary>
        /// <param name="mos">Target MOS service</param>
        /// <param name="isFullQuota">Indicates a way of full quota applying</param>		
        /// <param name="quota">Quota information</param>
        /// <param name="settings">Target org settings</param>
        /// <param name="subscriptions">Target org o365 subscriptions</param>
        /// <param name="offer">O365 offer</param>		
        /// <param name="delayRequired">Indicates whether a delay is required when the function completes</param>
        void RepairPossibleInconsistentOfFullQuota(TalleRexCoreEsToServerProxyProxy.MicrosoftOnlineServices mos, bool isFullQuota, QuotaValueInfo quota,
            OrganizationO365Settings settings,
            List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.MosSubscription> subscriptions,
            TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365Offer offer, bool delayRequired = true);

        /// <summary>
        /// Adds o365 license to users.
        /// </summary>
        /// <param name="license">O365 license.</param>
        /// <param name="accountIds">Account ids.</param>
        /// <param name="selectedUser">Task init user.</param>
        /// <returns>Operation results.</returns>
        List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.BulkAssignResultItem> AddO365LicenseToUsers(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense license, List<int> accountIds, UserInfo selectedUser);

        /// <summary>
        /// Runs add o365 license task.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="license">License to add.</param>
        /// <param name="accountIds">Account ids.</param>
        /// <param name="selectedUser">User task init.</param>
        /// <returns>Task for operation result</returns>
        int RunAssignO365LicenseTask(int itemId, TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense license, int[] accountIds, UserInfo selectedUser);

        /// <summary>
        /// Runs task for synchronizing o365 user licenses.
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="actionsData">Actions input data.</param>
        /// <returns>Task for operation result</returns>
        int RunChangeO365ServicePlansTask(int itemId, string[] actionsData);

        /// <summary>
        /// Gets user license status.
        /// </summary>
        /// <param name="license">License.</param>
        /// <param name="user">User.</param>
        /// <returns>Status.</returns>
        string GetUserLicenseStatus(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense license, OrganizationUser user);

        /// <summary>
        /// Updates license quantity
        /// </summary>
        /// <param name="license">Target license</param>
        /// <param name="mos">Web method service</param>
        /// <param name="quota">Quota</param>
        /// <param name="quantity">License quantity</param>
        /// <param name="partnerAccountId">Partner account id.</param>
        /// <param name="settings">Organization o365 settings.</param>
        /// <param name="offer">O365 offer.</param>
        /// <param name="subscriptions">Organization o365 subscriptions.</param>
        /// <param name="parentOffers">Chain of offers, the first is license offer, the second - parent, the last - original parent offer</param>
        void UpdateLicenseQuantity(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense license, TalleRexCoreEsToServerProxyProxy.MicrosoftOnlineServices mos, QuotaValueInfo quota, int quantity,
            string partnerAccountId, OrganizationO365Settings settings, TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365Offer offer,
            TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.MosSubscription[] subscriptions, TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365Offer[] parentOffers);

        /// <summary>
        /// Synchronizes o365 user licenses.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="accountId">Account id.</param>
        /// <param name="syncingWhenImportUser">Indicates if this method is called during importing users</param>
        /// <param name="selectedUser">User that initialize operation.</param>
        /// <returns>Operation result.</returns>
        ResultObject SyncUserO365Licenses(int itemId, int accountId, bool syncingWhenImportUser = false, UserInfo selectedUser = null);

        /// <summary>
        /// Wrap up function to repair possible inconsistent situation of applying the full quota
        /// </summary>
        /// <param name="itemId">Organization Id.</param>		
        void RepairPossibleInconsistentOfFullQuota(int itemId);

        /// <summary>
        /// Synchronizes o365 user licenses.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="selectedUser">User that initialize operation.</param>
        /// <param name="accountIds"></param>
        /// <param name="extendedLogging"></param>
        /// <returns>Task for operation result</returns>
        ResultObject SyncUsersO365Licenses(int itemId, UserInfo selectedUser = null, int[] accountIds = null, bool extendedLogging = false);

        /// <summary>
        /// Removes o365 user license.
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="licenseId">User license id.</param>
        /// <param name="leaveUserInO365">Leave user in 0365.</param>
        /// <param name="deleteUser">Delete user.</param>
        /// <returns>Operation result.</returns>
        ResultObject DeleteUserO365License(int itemId, int licenseId, bool leaveUserInO365 = false, bool deleteUser = false);

        /// <summary>
        /// Change user license.
        /// </summary>                              
        /// <param name="licenseToAdd">License which should be added to the user.</param>
        /// <param name="licenseToRemoveId">O365 license which should be removed.</param>
        /// <returns>Operation result.</returns>
        ResultObject ChangeUserO365License(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense licenseToAdd, int licenseToRemoveId);

        /// <summary>
        /// Gets local o365 user licenses.
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="accountId">User account id.</param>
        /// <returns>List of user licenses.</returns>
        TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId);

        /// <summary>
        /// Gets remote user licenses (from o365).
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="accountId">User account id.</param>
        /// <returns></returns>
        TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId);

        /// <summary>
        /// Gets remote user licenses (from o365).
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="userPrincipalName">User account UserPrincipalName id.</param>
        /// <returns></returns>
        TalleRexCoreCommonProvidersBaseMicrosoftOnlineServices.Office365.O365UserLicense[] GetRemoteO365UserLicenses(int itemId, string userPrincipalName);

        /// <summary>
        /// Apply the full quota for org, but if it's already set, the add-on subscription will be counted in
        /// Works only when the full quota is already applied or selected
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <param name="offerIdChain">Offer add-on id (id of the novel offer)</param>
        /// <param name="quantity">Value of the add-on</param>
        ResultObject AddOrUpdateFullQuotaSubscriptionForAddon(int itemId, string offerIdChain , int quantity);
    }


    /// <summary>
    /// Implementers must also satisfy IController, because this interface inherits from it.
    /// GetMissingUsers does not fix how missing users are found: the caller passes a delegate that
    /// receives an Organization, the InactiveOrganizationUsers gathered so far and that
    /// organization's OrganizationO365Settings, and returns the updated InactiveOrganizationUsers,
    /// so one traversal can serve either AAD or local lookups. The bulk sync-status setters return
    /// a list of string pairs rather than a ResultObject, while RunSyncUsersWithO365Task returns
    /// only an int task id.
    /// </summary>
    public interface IOffice365SyncController : IController
    {
        /// <summary>
        /// Gets organizaton security groups for import.
        /// </summary>
        /// <param name="itemId">Organization id.</param>
        /// <returns>Organization security groups for import.</returns>
        List<OrganizationSecurityGroup> GetO365GroupsForImport(int itemId);

        /// <summary>
        /// Import AAD groups to local organization.
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="importedGroups">Accounts for import.</param>
        /// <param name="locationId">Mailbox plan will be created in this location.</param>
        /// <returns>Number of successfully imported accounts or error code.</returns>
        IntResult ImportO365Groups(int itemId, List<ExchangeAccount> importedGroups, int locationId);

        /// <summary>
        /// Checks o365 group quota.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="newGroupsCount">Groups count.</param>
        /// <returns>Operation result.</returns>
        bool CheckO365GroupQuota(int itemId, int newGroupsCount = 1);

        /// <summary>
        /// Synchronizes email addresses between repository and EXO for target all/singe mailbox
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="accountId">Mailbox account id.</param>
        /// <param name="emailsForDelete">Email addresses for deletion.</param>
        /// <returns>Operation result.</returns>
        ResultObject SynchronizeMailboxEmailAddresses(int itemId, int accountId = 0, List<string> emailsForDelete = null);

        /// <summary>
        /// Synchronizes the specified domains with AAD.
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        /// <param name="domainsForImportOrNull">Target domains.</param>
        /// <returns>Operation result.</returns>
        ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull);

        /// <summary>
        /// Fix o365 subscriptions quantity
        /// </summary>
        /// <param name="itemId">Package id.</param>
        ResultObject FixO365SubscriptionsQuantity(int itemId);
		
		/// <summary>
        /// Gets missing AAD users list.
        /// </summary>
        /// <param name="forAdmin">Allow usage of administrator permissions</param>
        /// <returns> Missing users list.</returns>
        List<TalleRexCoreEnterpriseServerBaseUsers.InactiveOrganizationUsers> GetMissingO365Users(bool forAdmin);
		
		/// <summary>
        /// Gets missing local users list.
        /// </summary>
        /// <param name="forAdmin">Allow usage of administrator permissions</param>
        /// <returns> Missing users list.</returns>
        List<TalleRexCoreEnterpriseServerBaseUsers.InactiveOrganizationUsers> GetMissingADUsers(bool forAdmin);
		
		/// <summary>
		/// Gets missing users list. Depending on the organization type (o365 or not) a different function
		/// can be passed to get the list of missing users for that organization.
		/// </summary>        
        /// <param name="forAdmin">Allow usage of administrator permissions</param>
        /// <param name="getMissingUsersForOrg">Gets missing users list for a particular Organization.</param>
        /// <returns> Missing users list.</returns>
        List<TalleRexCoreEnterpriseServerBaseUsers.InactiveOrganizationUsers> GetMissingUsers(bool forAdmin, System.Func<Organization, TalleRexCoreEnterpriseServerBaseUsers.InactiveOrganizationUsers, OrganizationO365Settings, TalleRexCoreEnterpriseServerBaseUsers.InactiveOrganizationUsers> getMissingUsersForOrg);        

        /// <summary>
        /// Updates AAD user mobile phone.
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <param name="accountId">Account item id.</param>
        /// <param name="mobilePhone">Mobile phone</param>
        /// <returns>Operation result.</returns>
        ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone);

        /// <summary>
        /// Allow/Disallow sync users with AAD.
        /// </summary>
        /// <param name="itemId">Organization identifier.</param>
        /// <param name="accountIds">Organization user identifiers.</param>
        /// <param name="syncStatus">Status.</param>
        /// <returns>Result</returns>
        List<Tuple<string, string>> SetUsersSynchronizationWithO365(int itemId, int[] accountIds, bool syncStatus);

        /// <summary>
        /// Allow/Disallow sync user with AAD and applies user's CSP subscriptions according to new syncronization status
        /// </summary>
        /// <param name="itemId">Organization item ID</param>
        /// <param name="syncStatus">Target synchronization with AAD status.</param>
        /// <param name="accountId">User's account ID.</param>
        /// <param name="user">Target user.</param>
        /// <returns></returns>
        List<Tuple<string, string>> SetUserSynchronizationWithO365WithExtras(int itemId, bool syncStatus, int accountId, OrganizationUser user);

        /// <summary>
        /// Runs task for sync users with AAD.
        /// </summary>
        /// <param name="itemId">Organization item identifier.</param>
        /// <param name="accountIds">Organization user identifiers.</param>
        /// <param name="syncStatus">New sync status.</param>
        /// <returns>Task id.</returns>
        int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus);

        /// <summary>
        /// Allow/Disallow user synchronization with AAD.
        /// </summary>
        /// <param name="itemId">Organization identifier.</param>
        /// <param name="accountId">Organization user identifier.</param>
        /// <param name="syncStatus">Status.</param>
        /// <param name="leaveUserInO365">Leave user in AAD.</param>
        /// <param name="deleteUser">Delete user from local repository.</param>
        /// <returns>New user account.</returns>
        IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus, bool leaveUserInO365 = false, bool deleteUser = false);

        /// <summary>
        /// Synchronizes email addresses between repository and EXO for all mailboxes - for task scheduler
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <returns>Operation result.</returns>
        ResultObject SynchronizeO365MailboxEmailAddressesForShedulerTask(int itemId);

        /// <summary>
        /// Synchronizes email addresses for outer contacts for distribution list.
        /// </summary>
        /// <param name="itemId">Organization item id.</param>
        /// <returns>Operation result.</returns>
        ResultObject SynchronizeO365DistributionListsForShedulerTask(int itemId);
    }
}
