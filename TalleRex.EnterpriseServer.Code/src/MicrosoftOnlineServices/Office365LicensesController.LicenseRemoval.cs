/*
 * Removes Office 365 licenses from users, deletes the matching local license records, lowers the
 * partner subscription seat count to match, and also adds remote licenses to the local store. The
 * single-user path first deletes child licenses, then removes the license remotely, then adjusts
 * the subscription, and only then deletes the local record and refreshes identity protection
 * settings. The bulk path removes one license from many accounts and then releases every seat that
 * was freed in a single step. Both paths change the quantity through a locked read-modify-write on
 * the subscription. They then poll the partner subscription until it reports the new quantity or a
 * ten-minute limit runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Copies remote licenses into the local store unless an external local license with the
        /// same SkuId already exists. When an offers list is given, licenses without an offer get
        /// one matched by SkuId. localLicenses is not updated inside the loop, so every check runs
        /// against the list as it was passed in.
        /// </summary>
        private void AddLicensesToDb(int itemId, UserInfo selectedUser, O365UserLicense[] userRemoteLicenses, List<O365UserLicense> localLicenses, ResultObject result, OrganizationUser user, O365Offer[] offers = null)
        {
            foreach (O365UserLicense remoteLicense in userRemoteLicenses)
            {
                // Called on each iteration, so the running task can be interrupted between
                // licenses.
                _taskManager.InterruptionPoint();
                if (!localLicenses.Exists(localLicense => localLicense.IsExternal && localLicense.SkuId == remoteLicense.SkuId))
                {
                    remoteLicense.ItemId = itemId;
                    if (offers != null && HasNoOffer(remoteLicense))
                    {
                        ApplyExternalOfferBySkuId(offers, remoteLicense);
                    }
                    _dataProvider.AddO365UserLicense(remoteLicense);
                    result.InfoMessages.Add($"'{user.UserPrincipalName}'. License '{remoteLicense.Name}' is added");
                    AssignTeamsOnlineUserPlanIfNeed(selectedUser, new[] { remoteLicense }, localLicenses, result);
                }
            }
        }

        /// <summary>
        /// Only when extendedLogging is true, adds a single info message holding the user principal
        /// name and both license lists as indented JSON.
        /// </summary>
        private static void ExtendedLoggingIfRequired(bool extendedLogging, List<O365UserLicense> localLicenses, O365UserLicense[] userRemoteLicenses, ResultObject result, OrganizationUser user)
        {
            if (extendedLogging)
            {
                string localLicensesJson = JsonConvert.SerializeObject(localLicenses, Formatting.Indented);
                string remoteLicensesJson = JsonConvert.SerializeObject(userRemoteLicenses, Formatting.Indented);
                result.InfoMessages.Add($"User: {user.UserPrincipalName}\n" +
                                        $"localLicenses:\n" +
                                        $"{localLicensesJson}\n" +
                                        $"remoteLicenses:\n" +
                                        $"{remoteLicensesJson}");
            }
        }

        private BulkAssignResultItem[] DeleteO365LicenseFromUsers(O365UserLicense license, int[] accountIds)
        {
            // Keeps only the text before the first '|', so "A|B" becomes "A" and an id without a
            // pipe is unchanged. The shortened id is used for the offer, the database lookup and
            // every later call.
            license.OfferId = license.OfferId.Split('|')[0];
            var offer = new O365Offer(license.OfferId);
            List<BulkAssignResultItem> deleteItems = PrepareItemsForProcessing(license, accountIds, false, ActionType.DELETE);

            // The returned items carry per-user status. Failures inside the try are written to the
            // task log and never rethrown, so callers read errors from the item status codes.
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_USERS_O365_LICENSE"))
            {
                try
                {
                    _taskManager.Write(JsonConvert.SerializeObject(license, Formatting.Indented));

                    // When no SkuId is supplied, it is taken from the first account's stored
                    // license for this item and offer. If there is no such row, SkuId stays empty
                    // and Name becomes null. An empty accountIds array throws here, and the catch
                    // below logs it.
                    if (license.SkuId == Guid.Empty)
                    {
                        using EnterpriseServerContext dbContext = _dbContextFactory.Create();
                        O365UserLicensesEntity ent = dbContext.O365UserLicenses
                            .FirstOrDefault(x => x.AccountID == accountIds[0] && x.ItemID == license.ItemId && x.OfferId == license.OfferId);
                        license.SkuId = ent?.SkuId ?? Guid.Empty;
                        license.Name = ent?.Name;
                    }

                    var organization = GetOrganization(license.ItemId);
                    string partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);

                    // If the offer is not known locally, a minimal offer holding only the id is
                    // used, so the subscription query can still run.
                    var currentOffer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false) ?? new O365Offer { OfferId = license.OfferId };
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, license.ItemId);

                    RemoveLicensesFromUsers(license, deleteItems, mos, settings);

                    // External offers have no partner subscription to adjust, so processing ends
                    // once the users' licenses are removed.
                    if (offer.IsExternal)
                    {
                        return deleteItems.ToArray();
                    }

                    MosSubscription[] subscriptions = mos.GetMosSubscriptions(settings, currentOffer);
                    List<MosSubscription> partnerSubscriptions = GetPartnerSubscriptions(subscriptions, partnerAccountId, false);
                    // With more than one partner subscription, it is unclear which one to reduce,
                    // so the quantity is left unchanged.
                    if (partnerSubscriptions.Count > 1)
                    {
                        _taskManager.WriteWarning("Several subscriptions for offerId '" + currentOffer.OfferId + "' found. Subscription quantity not changed.");
                        return deleteItems.ToArray();
                    }

                    QuotaValueInfo quota = _microsoftOnlineServicesController.Value.GetOfferQuota(license.ItemId, currentOffer.OfferId);
                    DecreaseSubscriptionQuantityIfNeed(partnerSubscriptions, settings, currentOffer,
                        deleteItems, mos, partnerAccountId, quota.QuotaAllocatedValue, license.ItemId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                return deleteItems.ToArray();
            }
        }

        /// <summary>
        /// Releases the seats freed by a bulk removal. It returns at once when no partner
        /// subscription exists, or when the settings use full-quota subscriptions and the offer is
        /// not an add-on.
        /// </summary>
        private void DecreaseSubscriptionQuantityIfNeed(
            IEnumerable<MosSubscription> partnerSubscriptions,
            OrganizationO365Settings settings,
            O365Offer offer,
            IEnumerable<BulkAssignResultItem> deleteItems,
            MicrosoftOnlineServicesProxy mos,
            string partnerAccountId,
            int quotaAllocatedValue,
            int itemId)
        {
            var firstSubscription = partnerSubscriptions.FirstOrDefault();
            bool needUpdateSubscriptionQuantity = !settings.FullQuotaSubscription || offer.IsAddOn;

            if (firstSubscription == null || !needUpdateSubscriptionQuantity)
            {
                return;
            }

            // Only items still without a status code count as freed seats. Items that
            // RemoveLicensesFromUsers marked with "Error." are excluded, so seats that were not
            // actually freed are not released.
            List<BulkAssignResultItem> deletedItems = deleteItems.Where(x => string.IsNullOrEmpty(x.StatusCode))
                .ToList();
            _taskManager.Write($"Updating subscription quantity, Offer: {offer.DisplayName}/{offer.OfferId} - {deletedItems.Count}");

            var (newSubscriptionQuantity, subscriptionStateAction) = DecreaseSubscriptionQuantityWithRetry(
                itemId, offer, mos, settings, partnerAccountId, firstSubscription, quotaAllocatedValue, deletedItems.Count);

            // The wait result only decides whether the success line is logged. A timeout is
            // already written as a warning inside the wait.
            var updateResult = WaitTillSubscriptionQuantityUpdated(mos, settings, offer, partnerAccountId, newSubscriptionQuantity, itemId);
            if (updateResult.IsSuccess)
            {
                _taskManager.Write($"Subscription quantity updated to '{newSubscriptionQuantity}', " +
                    $"subscriptionStateAction='{subscriptionStateAction}' " +
                    $"Offer: {offer.DisplayName}/{offer.OfferId}");
            }
        }

        /// <summary>
        /// Lowers the subscription quantity by seatsToRelease and returns the quantity written and
        /// the chosen state action. The helper is given a limit of 10 and the license query time
        /// budget. If an expected failure ends the attempts, that failure is logged, and the last
        /// completed attempt is returned, or (0, SetQuantityOnly) if none completed.
        /// </summary>
        private (int Quantity, SubscriptionStateAction StateAction) DecreaseSubscriptionQuantityWithRetry(
            int itemId,
            O365Offer offer,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            string partnerAccountId,
            MosSubscription fallbackSubscription,
            int quotaAllocatedValue,
            int seatsToRelease)
        {
            var lastAttempt = (Quantity: 0, StateAction: SubscriptionStateAction.SetQuantityOnly);
            try
            {
                TalleRex.Base.Common.Utils.RepeatingRunAttempts(10, LicenseQueryTimeBudgetMs, "Subscription is not ready to be updated", () =>
                {
                    // The read and the write run inside a lock keyed by item and offer. The
                    // subscription is fetched again inside the lock, so the new quantity is based
                    // on current state rather than on the value read before locking. The earlier
                    // subscription is used only if the fresh query returns none.
                    lastAttempt = _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(
                        itemId, offer.OfferId,
                        () =>
                        {
                            MosSubscription subscription =
                                GetPartnerSubscriptions(mos.GetMosSubscriptions(settings, offer), partnerAccountId, false)
                                .FirstOrDefault() ?? fallbackSubscription;
                            // The result is clamped at zero. For example, a baseline of 5 with 2
                            // seats released gives 3 and SetQuantityOnly, while a baseline of 1
                            // with 3 released gives max(-2, 0) = 0, which selects
                            // DeleteAddOnSubscription.
                            int newQuantity = Math.Max(
                                ResolveBaselineQuantity(itemId, offer.OfferId, subscription.Quantity) - seatsToRelease, 0);
                            var stateAction = newQuantity == 0 ? SubscriptionStateAction.DeleteAddOnSubscription : SubscriptionStateAction.SetQuantityOnly;
                            SetSubscriptionQuantity(mos, settings, itemId, offer, subscription, newQuantity, stateAction, quotaAllocatedValue);
                            return (newQuantity, stateAction);
                        });
                    // Pauses 5 seconds after each completed write, inside the attempt action.
                    Thread.Sleep(5000);
                });
            }
            catch (Exception ex) when (IsExpectedSubscriptionReductionFailure(ex))
            {
                // Expected reduction failures are logged rather than thrown, so the license
                // removal still counts as done even when the seat count stays unchanged.
                _taskManager.Write("Subscription quantity not reduced, Offer: " + offer.OfferId + ". " + DescribeSubscriptionFailure(ex));
            }
            return lastAttempt;
        }

        /// <summary>
        /// Uses one database context for all items and saves once after the loop, so local
        /// deletions are written together. Items that already have a status code are skipped.
        /// </summary>
        private void RemoveLicensesFromUsers(O365UserLicense license, IEnumerable<BulkAssignResultItem> deleteItems, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings)
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            foreach (BulkAssignResultItem item in deleteItems.Where(i => string.IsNullOrEmpty(i.StatusCode)))
            {
                // The progress indicator advances for every item processed, including items that
                // fail.
                _taskManager.IndicatorCurrent++;
                try
                {
                    mos.RemoveLicenseFromUserBySkuId(item.UserPrincipalName, item.ObjectId, settings, license.SkuId);
                    // The local row is found by account and SkuId, not by offer id.
                    O365UserLicensesEntity dbLicense = dbContext.O365UserLicenses.FirstOrDefault(x => x.AccountID == item.AccountId && x.SkuId == license.SkuId);
                    if (dbLicense != null)
                    {
                        dbContext.O365UserLicenses.Remove(dbLicense);
                    }
                    _taskManager.Write($"License '{license.Name}/{license.OfferId}' removed from '{item.UserPrincipalName}'");
                    AuditLicenseRemoved(null, item.AccountId, license.Name, license.OfferId);
                }
                catch (Exception ex) when (IsLicenseAlreadyGone(ex))
                {
                    // A license that is already gone remotely still has its local row removed, but
                    // no success line or audit entry is written for it.
                    O365UserLicensesEntity dbLicense = dbContext.O365UserLicenses.FirstOrDefault(x => x.AccountID == item.AccountId && x.SkuId == license.SkuId);
                    if (dbLicense != null)
                    {
                        dbContext.O365UserLicenses.Remove(dbLicense);
                    }
                }
                catch (Exception ex)
                {
                    // The item is marked with an "Error." prefix, which keeps it out of the
                    // freed-seat count, and its local row is left in place.
                    item.StatusCode = "Error." + ex.Message;
                    _taskManager.WriteError(ex, $"Error removing license '{license.Name}/{license.OfferId}' from '{item.UserPrincipalName}'");
                }
            }

            dbContext.SaveChanges();
        }

        /// <summary>
        /// Delete MSOffice365 user license
        /// </summary>
        /// <param name="itemId">Space identifier</param>
        /// <param name="licenseId">License identifier</param>
        /// <param name="leaveUserInO365">Leave user in O365</param>
        /// <param name="deleteUser">Specifies whether the task was initiated by deleting user</param>
        public ResultObject DeleteUserO365License(int itemId, int licenseId, bool leaveUserInO365 = false,
            bool deleteUser = false, bool checkResultSubscriptionQty = false)
        {
            // Public entry point with no audit scope. Child licenses deleted through the private
            // overload get a scope naming their base license.
            return DeleteUserO365License(itemId, licenseId, leaveUserInO365, deleteUser, checkResultSubscriptionQty, auditScope: null);
        }

        private ResultObject DeleteUserO365License(int itemId, int licenseId, bool leaveUserInO365,
            bool deleteUser, bool checkResultSubscriptionQty, LicenseAuditScope auditScope)
        {
            // A missing license returns a failed result before any task is started.
            O365UserLicense license = _microsoftOnlineServicesController.Value.GetUserO365LicenseById(licenseId);
            if (license == null)
            {
                return LicenseNotFound(licenseId);
            }

            // External-offer licenses go to the separate external removal path, and none of the
            // subscription logic below runs for them.
            if (new O365Offer(license.OfferId).IsExternal)
            {
                return DeleteUserO365ExternalLicense(itemId, licenseId, leaveUserInO365, auditScope);
            }

            ResultObject result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", DeleteUserO365LicenseTask, itemId, new BackgroundTaskParameter(OfferIdTaskParameter, license.OfferId)))
            {
                try
                {
                    _taskManager.WriteParameter("licenseId", licenseId);
                    // Children are deleted first by recursive calls to this method. result is
                    // replaced by each child's result, so on failure the caller gets the failing
                    // child's result and the parent license is left untouched.
                    if (!DeleteChildLicenses(itemId, license, ref result))
                    {
                        return result;
                    }
                    var organization = GetOrganization(license.ItemId);
                    string partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);
                    var currentOffer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false) ?? new O365Offer { OfferId = license.OfferId };

                    MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    OrganizationUser user = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, license.AccountId);

                    // When the user is kept in Office 365, the remote license and the audit entry
                    // are skipped, but the subscription step and the local deletion below still
                    // run.
                    if (!leaveUserInO365)
                    {
                        try
                        {
                            mos.RemoveLicenseFromUserBySkuId(user.UserPrincipalName, user.AzureObjectId, settings, license.SkuId);
                        }
                        catch (Exception ex) when (IsLicenseAlreadyGone(ex))
                        {
                        }
                        // Audited even when the remote call reported the license as already gone.
                        AuditLicenseRemoved(auditScope, license.AccountId, license.Name, license.OfferId);
                    }

                    MosSubscription[] subscriptions = mos.GetMosSubscriptions(settings, currentOffer);
                    List<MosSubscription> partnerSubscriptions = GetPartnerSubscriptions(subscriptions, partnerAccountId, false);

                    // More than one partner subscription makes the target ambiguous. The method
                    // returns here, before the local record is deleted.
                    if (partnerSubscriptions.Count > 1)
                    {
                        _taskManager.WriteWarning("Several subscriptions for offerId '" + currentOffer.OfferId + "' found. Subscription quantity not changed.");
                        return result;
                    }
                    MosSubscription subscription = partnerSubscriptions.FirstOrDefault();

                    // if full quota - don't touch subscriptions
                    // if user is deleted, and O365 account is left - don't touch subscriptions
                    bool needUpdateSubscriptionQuantity = !settings.FullQuotaSubscription && !(deleteUser && leaveUserInO365);

                    if (subscription != null && needUpdateSubscriptionQuantity)
                    {
                        _taskManager.Write("Updating subscription quantity, Offer: " + currentOffer.DisplayName + "/" + currentOffer.OfferId);

                        QuotaValueInfo quota = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, currentOffer.OfferId);
                        // A single-license deletion releases exactly one seat.
                        var (newSubscriptionQuantity, subscriptionStateAction) = DecreaseSubscriptionQuantityWithRetry(
                            itemId, currentOffer, mos, settings, partnerAccountId, subscription, quota.QuotaAllocatedValue, 1);

                        // wait to finish
                        var updateResult = WaitTillSubscriptionQuantityUpdated(mos, settings, currentOffer, partnerAccountId, newSubscriptionQuantity, itemId);
                        if (updateResult.IsSuccess)
                        {
                            _taskManager.Write($"Subscription quantity updated to '{newSubscriptionQuantity}', " +
                                               $"subscriptionStateAction='{subscriptionStateAction}' " +
                                               $"Offer: {currentOffer.DisplayName}/{currentOffer.OfferId}");
                        }

                        // DeleteAddOnSubscription is chosen only when the new quantity reached
                        // zero.
                        if (subscriptionStateAction == SubscriptionStateAction.DeleteAddOnSubscription)
                        {
                            // No More paid UL -> suspend UL
                            SuspendChildFullQuotaSubscriptions(currentOffer, mos, settings, itemId);
                        }
                    }

                    // The local record is deleted whether or not the wait confirmed the new
                    // quantity. The wait result is not merged into result.
                    _dataProvider.DeleteO365UserLicense(licenseId);
                    // These four calls refresh this account's identity protection settings after
                    // the license is gone.
                    _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(license.ItemId, user.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(license.ItemId, user.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(license.ItemId, user.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(license.ItemId, user.AccountId);
                    if (result.IsSuccess)
                    {
                        // On success, reports the removed license as "offerId;skuId".
                        result.AdditionalInfo = license.OfferId + ";" + license.SkuId.ToString();
                    }
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_USER_O365_LICENSE", ex);
                    _taskManager.WriteError(ex);
                }
                return result;
            }
        }

        /// <summary>
        /// Polls the partner subscription until its quantity equals targetQuantity, the
        /// subscription disappears, or 10 minutes pass. It fails only on a timeout while the
        /// subscription still exists. Otherwise it clears the pending quantity recorded for this
        /// item and offer.
        /// </summary>
        private ResultObject WaitTillSubscriptionQuantityUpdated(
               MicrosoftOnlineServicesProxy mos,
               OrganizationO365Settings settings, O365Offer offer, string partnerAccountId, int targetQuantity, int itemId)
        {
            ResultObject result = new ResultObject { IsSuccess = true };
            const int maxWaitMs = 600_000; // 10 minutes
            const int pollMaxMs = 60_000;
            _taskManager.WriteParameter("maxWaitMs", (long)maxWaitMs);

            var stopwatch = Stopwatch.StartNew();
            // The interval doubles after each sleep and is capped at 60 s. Starting at 2 s, the
            // sleeps are 2, 4, 8, 16, 32 and then 60 s each.
            int pollMs = MaxLicensePageSize; // start at 2 s

            MosSubscription subscription;
            // int.MinValue matches no real target, so no quantity is treated as reached before the
            // first read.
            int currentQuantity = int.MinValue;
            do
            {
                // Sleeps before every query, including the first, to give the partner side time to
                // apply the change.
                Thread.Sleep(pollMs);
                pollMs = Math.Min(pollMs * 2, pollMaxMs);

                MosSubscription[] subscriptions = mos.GetMosSubscriptions(settings, offer);
                subscription = GetPartnerSubscriptions(subscriptions, partnerAccountId, false).FirstOrDefault();

                if (subscription != null)
                {
                    // A subscription without auto-renew counts as zero when the target is zero, so
                    // a subscription that will lapse satisfies a zero target whatever its current
                    // quantity.
                    currentQuantity = subscription.AutoRenewEnabled || targetQuantity > 0 ? subscription.Quantity : 0;
                    if (currentQuantity != targetQuantity)
                    {
                        _taskManager.Write($"Subscription quantity: {currentQuantity}, " +
                                           $"targetQuantity: {targetQuantity}. Waiting...");
                    }
                }
            } while (stopwatch.ElapsedMilliseconds < maxWaitMs &&
                     subscription != null &&
                     currentQuantity != targetQuantity);

            // A subscription that disappeared is treated as done, which also covers an add-on
            // removed after reaching zero.
            if (subscription != null && currentQuantity != targetQuantity)
            {
                string message = $"'{subscription.FriendlyName}'/{subscription.OfferId} " +
                                 $"Subscription quantity was not updated: Partner Center reports {currentQuantity}, " +
                                 $"expected {targetQuantity}. Try again later. ";
                _taskManager.WriteWarning(message);
                result.AddError(message);
            }
            else
            {
                // Runs only when the target was reached or the subscription is gone.
                _subscriptionQuantityService.ClearPendingQuantity(itemId, offer.OfferId, targetQuantity);
            }

            return result;
        }

        private static ResultObject LicenseNotFound(int licenseId)
        {
            // The failure message tells the caller the license may already have been removed.
            var result = new ResultObject { IsSuccess = false };
            result.AddError($"License {licenseId} not found; it may already have been removed.");
            return result;
        }

        /// <summary>
        /// Deletes each child license of the given license in turn and stops at the first failure.
        /// It returns false then, with result holding that child's failed result.
        /// </summary>
        private bool DeleteChildLicenses(int itemId, O365UserLicense license, ref ResultObject result)
        {
            foreach (O365UserLicense childLicense in GetO365UserChildLicenses(itemId, license))
            {
                result = DeleteUserO365License(itemId, childLicense.Id, false, false, false, new LicenseAuditScope { BaseLicenseName = license.Name });
                if (!result.IsSuccess)
                {
                    return false;
                }
            }

            return true;
        }

        public ResultObject DeleteUserO365ExternalLicense(int itemId, int licenseId, bool leaveUserInO365 = false)
        {
            // Public entry point that passes no audit scope to the external removal path.
            return DeleteUserO365ExternalLicense(itemId, licenseId, leaveUserInO365, auditScope: null);
        }
    }
}
