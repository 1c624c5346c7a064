/*
 * Keeps Microsoft Online Services subscriptions in line with an organization's quotas, and reads
 * or writes a user's O365 licenses and roles. Most task methods follow the same path: open a task
 * on _taskManager, load the organization and its O365 settings, get a
 * MicrosoftOnlineServicesProxy, keep only the subscriptions whose Payer matches the partner
 * account id, then resize, activate, deactivate or create subscriptions. Software-offer changes
 * run inside _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock, keyed by item id
 * and offer id. Reactivating fully deactivated subscriptions is done as Activate, a pause of
 * EntraAccessGroupAddDelayMs, then EnableRenew.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Syncs non-Software subscriptions to the allocated quota. When every partner subscription
        /// is deactivated, it reactivates them only if the quota is positive. Otherwise it resizes
        /// only when some subscription's Quantity differs from the quota. A zero quota in that case
        /// deactivates instead of renewing.
        /// </summary>
        private void ChangeQuantityForOnlineServicesSubscriptions(List<MosSubscription> partnerSubscriptions, int quotaAllocatedValue, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings, O365Offer offer)
        {
            // All returns true on an empty list, so when there are no partner subscriptions this
            // branch is taken, and with a positive quota it calls Activate.
            if (partnerSubscriptions.All(Office365LicensesController.IsSubscriptionDeactivated))
            {
                if (quotaAllocatedValue > 0)
                {
                    mos.UpdateOfferSubscriptionsQuantity(settings, offer, quotaAllocatedValue, SubscriptionStateAction.Activate);
                    // Thread.Sleep blocks the calling thread for EntraAccessGroupAddDelayMs
                    // milliseconds between the Activate call and the EnableRenew call.
                    global::System.Threading.Thread.Sleep(EntraAccessGroupAddDelayMs);
                    mos.UpdateOfferSubscriptionsQuantity(settings, offer, quotaAllocatedValue, SubscriptionStateAction.EnableRenew);
                }
            }
            else if (partnerSubscriptions.Exists(s => s.Quantity != quotaAllocatedValue))
            {
                // Example: quota 0 with a live subscription sends quantity 0 with Deactivate.
                // Quota 5 with a subscription at 3 sends quantity 5 with EnableRenew.
                var subscriptionState = quotaAllocatedValue == 0 ? SubscriptionStateAction.Deactivate : SubscriptionStateAction.EnableRenew;
                _taskManager.Write($"Fixing subscription quantity of '{offer.DisplayName}/{offer.OfferId}' to {quotaAllocatedValue}");
                mos.UpdateOfferSubscriptionsQuantity(settings, offer, quotaAllocatedValue, subscriptionState);
            }
        }

        /// <summary>
        /// Syncs Software subscriptions by adding new ones rather than resizing. A zero quota
        /// deactivates and stops. Otherwise fully deactivated subscriptions are woken first. A new
        /// subscription is then created for the shortfall between the quota and the summed
        /// QuantityOrigin. A quota below the current total is left as is.
        /// </summary>
        private void ChangeQuantityForSoftwareSubscriptions(List<MosSubscription> partnerSubscriptions, int quotaAllocatedValue, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings, O365Offer offer, int itemId)
        {
            // Zero is the only quota that reduces anything here. The method returns at once, so no
            // wake-up or top-up follows.
            if (quotaAllocatedValue == 0)
            {
                _taskManager.Write($"Disabling subscription '{offer.DisplayName}/{offer.OfferId}'");
                mos.UpdateOfferSubscriptionsQuantity(settings, offer, quotaAllocatedValue, SubscriptionStateAction.Deactivate);
                return;
            }
            // Wake a fully-deactivated Software subscription before resizing.
            if (partnerSubscriptions.All(Office365LicensesController.IsSubscriptionDeactivated) && quotaAllocatedValue > 0)
            {
                mos.UpdateOfferSubscriptionsQuantity(settings, offer, quotaAllocatedValue, SubscriptionStateAction.Activate);
                global::System.Threading.Thread.Sleep(EntraAccessGroupAddDelayMs);
            }
            // Top up by the delta (target - currently subscribed) with a new subscription.
            // Skipped when the subscribed quantity already reaches the target.
            var activeSubscribed = partnerSubscriptions.Sum(s => s.QuantityOrigin);
            // Example: QuantityOrigin values 3 and 2 sum to 5. A quota of 8 creates a subscription
            // for 3. A quota of 4 or 5 creates nothing.
            if (quotaAllocatedValue > activeSubscribed)
            {
                // Passes both the delta, which is the quantity to order, and the full target
                // quota.
                _subscriptionQuantityService.CreateSubscription(mos, settings, itemId, offer.OfferId, offer, quotaAllocatedValue - activeSubscribed, quotaAllocatedValue);
            }
        }

        /// <summary>
        /// For offers that are not AlwaysFullQuota and not Software, sets each partner subscription
        /// to the quota's used value, not its allocated value. Offers with no quota, or an
        /// allocated value of 0, are not touched. A failure on one offer is swallowed, so the loop
        /// goes on to the next offer.
        /// </summary>
        public ResultObject UnsetFullQuotaSubscriptionsExecute(int itemId)
        {
        
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "UNSET_FULL_QUOTA_SUBSCRIPTIONS"))
            {
                try
                {
                    var azurePolicyParameters = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);
                    // In-direct partners get a successful result and no subscription changes.
                    if (azurePolicyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
                    {
                        _taskManager.Write("Task is disabled for In-direct CS Partners");
                        return result;
                    }
                    Organization organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }                    

                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    // Software offers are left out here; they are handled by the per-offer
                    // Software task methods below.
                    O365Offer[] o365OffersNotOnFullQuota = GetO365Offers()
                        .Where(o => !o.AlwaysFullQuota && !o.UnitType.EqualsCI(SoftwareProductType))
                        .ToArray();
                    var serviceId = GetMosServiceId(organization.PackageId);

                    var mosUtil = GetMicrosoftOnlineServices(serviceId, itemId);
                    var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);

                    // map of "offer id" to "quota value" which must be set for the subscription
                    var tenantOffers = new Dictionary<string, int>();
                    OrganizationStatisticsSelectively organizationStatisticsSelectively = _organizationController.Value.OrganizationStatisticsSelectively(itemId, false, true, false);

                    foreach (var offerId in o365OffersNotOnFullQuota.Select(o => o.OfferId))
                    {
                        QuotaValueInfo quota = GetOfferQuota(organizationStatisticsSelectively, offerId);
                        // The dictionary stores QuotaUsedValue, which can be 0 even when the
                        // allocation is non-zero. Add throws on a repeated offer id, and the outer
                        // catch turns that into a task error.
                        if (quota != null && quota.QuotaAllocatedValue != 0)
                        {
                            tenantOffers.Add(offerId, quota.QuotaUsedValue);
                        }
                    }

                    // sync mos subscription
                    foreach (var tenantOffer in tenantOffers)
                    {
                        _taskManager.WriteParameter("OfferId", tenantOffer.Key);
                        var offer = GetO365Offer(tenantOffer.Key, false);
                        // new Guid(partnerAccountId) is parsed for each subscription. A malformed
                        // id throws here, before the inner try, so it aborts the whole task rather
                        // than skipping one offer.
                        var partnerSubscriptions = mosUtil.GetMosSubscriptions(settings, offer)
                            .Where(x => x.Payer == new Guid(partnerAccountId))
                            .ToList();

                        // exit if something wrong happens during task
                        _taskManager.InterruptionPoint();

                        // Everything inside this try is best-effort per offer. Exceptions are
                        // dropped and the next offer is processed.
                        try
                        {
                            // With nothing used, any active subscription is first set to quantity
                            // 1 with EnableRenew, then after the pause set to 0 with Deactivate.
                            if (tenantOffer.Value == 0)
                            {
                                if (partnerSubscriptions.Any(x => x.State == MosSubscriptionState.Active))
                                {
                                    mosUtil.UpdateOfferSubscriptionsQuantity(settings, offer, 1, SubscriptionStateAction.EnableRenew);
                                    global::System.Threading.Thread.Sleep(EntraAccessGroupAddDelayMs);
                                    mosUtil.UpdateOfferSubscriptionsQuantity(settings, offer, 0, SubscriptionStateAction.Deactivate);
                                }

                            }
                            else if (partnerSubscriptions.All(Office365LicensesController.IsSubscriptionDeactivated))
                            {
                                // Every subscription is deactivated, or none exists, but seats are
                                // in use. Activate and then EnableRenew at the used count, with
                                // the pause between them.
                                mosUtil.UpdateOfferSubscriptionsQuantity(settings, offer, tenantOffer.Value, SubscriptionStateAction.Activate);
                                global::System.Threading.Thread.Sleep(EntraAccessGroupAddDelayMs);
                                mosUtil.UpdateOfferSubscriptionsQuantity(settings, offer, tenantOffer.Value, SubscriptionStateAction.EnableRenew);
                            }
                            else if (partnerSubscriptions.Any(x => x.Quantity != tenantOffer.Value))
                            {
                                // Resizes only when some subscription differs from the used count,
                                // so an already matching offer makes no remote call.
                                mosUtil.UpdateOfferSubscriptionsQuantity(settings, offer, tenantOffer.Value, SubscriptionStateAction.EnableRenew);
                            }

                        }
                        catch (Exception)
                        {
                            // ignore Any save errors from Microsoft We will catch it next sync
                        }
                        
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation propagates unchanged and is not recorded on the result.
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_UNSET_FULL_QUOTA_SUBSCRIPTIONS", ex);
                    // The error is recorded on the result, but the exception returned by
                    // WriteError is thrown, so callers see the exception rather than the result.
                    throw _taskManager.WriteError(ex);
                }
                return result;
            }
        }

        /// <summary>
        /// Activates a Software offer at the allocated quota. It checks that the offer is Software
        /// and that quota is allocated. Then, under the subscription lock, it either creates the
        /// first partner subscription or tops up the existing ones through
        /// ChangeQuantityForSoftwareSubscriptions.
        /// </summary>
        public ResultObject ActivateSoftwareSubscriptionExecute(int itemId, string offerId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "ACTIVATE_SOFTWARE_SUBSCRIPTION"))
            {
                try
                {
                    Organization organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    O365Offer offer = GetO365Offer(offerId, false);
                    // A missing offer or a non-Software offer is a BusinessErrorException. The
                    // catch below rethrows it unchanged, so it is never wrapped by WriteError.
                    if (offer == null || !offer.UnitType.EqualsCI(SoftwareProductType))
                    {
                        throw new BusinessErrorException(new[]
                        {
                            new BusinessError { Code = "ActivateSoftwareSubscription", Message = $"'{offerId}' is not a Software offer." }
                        });
                    }

                    QuotaValueInfo quota = GetOfferQuota(itemId, offerId);
                    // A missing quota counts as 0 and is rejected. Because of this,
                    // ChangeQuantityForSoftwareSubscriptions is always reached with a positive
                    // quota and its zero-quota deactivate branch is never taken from here.
                    var quotaAllocatedValue = quota?.QuotaAllocatedValue ?? 0;
                    if (quotaAllocatedValue <= 0)
                    {
                        throw new BusinessErrorException(new[]
                        {
                            new BusinessError { Code = "ActivateSoftwareSubscription", Message = $"There is no quota allocated for offer '{offerId}' - nothing to activate." }
                        });
                    }

                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    // Uses the item-only overload of GetMicrosoftOnlineServices, not the
                    // service-id overload used by the sync and license methods.
                    var mos = GetMicrosoftOnlineServices(itemId);
                    var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);

                    // The read of current subscriptions and the write that follows run together
                    // inside the lock for this item and offer.
                    _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(itemId, offer.OfferId, () =>
                    {
                        // Only the subscriptions paid by the partner account are considered.
                        var partnerSubscriptions = mos.GetMosSubscriptions(settings, offer)
                            .Where(x => x.Payer == new Guid(partnerAccountId))
                            .ToList();

                        // With no partner subscription yet, the delta and the target are both the
                        // full quota. Example: a quota of 10 orders 10.
                        if (partnerSubscriptions.Count == 0)
                        {
                            // First activation: create the subscription with the allocated quota.
                            _taskManager.Write($"CreatMosOrder for '{itemId}', {offer.DisplayNameExtra}, {quotaAllocatedValue}");
                            _subscriptionQuantityService.CreateSubscription(mos, settings, itemId, offer.OfferId, offer, quotaAllocatedValue, quotaAllocatedValue);
                            _taskManager.Write($"CreatMosOrder for '{itemId}' finished");
                        }
                        else
                        {
                            // Subscription already exists - sync its quantity (bring it up/down to quota).
                            _taskManager.Write($"ChangeQuantityForSoftwareSubscriptions (if need) for '{itemId}', {offer.DisplayNameExtra}, {quotaAllocatedValue}");
                            ChangeQuantityForSoftwareSubscriptions(partnerSubscriptions, quotaAllocatedValue, mos, settings, offer, itemId);
                            _taskManager.Write($"ChangeQuantityForSoftwareSubscriptions for '{itemId}' finished");
                        }
                    });
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (BusinessErrorException)
                {
                    // Business errors skip AddError and WriteError so their codes reach the caller
                    // as thrown.
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_ACTIVATE_SOFTWARE_SUBSCRIPTION", ex);
                    throw _taskManager.WriteError(ex);
                }
                return result;
            }
        }

        /// <summary>
        /// Deactivates one Software subscription, addressed by subscriptionId. offerId is only used
        /// to check that the offer is Software and to choose the lock key.
        /// </summary>
        public ResultObject CancelSoftwareSubscriptionExecute(int itemId, string offerId, Guid subscriptionId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "CANCEL_SOFTWARE_SUBSCRIPTION"))
            {
                try
                {
                    if (_organizationController.Value.GetOrganization(itemId) == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }
                    O365Offer offer = GetO365Offer(offerId, false);
                    if (offer == null || !offer.UnitType.EqualsCI(SoftwareProductType))
                    {
                        throw new BusinessErrorException(new[]
                        {
                            new BusinessError { Code = "CancelSoftwareSubscription", Message = $"'{offerId}' is not a Software offer." }
                        });
                    }
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mos = GetMicrosoftOnlineServices(itemId);

                    // Uses the same item and offer lock key as the activate path.
                    _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(itemId, offer.OfferId, () =>
                    {
                        _taskManager.WriteParameter("SubscriptionId", subscriptionId.ToString());
                        mos.UpdateSoftwareSubscriptionStatus(settings, subscriptionId, SubscriptionStateAction.Deactivate);
                    });
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (BusinessErrorException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_CANCEL_SOFTWARE_SUBSCRIPTION", ex);
                    throw _taskManager.WriteError(ex);
                }
                return result;
            }
        }

        // Re-enables a cancelled recurring Software subscription without resizing it.
        public ResultObject EnableAutoRenewSoftwareSubscriptionExecute(int itemId, string offerId, Guid subscriptionId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "ENABLE_AUTORENEW_SOFTWARE_SUBSCRIPTION"))
            {
                try
                {
                    if (_organizationController.Value.GetOrganization(itemId) == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }
                    O365Offer offer = GetO365Offer(offerId, false);
                    if (offer == null || !offer.UnitType.EqualsCI(SoftwareProductType))
                    {
                        throw new BusinessErrorException(new[]
                        {
                            new BusinessError { Code = "EnableAutoRenewSoftwareSubscription", Message = $"'{offerId}' is not a Software offer." }
                        });
                    }
                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mos = GetMicrosoftOnlineServices(itemId);

                    // Changes only the renew state of the given subscription id. No quantity is
                    // sent, so the subscription's size is unchanged.
                    _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(itemId, offer.OfferId, () =>
                    {
                        _taskManager.WriteParameter("SubscriptionId", subscriptionId.ToString());
                        mos.UpdateSoftwareSubscriptionStatus(settings, subscriptionId, SubscriptionStateAction.EnableRenew);
                    });
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (BusinessErrorException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_ENABLE_AUTORENEW_SOFTWARE_SUBSCRIPTION", ex);
                    throw _taskManager.WriteError(ex);
                }
                return result;
            }
        }

        /// <summary>
        /// Reads a user's licenses from the service and fills in blank names. Such a name becomes
        /// the offer's DisplayName, or "" if the offer has none, or the offer id when the offer is
        /// unknown. A missing organization yields an empty array rather than an error.
        /// </summary>
        public O365UserLicense[] GetUserO365Licenses(int itemId, string userPrincipalName, string azureObjectId)
        {
            try
            {
                Organization organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    return Array.Empty<O365UserLicense>();
                }

                OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var serviceId = GetMosServiceId(organization.PackageId);
                var mosUtil = GetMicrosoftOnlineServices(serviceId, itemId);
                var userLicenses = mosUtil.GetUserO365LicensesExtra(userPrincipalName, azureObjectId, o365Settings);
                // Only entries with a null or empty Name are looked up, and they are renamed in
                // place before the collection is returned.
                foreach (var license in userLicenses.Where(license => string.IsNullOrEmpty(license.Name)))
                {
                    O365Offer offer = GetO365Offer(license.OfferId, false);
                    license.Name = offer != null ? offer.DisplayName ?? "" : license.OfferId;
                }
                return userLicenses;
            }
            catch(Exception ex)
            {
                // A task is opened only on failure, to log the error, and then the original
                // exception is rethrown.
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_USER_O365_LICENSES"))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies each known offer's OfferUrl onto the caller's license objects, then pushes the
        /// licenses' service plans for the account's principal name and object id. Failures other
        /// than cancellation are added to the result and returned, not thrown.
        /// </summary>
        public ResultObject UpdateUserO365Licenses(int itemId, int accountId, IEnumerable<O365UserLicense> licenses)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_USER_O365_LICENSES"))
            {
                try
                {
                    Organization organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    // An array argument is used as is; any other sequence is enumerated once into
                    // an array. A null sequence throws here, and the general catch records it.
                    var listLicenses = licenses as O365UserLicense[] ?? licenses.ToArray();

                    foreach (var license in listLicenses)
                    {
                        // Checks for cancellation once per license, before each offer lookup.
                        _taskManager.InterruptionPoint();
                        var offer = GetO365Offer(license.OfferId, false);
                        if (offer != null)
                        {
                            license.OfferUrl = offer.OfferUrl;
                        }
                    }

                    // GetAccount returns the user account, despite the variable name org; its
                    // UserPrincipalName and AzureObjectId identify the user in the call below.
                    var org = GetAccount(itemId, accountId);
                    var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var serviceId = GetMosServiceId(organization.PackageId);

                    var mosUtil = GetMicrosoftOnlineServices(serviceId, itemId);
                    
                    mosUtil.UpdateUserLicensesServicePlans(org.UserPrincipalName, org.AzureObjectId, organizationO365Settings, listLicenses);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_USER_O365_LICENSES", ex);
                    // Unlike the other task methods, the exception is not rethrown.
                    // UpdateUserO365LicensesServicePlans relies on result.IsSuccess to decide
                    // whether to audit.
                    _taskManager.WriteError(ex);
                }
                return result;
            }
        }

        // Same write as UpdateUserO365Licenses, plus an audit entry of the licenses whose service plans were updated for the account.
        public ResultObject UpdateUserO365LicensesServicePlans(int itemId, int accountId, IEnumerable<O365UserLicense> licenses)
        {
            ResultObject result = UpdateUserO365Licenses(itemId, accountId, licenses);
            if (result.IsSuccess)
            {
                // The licenses sequence is enumerated again here. It may carry the OfferUrl values
                // set during the update.
                AuditServicePlansUpdated(accountId, licenses);
            }
            return result;
        }

        // Best-effort: records the changed licenses; an offer with no friendly name falls back to the offer id.
        private void AuditServicePlansUpdated(int accountId, IEnumerable<O365UserLicense> licenses)
        {
            try
            {
                // A null sequence becomes empty. Each name falls back from Name, to the offer's
                // DisplayName, to the raw OfferId, and is wrapped in single quotes.
                string[] licenseNames = (licenses ?? Enumerable.Empty<O365UserLicense>())
                    .Select(l => !string.IsNullOrEmpty(l.Name) ? l.Name : (GetO365Offer(l.OfferId, false)?.DisplayName ?? l.OfferId))
                    .Select(n => "'" + n + "'")
                    .ToArray();
                if (licenseNames.Length == 0)
                {
                    return;
                }
                // Example: licenses A and B give "Service plans of licenses 'A', 'B' updated".
                // Only A gives "Service plans of license 'A' updated".
                string message = licenseNames.Length == 1
                    ? "Service plans of license " + licenseNames[0] + " updated"
                    : "Service plans of licenses " + string.Join(", ", licenseNames) + " updated";
                // The account id is written with the invariant culture so the audit key does not
                // depend on the server locale.
                _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.OrganizationUser, accountId.ToString(CultureInfo.InvariantCulture), ObjectAuditLogActionType.Update, message);
            }
            catch (Exception ex)
            {
                // A failure while writing the warning is also swallowed, so this method never
                // throws.
                try { _taskManager.WriteWarning(ex, "Unable to write the service plan change to the user's audit log"); }
                catch { }
            }
        }

        /// <summary>
        /// Sets a user's O365 roles in the service, then stores them locally. A missing
        /// organization throws ItemNotFoundException, and every error, cancellation included, goes
        /// through WriteError and is thrown.
        /// </summary>
        public void SetUserO365Roles(int itemId, int accountId, O365UserRoles roles)		
		{
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SET_USER_O365_ROLES"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        throw new ItemNotFoundException("Organization not found");
                    }

                    var account = GetAccount(itemId, accountId);
                    var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var serviceId = GetMosServiceId(org.PackageId);

                    var mosUtil = GetMicrosoftOnlineServices(serviceId, itemId);

                    mosUtil.SetO365UserRoles(organizationO365Settings, account.UserPrincipalName, account.AzureObjectId, roles);

                    // The local store is updated only after the remote call returns. If the remote
                    // call throws, the stored roles stay unchanged.
                    _dataProvider.SetO365UserRoles(accountId, itemId, roles);
                    // Assigning the Global admin role to the account sends a notification; other roles send none.
                    if (roles == O365UserRoles.GlobalAdmin)
                    {
                        // The check is exact equality, so a roles value other than exactly
                        // GlobalAdmin sends no notification.
                        SendAssignGlobalAdminNotification(itemId, account, DateTimeOffset.Now, null);
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }
    }
}
