/*
 * Declares the contract for Office 365 license work on an organization. Most members are keyed by
 * an int itemId, with accountId or licenseId picking a user or license. Members fall into three
 * groups: per-user license changes and checks, bulk assignment with sync and reporting, and
 * subscription and offer queries. Several operations have a direct form and a Run...Task form that
 * returns an int instead of result objects, and a few return Task for asynchronous callers.
 * Overloads add an attemptsNumber parameter, or, for the quota repair, take the caller's proxy,
 * settings, subscriptions and offer instead of only an itemId.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Interface for Office 365 licenses operations.
    /// </summary>
    public interface IOffice365LicensesController
    {
        #region Licenses

        /// <summary>
        /// Takes string-encoded actions and the selected user. RunChangeO365LicensesTask below
        /// takes the same pair plus an itemId, and returns an int rather than result objects.
        /// </summary>
        ChangeO365LicenseResultObject[] ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser);
        int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser);
        /// <summary>
        /// maxThreadsNumber defaults to 0 when the caller omits it.
        /// </summary>
        List<ChangeO365LicenseResultObject> ChangeO365UsersServicePlans(string[] actionsData, int maxThreadsNumber = 0);
        List<O365UserLicense> GetOrganizationO365LicensesWithExtraData(int itemId);
        ResultObject AddO365LicenseToUser(O365UserLicense license, bool isUserNew = false);
        O365OffersAndSubscriptions GetExternalLicensesOffersForTenant(int itemId);
        /// <summary>
        /// Overload of AddO365LicenseToUser with an explicit attemptsNumber. The other form takes
        /// only the license and the isUserNew flag.
        /// </summary>
        ResultObject AddO365LicenseToUser(O365UserLicense license, int attemptsNumber, bool isUserNew = false);
        /// <summary>
        /// The two Check methods return bools, and the two Get methods below return the matching
        /// BackgroundTask lists. All four take the same itemId and the offer id pattern string
        /// named offerIdRegex.
        /// </summary>
        bool CheckExistenceActiveScheduleTaskForProcessLicenses(int itemId, string offerIdRegex);
        bool CheckExistenceActiveTaskForProcessLicenses(int itemId, string offerIdRegex);
        List<BackgroundTask> GetActiveTasksForProcessLicenses(int itemId, string offerIdRegex);
        List<BackgroundTask> GetActiveScheduleTasksForProcessLicenses(int itemId, string offerIdRegex);
        ResultObject AddO365ExternalLicenseToUser(O365UserLicense license);
        /// <summary>
        /// Receives a ResultObject as a parameter and also returns one. The organization and the
        /// partner subscription list are supplied by the caller.
        /// </summary>
        ResultObject CheckFailCasesWithLicenses(O365UserLicense license,
            TalleRex.Providers.Base.HostedSolution.Organization org,
            List<MosSubscription> partnerSubscriptions,
            ResultObject result);
        O365LicenseChangePlanValidation ValidateO365LicenseChangePlan(int itemId, string[] actionsData);
        /// <summary>
        /// Lower-level overload: the caller passes the proxy, settings, quota, subscriptions, offer
        /// and partner account id it already holds, and delayRequired defaults to true. The
        /// overload further down takes only an itemId.
        /// </summary>
        void RepairPossibleInconsistentOfFullQuota(TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos, bool isFullQuota, TalleRex.EnterpriseServer.Base.Packages.QuotaValueInfo quota, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings settings, List<MosSubscription> subscriptions, O365Offer offer, int itemId, string partnerAccountId, bool delayRequired = true);

        #endregion

        #region Licensing

        BulkAssignResultItem[] AddO365LicenseToUsers(O365UserLicense license, int[] accountIds);
        /// <summary>
        /// Takes the same license and account ids as AddO365LicenseToUsers plus an itemId, and
        /// returns an int instead of the BulkAssignResultItem array.
        /// </summary>
        int RunAssignO365LicenseTask(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser);
        int RunChangeO365ServicePlansTask(int itemId, string[] actionsData);
        /// <summary>
        /// syncingWhenImportUser defaults to false and selectedUser defaults to null.
        /// </summary>
        ResultObject SyncUserO365Licenses(int itemId, int accountId, bool syncingWhenImportUser = false, UserInfo selectedUser = null);
        void RepairPossibleInconsistentOfFullQuota(int itemId);
        /// <summary>
        /// Asynchronous form. accountIds defaults to null and extendedLogging defaults to false.
        /// </summary>
        global::System.Threading.Tasks.Task<ResultObject> SyncUsersO365Licenses(int itemId, UserInfo selectedUser = null, int[] accountIds = null, bool extendedLogging = false);
        /// <summary>
        /// All three flags default to false when the caller omits them.
        /// </summary>
        ResultObject DeleteUserO365License(int itemId, int licenseId, bool leaveUserInO365 = false, bool deleteUser = false, bool checkResultSubscriptionQty = false);
        ResultObject DeleteUserO365ExternalLicense(int itemId, int licenseId, bool leaveUserInO365 = false);
        /// <summary>
        /// The license to add is passed as an object, while the license to remove is referenced by
        /// its int id. The overload below adds attemptsNumber.
        /// </summary>
        ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId);
        ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId, int attemptsNumber);
        O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId);
        OrganizationLicenseReconciliation GetOrganizationLicenseReconciliation(int itemId);
        /// <summary>
        /// Asynchronous and cursor-paged. skuId, offerId and the onlyUnmatched flag are passed
        /// alongside the cursor string and pageSize.
        /// </summary>
        global::System.Threading.Tasks.Task<OrganizationLicenseRowsPaged> GetOrganizationLicensesPaged(int itemId, string skuId, string offerId, bool onlyUnmatched, string cursor, int pageSize);
        /// <summary>
        /// Works on a catalog array supplied by the caller rather than an itemId. forSale and
        /// boundToAddon are nullable, so each can also be passed as null.
        /// </summary>
        O365OfferLite[] GetO365OffersFiltered(O365Offer[] catalog, string[] offerIds, string productId, string skuId, string tag, bool? forSale, bool? boundToAddon);
        /// <summary>
        /// Takes many organization item ids in one call, and includeMicrosoftCounts has no default.
        /// </summary>
        LicenseMismatchOrganization[] GetLicenseMismatchesAcrossOrgs(int[] orgItemIds, bool includeMicrosoftCounts);
        List<TalleRex.Providers.Base.HostedSolution.OrganizationUser> GetO365UserPrincipalNamesWithOneDriveLicenses(int itemId);
        /// <summary>
        /// Remote counterpart of GetLocalO365UserLicenses with the same (itemId, accountId) shape.
        /// The overload below identifies the user by principal name instead.
        /// </summary>
        O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId);
        O365UserLicense[] GetRemoteO365UserLicenses(int itemId, string userPrincipalName);

        #endregion

        #region Organizations

        NewCommerceOffer[] GetNewCommerceOffers();
        MosSubscription[] GetMosSubscriptions(int itemId);
        MosSubscription[] GetMosSubscriptionsSimplify(int itemId, bool activeSubscriptionsOnly);
        /// <summary>
        /// Returns raw bytes built from an O365OffersFilter rather than a typed result.
        /// </summary>
        byte[] GetO365OffersExcelData(O365OffersFilter filter);
        TalleRex.EnterpriseServer.Base.Packages.HostingPlanInfo[] GetHostingPlansForO365Offer(string offerId);
        /// <summary>
        /// withLog and withExternalLicenses both default to false.
        /// </summary>
        O365LicenseStatistics GetO365LicenseStatistics(int itemId, bool withLog = false, bool withExternalLicenses = false);
        /// <summary>
        /// Takes daysBeforeExpiration and a termsAndBillings string in addition to the itemId.
        /// </summary>
        MosSubscriptionForOrg[] GetMosSubscriptionsNearExpiration(int daysBeforeExpiration, int itemId, string termsAndBillings);
        global::System.Threading.Tasks.Task SetConnectWiseOpportunity(MosSubscriptionForOrg subscriptionFor);
        /// <summary>
        /// Asynchronous, and isTestMode has no default, so every caller states it.
        /// </summary>
        global::System.Threading.Tasks.Task<MailboxLicenseOpportunityInfo> SetMailboxLicenseOpportunityAsync(int orgItemId, int packageId, string orgName, int accountId, string mailbox, string reason, bool isTestMode);
        void RestoreMissingSubscriptionsOnUnsuspend(int itemId);

        #endregion
    }
}
