/*
 * Handles changes to the service plans of a user's O365 license, selects a partner's usable
 * subscriptions, and builds per-account result items for bulk license assignment. It also removes
 * local license records whose SKUs no longer exist remotely and raises or reactivates a
 * subscription's quantity when quota allows. All methods share `_taskManager` for cancellation
 * checkpoints and logging, and reach the other controllers lazily through `.Value`. Failures are
 * reported in several ways. Some methods write into a `ResultObject` or a status code, one throws,
 * and `OperationCanceledException` is rethrown wherever it is caught explicitly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AuditLog;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Expects `actionData` as pipe-separated fields: item id, account id, offer id, one field
        /// that is never read, then any number of "guid:bool" service plan pairs. If the user has
        /// no license with that offer id, the method returns success without changing anything. Any
        /// exception other than cancellation, such as a non-numeric id, becomes `IsSuccess` false
        /// with the exception message in `ErrorCodes`.
        /// </summary>
        private ChangeO365LicenseResultObject DoChangeServicePlansAction(string actionData)
        {
            _taskManager.InterruptionPoint();
            ChangeO365LicenseResultObject changeO365LicenseResult = new ChangeO365LicenseResultObject {IsSuccess = true};

            try
            {
                // Example: "12|345|offerA|x|<guid>:true" gives item 12, account 345, offer
                // "offerA", and one plan whose `IsInUse` is true.
                string[] packs = actionData.Split('|');

                int itemId = int.Parse(packs[0]);
                int accountId = int.Parse(packs[1]);
                string offerId = packs[2];

                changeO365LicenseResult.AccountId = accountId;

                ExchangeAccount account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                changeO365LicenseResult.UserPrincipalName = account.UserPrincipalName;
                changeO365LicenseResult.DisplayName = account.DisplayName;

                List<O365UserLicense> licenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false, false);

                changeO365LicenseResult.ActionType = "Change Service plans";

                O365UserLicense license = licenses.FirstOrDefault(l => l.OfferId == offerId);
                if (license != null)
                {
                    changeO365LicenseResult.LicenseName = license.Name;
                    // A separate list taken before the loop below adds plans, so the audit log's
                    // old-value callback reports the plans as they were before this change.
                    List<O365LicenseServicePlan> oldServicePlans = new List<O365LicenseServicePlan>();
                    oldServicePlans.AddRange(license.ServicePlans);

                    // Plan pairs start at index 4, so index 3 is skipped. A pair without a colon,
                    // or with a bad Guid or bool, throws and is turned into an error result by the
                    // generic catch.
                    for (int i = 4; i < packs.Length; i++)
                    {
                        string[] servicePlanPack = packs[i].Split(':');
                        license.ServicePlans.Add(new O365LicenseServicePlan()
                        {
                            IsInUse = bool.Parse(servicePlanPack[1]),
                            ServicePlanId = new Guid(servicePlanPack[0])
                        });
                    }

                    // Only this one license is sent for update, together with the plans appended
                    // to it above.
                    ResultObject result = _microsoftOnlineServicesController.Value.UpdateUserO365Licenses(itemId, accountId, new[] { license });
                    // The audit entry is written before `result.IsSuccess` is checked, so a failed
                    // update is logged too.
                    _objectAuditLogController.Value.Log(
                        ObjectAuditLogObjectType.O365License, 
                        accountId.ToString(CultureInfo.InvariantCulture), 
                        ObjectAuditLogActionType.Modify, 
                        "Change O365 Service Plans",
                        new O365ChangeServicePlansAuditContent
                        {
                            ServicePlans = string.Join(",", license.ServicePlans.Select(x => x.ServicePlanName))
                        }, 
                        () => new O365ChangeServicePlansAuditContent 
                        { 
                            ServicePlans = string.Join(",", oldServicePlans.Select(x => x.ServicePlanName))
                        });

                    if (!result.IsSuccess)
                    {
                        // On failure, the update result's status and error codes replace the
                        // success state set at the start.
                        return GetChangeO365LicenseResultObject(changeO365LicenseResult, result);
                    }
                }

                return changeO365LicenseResult;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                changeO365LicenseResult.IsSuccess = false;
                changeO365LicenseResult.ErrorCodes.Add(ex.Message);

                return changeO365LicenseResult;
            }
        }

        /// <summary>
        /// Copies the success flag and assigns the same `ErrorCodes` list reference from the update
        /// result, then stamps local time. It is called only on the failure path, so `DateTime` is
        /// not set on successful results.
        /// </summary>
        private ChangeO365LicenseResultObject GetChangeO365LicenseResultObject(ChangeO365LicenseResultObject result, ResultObject changeResult)
        {
            result.IsSuccess = changeResult.IsSuccess;
            result.ErrorCodes = changeResult.ErrorCodes;
            result.DateTime = DateTime.Now;
            return result;
        }

        /// <summary>
        /// Keeps only subscriptions paid by the partner, then only Active or Suspended ones. When
        /// both states remain, only the Active ones are kept. Example: {Active, Suspended,
        /// Disabled} gives {Active}, and {Suspended, Disabled} gives {Suspended}.
        /// </summary>
        private List<MosSubscription> GetPartnerSubscriptions(MosSubscription[] subscriptions, string partnerAccountId, bool withLog = false)
        {
            // The Guid is parsed again for each subscription. An invalid `partnerAccountId` throws
            // `FormatException` when `ToList` runs.
            List<MosSubscription> partnerSubscriptions = subscriptions.Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
            if (withLog)
            {
                // When requested, the log lists every payer-matched subscription before the state
                // filtering below.
                foreach (MosSubscription l in partnerSubscriptions)
                {
                    _taskManager.Write($"existing partnerSubscriptions: {l.OfferId}/ {l.State}/ {l.Quantity}/ {l.Payer}/ {l.SuspensionReason}/ {l.Id}");
                }
            }

            partnerSubscriptions = partnerSubscriptions.Where(x => x.State == MosSubscriptionState.Active || x.State == MosSubscriptionState.Suspended).ToList();
            if (partnerSubscriptions.Any(s => s.State == MosSubscriptionState.Active))
            {
                if (partnerSubscriptions.Any(s => s.State == MosSubscriptionState.Suspended))
                {
                    partnerSubscriptions = partnerSubscriptions.Where(x => x.State == MosSubscriptionState.Active).ToList();
                }
            }

            return partnerSubscriptions;
        }

        /// <summary>
        /// Disables the Exchange Online plan when the org has on-premise mailboxes, unless the
        /// setting opts out. It then assigns a Teams plan if needed. A Teams failure does not stop
        /// the caller. The item is added to `itemsWithTeamsErrors` and the error is logged. This
        /// catch has no separate cancellation clause, so a cancellation here is also recorded as a
        /// Teams error.
        /// </summary>
        private void ExtraLicenseAssignFixing(
            O365UserLicense license,
            OrganizationO365Settings settings,
            Organization org,
            ICollection<BulkAssignResultItem> itemsWithTeamsErrors,
            BulkAssignResultItem validItem)
        {
            if (!settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists)
            {
                if (_microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
                {
                    _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(license, license.SkuId);
                }
            }

            try
            {
                _teamsController.Value.AssignTeamsOnlineUserPlanIfNeed(license.OfferId, license.ItemId, license.AccountId);
            }
            catch (Exception ex)
            {
                itemsWithTeamsErrors.Add(validItem);
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Returns one result item per account id, in input order. An empty `StatusCode` means no
        /// problem was found for that account. The external-subscription check runs once for the
        /// whole batch, while the service and settings lookup, location attributes and status run
        /// per account.
        /// </summary>
        private List<BulkAssignResultItem> PrepareItemsForProcessing(O365UserLicense license, int[] accountIds, bool errorAvailableQuota, ActionType actionType)
        {
            List<BulkAssignResultItem> items = new List<BulkAssignResultItem>();

            // True when the license's offer is external and the tenant's matching SKU cannot
            // absorb every account in this batch.
            bool isOnpremExchangeSubscriptionExists = CheckExternalSubscriptionExhausting(license, accountIds);

            foreach (int accountId in accountIds)
            {
                _taskManager.InterruptionPoint();
                OrganizationUser account = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, accountId);
                // Accounts not yet linked to O365 are switched to synchronization first, then
                // re-read so the fields used below reflect the sync.
                if (!account.IsO365Account)
                {
                    _office365SyncController.Value.SetUserSynchronizationWithO365WithExtras(license.ItemId, true, accountId, account);
                    account = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, accountId);
                }

                OrganizationO365Settings settings;
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, license.ItemId);
                SetAadUserLocationAttributes(license.ItemId, mos, account, settings);
                
                string statusCode = GetUserLicenseStatus(license, account, actionType);
                BulkAssignResultItem assignResultItem = new BulkAssignResultItem
                {
                    AccountId = accountId,
                    UserName = account.DisplayName,
                    UserPrincipalName = account.UserPrincipalName,
                    StatusCode = statusCode,
                    ObjectId = account.AzureObjectId
                };

                // A missing country replaces whatever status `GetUserLicenseStatus` returned. The
                // two checks below apply only while the status is still empty.
                if (string.IsNullOrEmpty(account.Country))
                {
                    assignResultItem.StatusCode = "Error.MOS_ADD_O365_LICENSE_TO_USER_COUNTRY";
                    _taskManager.WriteError($"{assignResultItem.UserName} {assignResultItem.StatusCode}");
                }

                // The quota error and then the external exhaustion error are set only if no
                // earlier status exists, so at most one of them is ever applied.
                if (string.IsNullOrEmpty(assignResultItem.StatusCode) && errorAvailableQuota)
                {
                    assignResultItem.StatusCode = "Error." + BusinessErrorCodes.GetName(-3118);
                    _taskManager.WriteError($"{assignResultItem.UserName} {assignResultItem.StatusCode}");
                }

                if (string.IsNullOrEmpty(assignResultItem.StatusCode) && isOnpremExchangeSubscriptionExists)
                {
                    assignResultItem.StatusCode = "Error." + BusinessErrorCodes.GetName(-3128);
                    _taskManager.WriteError($"{assignResultItem.UserName} {assignResultItem.StatusCode}");
                }
                items.Add(assignResultItem);
            }

            return items;
        }

        /// <summary>
        /// Example: `ActiveUnits` 10 and `ConsumedUnits` 8. Three accounts give 10 &lt; 11, which
        /// is true. Two accounts give 10 &lt; 10, which is false. Non-external offers and SKUs not
        /// found among the assigned licenses return false.
        /// </summary>
        private bool CheckExternalSubscriptionExhausting(O365UserLicense license, int[] accountIds)
        {
            bool ret = false;
            O365Offer offer = new O365Offer(license.OfferId);
            if (offer.IsExternal)
            {
                OrganizationO365Settings settings;

                MsolAccountLicense sourceSubscription = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, license.ItemId).GetAllAssignedLicenses(settings)
                    .Where(x => x.SkuId == license.SkuId)
                    .FirstOrDefault();

                if (sourceSubscription != null)
                {
                    if (sourceSubscription.ActiveUnits < sourceSubscription.ConsumedUnits + accountIds.Length)
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        private Organization GetOrganization(int itemId)
        {
            Organization organization = _organizationController.Value.GetOrganization(itemId);

            if (organization == null)
            {
                // Callers of this overload get an exception for a missing organization, while the
                // overload below reports it through a `ResultObject`.
                throw new NullReferenceException(OrganizationNotFound);
            }

            return organization;
        }

        /// <summary>
        /// Returns false and leaves `org` null when the organization is missing, after marking
        /// `result` failed, adding an `ItemNotFoundException` error and logging it.
        /// </summary>
        private bool GetOrganization(ResultObject result, out Organization org, int itemId)
        {
            org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                result.IsSuccess = false;
                result.AddError("", new ItemNotFoundException(OrganizationNotFound));
                _taskManager.WriteError(OrganizationNotFound);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only warns on exhaustion and still returns the quota, so the caller decides whether to
        /// fail the offer group.
        /// </summary>
        private QuotaValueInfo GetOfferQuotaForLicenseAction(O365UserLicense license, string licenseOfferId)
        {
            QuotaValueInfo offerQuota = _microsoftOnlineServicesController.Value.GetOfferQuota(license.ItemId, licenseOfferId);
            if (offerQuota.QuotaExhausted)
            {
                _taskManager.WriteWarning(
                    $"Quota for offer '{licenseOfferId}' is exhausted " +
                    $"({offerQuota.QuotaUsedValue}/{offerQuota.QuotaAllocatedValue} used). " +
                    "This offer group will be failed; other offers in this run are unaffected.");
            }
            return offerQuota;
        }

        /// <summary>
        /// Assigns Teams plans only for non-external remote licenses whose SKU has no local record.
        /// Nothing is assigned when `selectedUser` is null. With an empty local list, `TrueForAll`
        /// is true, so every non-external remote license qualifies. Errors are collected in
        /// `result` and the loop continues, while cancellation propagates.
        /// </summary>
        private void AssignTeamsOnlineUserPlanIfNeed(UserInfo selectedUser, O365UserLicense[] remoteLicenses, List<O365UserLicense> localLicenses, ResultObject result)
        {
            foreach (O365UserLicense remoteLicense in remoteLicenses)
            {
                _taskManager.InterruptionPoint();
                if (selectedUser != null && !remoteLicense.IsExternal && localLicenses.TrueForAll(l => l.SkuId != remoteLicense.SkuId))
                {
                    try
                    {
                        _teamsController.Value.AssignTeamsOnlineUserPlanIfNeed(remoteLicense.OfferId, remoteLicense.ItemId, remoteLicense.AccountId);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        result.AddError(ex.Message, ex);
                        _taskManager.WriteError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes local records whose SKU is absent remotely. For duplicated SKUs, it deletes
        /// extra local records until their number matches the remote count. Only the data store
        /// changes, not `localLicenses`, so `localCount` stays fixed and already-deleted records
        /// are subtracted through `removedChildLicenses`.
        /// </summary>
        private void RemoveLocalLicensesThatDeletedRemotely(List<O365UserLicense> localLicenses, O365UserLicense[] remoteLicenses, ResultObject result, OrganizationUser user)
        {
            List<Guid> removedChildLicenses = new List<Guid>();
            foreach (O365UserLicense localLicense in localLicenses)
            {
                _taskManager.InterruptionPoint();
                if (remoteLicenses.All(remoteLicense => remoteLicense.SkuId != localLicense.SkuId))
                {
                    _dataProvider.DeleteO365UserLicense(localLicense.Id);
                    result.InfoMessages.Add($"'{user.UserPrincipalName}'. License '{localLicense.Name}' is removed");
                    continue;
                }

                int remoteCount = remoteLicenses.Count(license => license.SkuId == localLicense.SkuId);
                int localCount = localLicenses.Count(license => license.SkuId == localLicense.SkuId);
                int removedCount = removedChildLicenses.Count(d => d == localLicense.SkuId);
                // Example: three local records of SKU A and one remote. The first gives 1 < 3 − 0
                // and is deleted. The second gives 1 < 3 − 1 and is deleted. The third gives 1 < 3
                // − 2, which is false, so it is kept.
                if (remoteCount < (localCount - removedCount))
                {
                    _dataProvider.DeleteO365UserLicense(localLicense.Id);
                    removedChildLicenses.Add(localLicense.SkuId);
                    result.InfoMessages.Add($"'{user.UserPrincipalName}'. License '{localLicense.Name}' is removed");
                }
            }
        }

        /// <summary>
        /// Does nothing for indirect partners, a missing quota or an exhausted quota. Otherwise it
        /// works on the offer's subscription under a lock keyed by item id and offer id.
        /// </summary>
        private void UpdateSubscriptionQuantityIfNeed(O365UserLicense license, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings)
        {
            if (_microsoftOnlineServicesController.Value.IsIndirectPartner())
            {
                return;
            }

            string licenseOfferId = license.OfferId;

            QuotaValueInfo quota = _microsoftOnlineServicesController.Value.GetOfferQuota(license.ItemId, licenseOfferId);
            if (quota == null)
            {
                return;
            }

            if (quota.QuotaExhausted)
            {
                return;
            }

            O365Offer offer = _microsoftOnlineServicesController.Value.GetO365Offer(licenseOfferId, false);

            // The subscription read and any quantity write both happen inside this callback, so
            // the decision uses state read within the same locked call.
            _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(license.ItemId, offer.OfferId, () =>
            {
                MosSubscription[] subscriptions = mos.GetMosSubscriptions(settings, offer).Where(x => x.State == MosSubscriptionState.Active || x.State == MosSubscriptionState.Suspended).ToArray();
                // The quantity is changed only when exactly one Active or Suspended subscription
                // exists. None or several leave everything unchanged.
                if (subscriptions.Length == 0 || subscriptions.Length > 1)
                {
                    return;
                }

                MosSubscription subscription = subscriptions[0];
                // A suspended subscription is reactivated at its current quantity, and no increase
                // is attempted in the same run.
                if (subscription.State == MosSubscriptionState.Suspended)
                {
                    _taskManager.Write("Removing suspension");
                    SetSubscriptionQuantity(mos, settings, license.ItemId, offer, subscription, subscription.QuantityOrigin, SubscriptionStateAction.Reactivate, quota.QuotaAllocatedValue);
                    _taskManager.Write("Suspension removed");
                    return;
                }

                // True when the subscription's quantity does not exceed the units already used.
                // Example: quantity 5, used 5 gives 5 < 6.
                if (subscription.QuantityOrigin < quota.QuotaUsedValue + 1)
                {
                    var statistics = GetO365LicenseStatistics(license.ItemId, false, false);
                    var subStats = statistics.Items.Where(s => s.Id == subscription.Id.ToString()).ToArray();
                    int partnerSum = subStats.Sum(s => s.Assigned);
                    int maxSum = subStats.Sum(s => s.TotalPartner);
                    // Adds exactly one unit, and only when the assigned count in the statistics
                    // rows for this subscription is greater than their `TotalPartner` sum.
                    // Example: 6 assigned against 5 sets the quantity to 6.
                    if (partnerSum > maxSum)
                    {
                        SetSubscriptionQuantity(mos, settings, license.ItemId, offer, subscription, subscription.QuantityOrigin + 1, SubscriptionStateAction.None, quota.QuotaAllocatedValue);
                    }    
                }
            });
        }

        /// <summary>
        /// Case-insensitive substring match on two error texts. A null exception gives an empty
        /// message and so returns false.
        /// </summary>
        internal static bool IsLicenseAlreadyGone(Exception e)
        {
            string message = e?.Message ?? string.Empty;
            return message.Contains("User does not have a corresponding license", StringComparison.InvariantCultureIgnoreCase)
                || message.Contains("does not correspond to a valid company License", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Reads the account's licenses fresh from the online service, with the account taken from
        /// `license`, then picks the child licenses of `license` from prerequisite offers.
        /// </summary>
        private IEnumerable<O365UserLicense> GetO365UserChildLicenses(int itemId, O365UserLicense license)
        {
            List<O365UserLicense> remoteLicenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, license.AccountId, false, false);

            return this.GetChildLicensesFromPrerequisiteOffers(license, remoteLicenses);
        }
    }
}
