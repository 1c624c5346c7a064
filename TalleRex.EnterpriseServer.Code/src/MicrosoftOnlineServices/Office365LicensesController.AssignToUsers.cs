/*
 * Adds or swaps Office 365 licenses for a batch of organization accounts and keeps the partner's
 * subscription seat quantities in step with the organization's quota. Both bulk entry points build
 * one result item per account and reject the batch if CheckFailCasesWithLicenses finds partner
 * seats outside the organization's own records. They then raise the subscription quantity through
 * IncreaseSubscriptionQuantityWithLock and assign or change the licenses. Failed accounts keep an
 * "Error."-prefixed status code in the returned items. The add path then undoes seats for failed
 * users, and the change path lowers the old offer's quantity.
 * RepairPossibleInconsistentOfFullQuota realigns active subscription quantities with a full
 * quota's allocation.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;

#endregion

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Returns result, created as successful when null. The error
        /// DETECTED_MISSED_USERS_WITH_PARTNER_LICENSE is added when all partner seats are counted
        /// as assigned but the organization holds fewer licenses of the offer than the partner
        /// total. Add-ons are never checked. Only the first active subscription in
        /// partnerSubscriptions is considered; with none active, result comes back unchanged.
        /// </summary>
        public ResultObject CheckFailCasesWithLicenses(O365UserLicense license, Organization org,
            List<MosSubscription> partnerSubscriptions,
            ResultObject result)
        {
            if (result == null)
                result = new ResultObject
                {
                    IsSuccess = true
                };

            if (license.IsAddon)
                return result;

            var subscription = partnerSubscriptions.FirstOrDefault(s => s.State == MosSubscriptionState.Active);
            if (subscription != null)
            {
                var partnerSubscriptionLicenses =
                    GetO365LicenseStatistics(license.ItemId, false, false)
                        .Items
                        .Where(s => s.Id.EqualsCI(subscription.Id.ToString()))
                        .ToArray();

                // Both sums cover every statistics row whose Id matches the subscription id,
                // compared case-insensitively as text.
                var assignedLicensesCount = partnerSubscriptionLicenses.Sum(s => s.Assigned);
                var partnerSubscriptionLicensesTotalCount = partnerSubscriptionLicenses.Sum(s => s.TotalPartner);

                var licenses = _microsoftOnlineServicesController.Value
                    .GetOrganizationO365Licenses(org.Id)
                    .Where(l => license.OfferId.EqualsCI(l.OfferId))
                    .ToList();
                // Example: TotalPartner 10, Assigned 10, but only 8 organization licenses match
                // the offer. Since 8 < 10 and 10 == 10, the error is recorded. If Assigned were 9,
                // nothing would be recorded.
                if (licenses.Count < partnerSubscriptionLicensesTotalCount &&
                    assignedLicensesCount == partnerSubscriptionLicensesTotalCount)
                {
                    const string message = "DETECTED_MISSED_USERS_WITH_PARTNER_LICENSE";
                    _taskManager.WriteWarning(message);
                    result.AddError(message, null);
                }
            }

            return result;
        }

        /// <summary>
        /// True when a subscription is not active or will not renew automatically; either condition
        /// alone is enough.
        /// </summary>
        public static bool IsSubscriptionDeactivated(MosSubscription x)
        {
            return x.State != MosSubscriptionState.Active || !x.AutoRenewEnabled;
        }

        /// <summary>
        /// For a full-quota organization, makes the summed QuantityOrigin of active subscriptions
        /// equal quota.QuotaAllocatedValue. Nothing changes when the quota is not full, the list is
        /// empty, no subscription is active, or the current user's partner type is Mpn.
        /// </summary>
        public void RepairPossibleInconsistentOfFullQuota(MicrosoftOnlineServicesProxy mos,
           bool isFullQuota, QuotaValueInfo quota,
           OrganizationO365Settings settings,
           List<MosSubscription> subscriptions, O365Offer offer,
           int itemId, string partnerAccountId, bool delayRequired = true)
        {
            ArgumentNullException.ThrowIfNull(quota, nameof(quota));
            ArgumentNullException.ThrowIfNull(subscriptions, nameof(subscriptions));
            ArgumentNullException.ThrowIfNull(mos, nameof(mos));

            if (!isFullQuota)
                return;

            if (!subscriptions.Any())
                return;

            if (subscriptions.TrueForAll(x => x.State != MosSubscriptionState.Active))
                return;

            var azurePolicyParameters = new AzurePolicyParameters(_securityContext.User.EffectiveUserId,
                _userController.Value);
            if (azurePolicyParameters.PartnerType == CloudSolutionPartnerType.Mpn)
                return;

            // This check uses the caller's subscription list. The lock body re-reads the partner's
            // subscriptions, so the difference actually applied comes from current quantities.
            if (subscriptions.Where(s => s.State 
                                         == MosSubscriptionState.Active).Sum(s => s.QuantityOrigin)
                                         != quota.QuotaAllocatedValue)
            {
                _taskManager.Write("Repair Inconsistent Of Full Quota");
                _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(itemId, offer.OfferId, () =>
                {
                    var activeSubscriptions = GetPartnerSubscriptions(mos.GetMosSubscriptions(settings, offer),
                            partnerAccountId, false)
                        .Where(s => s.State == MosSubscriptionState.Active)
                        .ToList();

                    var diff = quota.QuotaAllocatedValue - activeSubscriptions.Sum(s => s.QuantityOrigin);

                    if (diff == 0 || activeSubscriptions.Count == 0)
                        return;

                    // A shortfall goes entirely to the first active subscription: allocated 10
                    // with active [4, 3] gives diff 3, and the first becomes 7.
                    if (diff > 0)
                    {
                        var subscription = activeSubscriptions[0];
                        SetSubscriptionQuantity(mos, settings, itemId, offer, subscription,
                            subscription.QuantityOrigin + diff,
                            SubscriptionStateAction.None, quota.QuotaAllocatedValue);
                    }
                    else
                    {
                        // An excess is taken from subscriptions in order, and each keeps at least
                        // 1. Example: allocated 3 with active [2, 4] gives diff -3. Since 2 is not
                        // above 3, the first becomes 1 and diff becomes -2. Then 4 is above 2, so
                        // the second becomes 2 and the loop stops at a total of 3.
                        foreach (var subscription in activeSubscriptions)
                        {
                            if (subscription.QuantityOrigin > -diff)
                            {
                                SetSubscriptionQuantity(mos, settings, itemId, offer, subscription,
                                    subscription.QuantityOrigin + diff,
                                    SubscriptionStateAction.None, quota.QuotaAllocatedValue);
                                break;
                            }

                            SetSubscriptionQuantity(mos, settings, itemId, offer, subscription, 1,
                                SubscriptionStateAction.None, quota.QuotaAllocatedValue);
                            // Counts the seats just removed (QuantityOrigin - 1), so later
                            // subscriptions give up only what remains.
                            diff += subscription.QuantityOrigin - 1;
                        }
                    }
                });

                // Blocks the calling thread for 5 seconds after an update unless the caller passes
                // delayRequired as false.
                if (delayRequired)
                    Thread.Sleep(5000);
                _taskManager.Write("Subscription licenses quantity updated");
            }
        }

        /// <summary>
        /// Assigns the license to each account and returns one result item per prepared account; an
        /// empty StatusCode means the account went through. External offers go to
        /// AddO365ExternalLicenseToUsers before any quota or subscription work.
        /// </summary>
        public BulkAssignResultItem[] AddO365LicenseToUsers(O365UserLicense license, int[] accountIds)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_LICENSE_TO_USERS"))
            {
                _taskManager.Write(JsonConvert.SerializeObject(license, Formatting.Indented));
                ArgumentNullException.ThrowIfNull(license, nameof(license));
                ArgumentNullException.ThrowIfNull(accountIds, nameof(accountIds));
                
                // Fix offerId if it contains another license.
                var licenseType = license.OfferId.Split('|');
                // With "A|B" only "B" is kept, so a combined id is handled as a plain add of the
                // second offer.
                if (licenseType.Length > 1)
                {
                    license.OfferId = licenseType[1];
                }

                var offerId = license.OfferId;
                if (new O365Offer(offerId).IsExternal)
                    return AddO365ExternalLicenseToUsers(license, accountIds);
                var licenseOffer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);
                license.Name = licenseOffer.DisplayName;

                var quota = GetOfferQuotaForLicenseAction(license, offerId);

                // True when the quota has no ceiling or the request overruns it. For example,
                // allocated 10, used 8 and 3 accounts gives 10 < 11. The flag is passed on to
                // PrepareItemsForProcessing.
                var offerHasNoSeatsCeiling = OfferHasNoSeatCeiling(quota) ||
                                             quota.QuotaAllocatedValue < quota.QuotaUsedValue + accountIds.Length;

                var items = PrepareItemsForProcessing(license, accountIds, offerHasNoSeatsCeiling,
                    ActionType.License);

                var itemsWithoutError = items.Where(x => string.IsNullOrEmpty(x.StatusCode)).ToList();
                // When every account was rejected during preparation, neither the service nor the
                // subscriptions are touched.
                if (itemsWithoutError.Count == 0)
                    return items.ToArray();

                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings,
                    license.ItemId);

                var org = GetOrganization(license.ItemId);

                // Location attributes are set for each id in accountIds before the subscription
                // check and quantity increase.
                foreach (var accountId in accountIds)
                {
                    var account = _organizationController.Value.GetAccount(license.ItemId, accountId, false);
                    SetAadUserLocationAttributes(license.ItemId, mos, account, settings);
                }

                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);
                // Only subscriptions paid by the organization's partner account count, so
                // partnerAccountId must parse as a Guid.
                var organizationSubscriptions = mos.GetMosSubscriptions(settings, licenseOffer)
                    .Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
                var checkResult = CheckFailCasesWithLicenses(license, org, organizationSubscriptions, null);
                // A failed check marks each still-valid item with the first error code, e.g.
                // "Error.DETECTED_MISSED_USERS_WITH_PARTNER_LICENSE", and assigns nothing.
                if (!checkResult.IsSuccess)
                {
                    foreach (var item in itemsWithoutError)
                        item.StatusCode = "Error." + checkResult.ErrorCodes[0];
                    return items.ToArray();
                }

                // Seats are requested only for accounts that passed preparation.
                var pendingIncrease = itemsWithoutError.Count;
                _taskManager.Write($"Subscription Quantity Updating: {licenseOffer} +{pendingIncrease}");

                var (failureReason, quantityUpdateResult) = IncreaseSubscriptionQuantityWithLock(mos, quota,
                    pendingIncrease, partnerAccountId, settings,
                    licenseOffer, license.ItemId);

                if (!string.IsNullOrEmpty(failureReason))
                {
                    // A failed increase overwrites the status of every item, including items
                    // already rejected during preparation.
                    foreach (var item in items)
                        item.StatusCode = "Error." + failureReason;
                    return items.ToArray();
                }

                // Used only for the log line; it counts every pending seat as consumed.
                var consumedQuantity = quota.QuotaUsedValue + pendingIncrease;
                if (quantityUpdateResult.IsSuccess)
                    _taskManager.Write($"Subscription Quantity Updated to {consumedQuantity}: {licenseOffer}");

                var notAssignedItems = AssignLicenseToUsers(license, itemsWithoutError, mos, settings, licenseOffer, items, org);

                if (notAssignedItems.Count == 0)
                    return items.ToArray();

                // Failure codes are copied back to the returned items by matching
                // UserPrincipalName.
                foreach (var item in notAssignedItems)
                {
                    items.First(x => x.UserPrincipalName == item.UserPrincipalName).StatusCode = item.StatusCode;
                }

                // Under full-quota settings, a base (non add-on) license keeps the raised quantity
                // even for users who were not assigned.
                if (settings.FullQuotaSubscription && !license.IsAddon)
                    return items.ToArray();

                // The undo re-reads subscriptions inside the per-offer lock, so seats for
                // unassigned users are taken back from current quantities.
                _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(license.ItemId, licenseOffer.OfferId, ()  =>
                {
                    var subscriptions = mos.GetMosSubscriptions(settings, licenseOffer);

                    UndoSubscriptionQuantityForUsersWithFailLicensesAssignment(
                        subscriptions, partnerAccountId,
                        mos, settings, notAssignedItems, quota.QuotaAllocatedValue,
                        license.ItemId, licenseOffer);
                });

                return items.ToArray();
            }
        }

        /// <summary>
        /// Replaces one offer with another for each account. OfferId must hold two ids joined by
        /// '|' with the old offer first, so "A|B" removes A and adds B. Without a '|', index [1]
        /// throws. After parsing, OfferId and Name describe the offer being added.
        /// </summary>
        BulkAssignResultItem[] ChangeO365LicenseToUsers(O365UserLicense licenseToChange, int[] accountIds)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CHANGE_LICENSE_TO_USERS"))
            {
                _taskManager.Write(JsonConvert.SerializeObject(licenseToChange, Formatting.Indented));

                ArgumentNullException.ThrowIfNull(licenseToChange, nameof(licenseToChange));
                ArgumentNullException.ThrowIfNull(accountIds, nameof(accountIds));

                var licenseToRemove = licenseToChange.OfferId.Split('|')[0];
                var licenseToAdd = licenseToChange.OfferId.Split('|')[1];
                var offerToAdd = _microsoftOnlineServicesController.Value.GetO365Offer(licenseToAdd, false);
                var offerToRemove = _microsoftOnlineServicesController.Value.GetO365Offer(licenseToRemove, false);
                licenseToChange.OfferId = licenseToAdd;
                licenseToChange.Name = offerToAdd.DisplayName;

                // The quota, ceiling flag and partner check all concern the offer being added.
                var quota = GetOfferQuotaForLicenseAction(licenseToChange, licenseToAdd);

                var offerHasNoSeatsCeiling = OfferHasNoSeatCeiling(quota) ||
                                             quota.QuotaAllocatedValue < quota.QuotaUsedValue + accountIds.Length;

                var items = PrepareItemsForProcessing(licenseToChange, accountIds, offerHasNoSeatsCeiling,
                    ActionType.Change);

                var itemsWithoutError = items.Where(x => string.IsNullOrEmpty(x.StatusCode)).ToList();

                if (itemsWithoutError.Count == 0)
                    return items.ToArray();

                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings,
                    licenseToChange.ItemId);

                var org = GetOrganization(licenseToChange.ItemId);
                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);
                var organizationSubscriptionsToAdd = mos.GetMosSubscriptions(settings, offerToAdd)
                    .Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
                var checkResult = CheckFailCasesWithLicenses(licenseToChange, org, organizationSubscriptionsToAdd, null);
                if (!checkResult.IsSuccess)
                {
                    foreach (var item in itemsWithoutError)
                        item.StatusCode = "Error." + checkResult.ErrorCodes[0];
                    return items.ToArray();
                }

                // Seats are raised only for a non-external added offer. If the increase fails,
                // only still-valid items are marked and no license is changed.
                if (!offerToAdd.IsExternal)
                {
                    _taskManager.Write($"Subscription Quantity Updating: {offerToAdd} +{itemsWithoutError.Count}");

                    var (failureReason, quantityUpdateResult) = IncreaseSubscriptionQuantityWithLock(mos, quota,
                        itemsWithoutError.Count, partnerAccountId,
                        settings,
                        offerToAdd, licenseToChange.ItemId);

                    if (!string.IsNullOrEmpty(failureReason))
                    {
                        _taskManager.WriteError("Subscription quantity increase failed; skipping license change: " +
                                                failureReason);
                        foreach (var item in itemsWithoutError)
                            item.StatusCode = "Error." + failureReason;
                        return items.ToArray();
                    }

                    var consumedQuantity = quota.QuotaUsedValue + itemsWithoutError.Count;
                    if (quantityUpdateResult.IsSuccess)
                        _taskManager.Write($"Subscription Quantity Updated to {consumedQuantity}: {offerToAdd}");
                }

                // Receives every item, not only the ones that passed preparation.
                var failedLicenseChangeItems = ChangeLicenseForUsers(licenseToChange, offerToAdd, offerToRemove, items,
                    mos, settings, org);

                if (failedLicenseChangeItems.Count > 0)
                {
                    foreach (var item in failedLicenseChangeItems)
                    {
                        items.First(x => x.UserPrincipalName == item.UserPrincipalName).StatusCode = item.StatusCode;
                    }
                }

                // The removed offer's subscriptions are lowered only when it is not external,
                // using that offer's quota as read after the license change.
                if (!offerToRemove.IsExternal)
                {
                    _taskManager.Write("Decreasing subscription quantity");

                    var subscriptions = mos.GetMosSubscriptions(settings, offerToRemove)
                        .Where(x => x.Payer == new Guid(partnerAccountId)).ToList();

                    var quotaAfterLicenseChanged =
                        _microsoftOnlineServicesController.Value.GetOfferQuota(licenseToChange.ItemId, offerToRemove.OfferId);
                    DecreaseSubscriptionQuantityIfNeed(subscriptions, settings, offerToRemove, items, mos,
                        partnerAccountId, quotaAfterLicenseChanged.QuotaAllocatedValue,
                        licenseToChange.ItemId);
                }

                return items.ToArray();
            }
        }
    }
}
