/*
 * Handles changes to a customer's ecommerce subscriptions: price overrides, updates, deletion,
 * cancellation with or without Azure removal, reactivation, refunds, payments, balance adjustments
 * and price quotes. Most public methods that act on a customer first call IsEcommerceCustomer,
 * then demand a narrower permission, and only then delegate to _ecommerceDataProvider. The
 * cancellation paths share GetOrganizationsWithActiveAzure, which resolves the subscription's
 * space (following an add-on to its parent) and keeps only organizations with active Azure
 * subscriptions. CaptureSpaceStatus and WriteSpaceStatusChange take a before and after snapshot of
 * the space status inside a task, and AuditSpaceStatusChange wraps them around a change. Update
 * and reactivation queue AddChargeTask only after the provider has stored the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using TalleRex.Base.Access;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;
using NodaTime;
using ProductReadAccess = TalleRex.EnterpriseServer.Code.Common.SecurityContext.ProductReadAccess;



namespace TalleRex.EnterpriseServer.Code.Ecommerce;

public partial class EcommerceController : IEcommerceController
{
    /// <summary>
    /// Pass-through to the data provider with no permission check of its own.
    /// </summary>
    public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId)
    {
        return _ecommerceDataProvider.GetPackageAddonPrivateDomainsQuantity(packageAddonId);
    }

    public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType)
    {
        return _ecommerceDataProvider.GetOverriddenPriceValue(userId, subscriptionId, valueType);
    }

    /// <summary>
    /// Reads the whole override record for a user and subscription, unlike GetOverriddenPriceValue,
    /// which reads one value type.
    /// </summary>
    public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
    {
        return _ecommerceDataProvider.GetOverriddenPrice(userId, subscriptionId);
    }

    /// <summary>
    /// The price may be null and is passed to the provider unchanged, along with the security
    /// context.
    /// </summary>
    public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
    {
        // Uses the same Edit-level check that callers can query beforehand through
        // AllowChangeOverriddenPrice.
        if (!AllowChangeOverriddenPrice())
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        _ecommerceDataProvider.SetOverriddenPriceValue(userId, subscriptionId, price, valueType, _securityContext);
    }

    /// <summary>
    /// Needs Edit access on the client pricing permission; View access alone returns false.
    /// </summary>
    public bool AllowChangeOverriddenPrice()
    {
        return _securityContext.HasPeerPerm(PeerPerm.PRICING_FOR_CLIENTS, RoleAccessType.Edit);
    }

    /// <summary>
    /// Unlike the pricing check above, View access on the space add-on permission is enough here.
    /// </summary>
    public bool AllowAttachSpaceAddon()
    {
        return _securityContext.HasPeerPerm(PeerPerm.ATTACH_SPACE_ADDON, RoleAccessType.View);
    }

    /// <summary>
    /// The caller's object is partly trusted: structural links are overwritten from the stored
    /// record, the payment profile and price plan are validated only when they differ from the
    /// stored values, and then the provider stores the result.
    /// </summary>
    public void UpdateEcSubscription(Subscription subscription, int? quantity)
    {
        if (!IsEcommerceCustomer(subscription.UserId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // An unknown subscription id produces the same permission error as a foreign one, so the
        // caller cannot tell the two cases apart.
        var org = _ecommerceDataProvider.GetEcSubscription(subscription.UserId, subscription.Id)
                  ?? throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        // ParentId, PackageId and PackageAddonId always come from the stored record, so an update
        // cannot move a subscription to another parent, space or add-on.
        subscription.ParentId = org.ParentId;
        subscription.PackageId = org.PackageId;
        subscription.PackageAddonId = org.PackageAddonId;

        // The check runs only when the profile actually changes to a non-null id; a profile that
        // is not found for this customer is rejected. Setting it to null is not checked here.
        if (subscription.PaymentProfileId != org.PaymentProfileId
            && subscription.PaymentProfileId != null
            && _ecommerceDataProvider.GetCustomerPaymentProfile(subscription.UserId,
                    (int)subscription.PaymentProfileId) == null)
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // Changing the price plan is more critical than other subscription settings
        if (subscription.PriceId != org.PriceId)
        {
            var userOrDistributor = new EcommerceUser(_securityContext, _userController, _dataProvider,
                _apiEnviromentHelper, _serverController,
                subscription.UserId).Owner;
            // Passes when the current user is the customer's owner (the customer or the
            // distributor returned by EcommerceUser) or an admin; a null owner fails unless the
            // caller is an admin.
            if ((userOrDistributor == null || _securityContext.User.UserId != userOrDistributor.UserId) && !IsAdmin())
            {
                throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
            }

            var price = _ecommerceDataProvider.GetProductPrice(subscription.PriceId);
            // The new price must exist, and the caller needs at least some read access to the plan
            // it belongs to.
            if (price == null || _securityContext.GetProductReadAccess(price.PlanId) == ProductReadAccess.None)
            {
                throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
            }
        }

        // For add-ons the private-domain quantity of the stored add-on is passed; for other
        // subscriptions it is null. PackageAddonId here is the stored value copied above.
        _ecommerceDataProvider.UpdateSubscription(this, subscription, quantity,
            !subscription.IsAddon() ? null : _ecommerceDataProvider.GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId!.Value),
            GetActivePackageStatus(subscription.UserId),
            IsSameBillingDates(subscription.UserId));
        // Runs only after the update is stored; any exception above skips queuing the charge.
        AddChargeTask(true, true);
    }

    /// <summary>
    /// Deletion requires the caller to be exactly the customer's owner; unlike a price change,
    /// admin rights do not bypass this check.
    /// </summary>
    public void DeleteEcSubscription(int userId, int id)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        var ownerEcUser = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper,
            _serverController, userId);
        if (_securityContext.User.UserId != ownerEcUser.Owner.UserId)
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // The task log carries who asked for the deletion and, when the record exists, its price
        // and links, written before the record is removed.
        using (_taskManager.StartTask("ECOMMERCE", "DeleteEcSubscription", id))
        {
            _taskManager.Write($"DeleteEcSubscription (subscriptionId: {id}, customerUserId: {userId}) " +
                               $"requested by userId {_securityContext.User.UserId} " +
                               $"({_securityContext.User.Identity?.Name}), " +
                               $"effectiveUserId {_securityContext.User.EffectiveUserId}");

            var sub = _ecommerceDataProvider.GetEcSubscription(userId, id);
            if (sub is not null)
            {
                _taskManager.Write(
                    $"DeleteEcSubscription (subscriptionId: {id}): priceId {sub.PriceId}, " +
                    $"parentId {sub.ParentId?.ToString() ?? "none"}, " +
                    $"packageId {sub.PackageId?.ToString() ?? "none"}, " +
                    $"packageAddonId {sub.PackageAddonId?.ToString() ?? "none"}");
            }

            // Domains tied to the subscription are handled first, while the subscription record
            // still exists, and the subscription is removed afterwards.
            _domainRegistrarController.Value.DeleteBySubscriptionId(id);
            _ecommerceDataProvider.DeleteSubscription(userId, id, GetInactivePackageStatus(userId));
        }
    }

    /// <summary>
    /// Balance is the sum of all the subscription's transactions, with the whole flag fixed to
    /// true.
    /// </summary>
    public decimal GetSubscriptionBalance(int userId, int id)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        return _ecommerceDataProvider.GetTransactionsSum(userId, id, true);
    }

    public decimal GetSubscriptionRevenue(int userId, int id, bool whole)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // Revenue sums only Charge transactions; the caller's whole flag is passed through.
        return _ecommerceDataProvider.GetTransactionsSum(userId, id, whole,
            null, EsTransactionType.Charge);
    }

    /// <summary>
    /// A plain cancellation without Azure removal; immediatly takes precedence over atEndOfPeriod
    /// in ApplyCancellation.
    /// </summary>
    public void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // the plain cancellation must never leave an Azure subscription behind, so it is refused
        // while the organization still owns an active one
        if (atEndOfPeriod || immediatly)
        {
            ThrowIfOrganizationHasActiveAzure(userId, id);
        }

        AuditSpaceStatusChange("CancelEcSubscription", userId, id,
            () => ApplyCancellation(userId, id, atEndOfPeriod, immediatly));
    }

    /// <summary>
    /// Collects the live Azure entitlements of every organization that still has active Azure;
    /// returns an empty array when the subscription or its space is not found.
    /// </summary>
    public LiveAzureEntitlement[] GetLiveAzureForSubscription(int userId, int id)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        var result = new List<LiveAzureEntitlement>();
        foreach (var org in GetOrganizationsWithActiveAzure(userId, id))
        {
            result.AddRange(_azureSubscriptionsController.Value.GetLiveAzureEntitlements(org.Id));
        }

        return result.ToArray();
    }

    /// <summary>
    /// Cancels the Azure entitlements of each affected organization first, cancels the subscription
    /// only if the outcomes allow it, and then schedules the Azure plan suspensions.
    /// </summary>
    public void CancelEcSubscriptionWithAzureRemoval(int userId, int id, bool atEndOfPeriod, bool immediatly)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // Needs Manage access on Azure subscriptions on top of the customer check.
        if (!_securityContext.HasPeerPerm(PeerPerm.AZURE_SUBSCRIPTIONS, RoleAccessType.Manage))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        AzureRemovalRules.EnsureCancellationRequested(atEndOfPeriod, immediatly);

        using (_taskManager.StartTask("ECOMMERCE", "CANCEL_SUBSCRIPTION_WITH_AZURE_REMOVAL",
                   $"subscription {id}, customer {userId}", id))
        {
            try
            {
                var outcomes = new List<AzureEntitlementsCancelResult>();
                var organizations = new List<Organization>();
                // Any failure while looking up or cancelling entitlements becomes a single
                // CANCEL_FAILED business error. The subscription is then left uncancelled even if
                // some organizations were already processed.
                try
                {
                    organizations = GetOrganizationsWithActiveAzure(userId, id);
                    foreach (var org in organizations)
                    {
                        _taskManager.Write($"Cancelling Azure subscriptions of organization '{org.Name}' " +
                                           $"(ItemId: {org.Id})");
                        outcomes.Add(_azureSubscriptionsController.Value.CancelLiveAzureEntitlements(org.Id));
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Could not cancel the Azure subscriptions of the customer");
                    throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_AZURE_ENTITLEMENT_CANCEL_FAILED);
                }

                // AzureRemovalRules decides from the collected outcomes whether the subscription
                // may be cancelled; otherwise the failure text is logged and carried in the error.
                if (!AzureRemovalRules.MayCancelEcSubscription(outcomes))
                {
                    var failure = AzureRemovalRules.BuildFailureMessage(outcomes);
                    _taskManager.WriteError(failure);
                    throw BusinessErrorCodes.Exception(
                        BusinessErrorCodes.ERROR_AZURE_ENTITLEMENT_CANCEL_INCOMPLETE, failure);
                }

                // The snapshot is taken by hand because this method already opened its own task;
                // AuditSpaceStatusChange would start a second one.
                var statusBefore = CaptureSpaceStatus(userId, id);
                ApplyCancellation(userId, id, atEndOfPeriod, immediatly);
                WriteSpaceStatusChange("CancelEcSubscriptionWithAzureRemoval", userId, id, statusBefore);

                // Suspensions are scheduled for the same organizations captured before the
                // entitlements were cancelled, and only after the subscription cancellation has
                // been applied.
                foreach (var org in organizations)
                {
                    ScheduleAzurePlanSuspension(org);
                }
            }
            catch (BusinessErrorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex, "Cancelling the subscription with Azure removal failed");
            }
        }
    }

    // Queues the suspension of the plan the Azure subscriptions were capped at; the task waits until
    // the cancelled subscriptions are no longer active and reports its outcome by mail. Scheduling
    // must never block the cancellation itself, so a failure is recorded rather than rethrown
    private void ScheduleAzurePlanSuspension(Organization organization)
    {
        try
        {
            // Return codes: 0 is reported as a suspension already marked as waiting, a negative
            // value as not scheduled, and a positive value is treated as success with nothing
            // logged.
            var taskRc = _azureSubscriptionsController.Value.RunSuspendAzurePlanAfterCancelTask(organization.Id);
            if (taskRc == 0)
            {
                _taskManager.WriteWarning(
                    $"The Azure plan suspension for organization '{organization.Name}' " +
                    $"(ItemId: {organization.Id}) was not scheduled: one is already marked as waiting. " +
                    "If no such task is running, clear SuspendingAzurePlanAfterCancelInProgress in the " +
                    "organization's settings. Suspend the Azure plan in Partner Center once its subscriptions " +
                    "are inactive; no result e-mail will be sent for it.");
            }
            else if (taskRc < 0)
            {
                _taskManager.WriteWarning(
                    $"The Azure plan suspension for organization '{organization.Name}' " +
                    $"(ItemId: {organization.Id}) could not be scheduled (code {taskRc}). " +
                    "Suspend the Azure plan in Partner Center once its subscriptions are inactive; no result " +
                    "e-mail will be sent for it.");
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Could not schedule the Azure plan suspension for organization " +
                                       $"'{organization.Name}' (ItemId: {organization.Id}). " +
                                       "Suspend the Azure plan in Partner Center once its subscriptions are " +
                                       "inactive; no result e-mail will be sent for it.");
        }
    }

    // Runs the change inside one task so every cancellation entry point leaves the
    // same audit trail; a failure is written to the task before being rethrown
    private void AuditSpaceStatusChange(string taskName, int userId, int subscriptionId, Action change)
    {
        // The before snapshot is taken inside the task and before the change, so it reflects the
        // state the change started from.
        using (_taskManager.StartTask("ECOMMERCE", taskName, subscriptionId))
        {
            var before = CaptureSpaceStatus(userId, subscriptionId);
            try
            {
                // On failure the error is logged and rethrown with its original stack, and no
                // status change is written; on success the after snapshot is compared with before.
                change();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex,
                    $"{taskName} failed (subscriptionId: {subscriptionId}, customerUserId: {userId})");
                throw;
            }

            WriteSpaceStatusChange(taskName, userId, subscriptionId, before);
        }
    }

    /// <summary>
    /// Returns the package ids and space status of the subscription; when the subscription is not
    /// found both ids are null and the provider gets a null subscription.
    /// </summary>
    private (int? PackageId, int? PackageAddonId, int? SpaceStatus) CaptureSpaceStatus(int userId, int subscriptionId)
    {
        var sub = _ecommerceDataProvider.GetEcSubscription(userId, subscriptionId);
        return (sub?.PackageId, sub?.PackageAddonId,
            _ecommerceDataProvider.GetSubscriptionSpaceStatus(sub));
    }

    private void WriteSpaceStatusChange(string what, int userId, int subscriptionId,
        (int? PackageId, int? PackageAddonId, int? SpaceStatus) before)
    {
        // The after snapshot reads the subscription again, so a deleted record shows as none.
        var after = CaptureSpaceStatus(userId, subscriptionId);
        // The kind of space is taken from the before snapshot: a non-null PackageAddonId means an
        // add-on.
        var spaceKind = before.PackageAddonId != null ? "add-on" : "hosting space";

        _taskManager.WriteParameter("SubscriptionId", subscriptionId);
        _taskManager.WriteParameter("CustomerUserId", userId);
        _taskManager.WriteParameter("PackageId", before.PackageId?.ToString() ?? "none");
        _taskManager.WriteParameter("PackageAddonId", before.PackageAddonId?.ToString() ?? "none");
        _taskManager.WriteParameter("StatusBefore", before.SpaceStatus?.ToString() ?? "none");
        _taskManager.WriteParameter("StatusAfter", after.SpaceStatus?.ToString() ?? "none");

        // With 1 before and 2 after for an add-on this gives "add-on status 1 -> 2"; with 1 before
        // and 1 after it gives "hosting space status unchanged (1)" for a hosting space.
        var statusTransition = before.SpaceStatus != after.SpaceStatus
            ? $"{spaceKind} status {before.SpaceStatus?.ToString() ?? "none"} -> {after.SpaceStatus?.ToString() ?? "none"}"
            : $"{spaceKind} status unchanged ({after.SpaceStatus?.ToString() ?? "none"})";
        _taskManager.Write($"{what} (subscriptionId: {subscriptionId}, customerUserId: {userId}): " +
                           $"{statusTransition} (1 Active, 2 Suspended, 3 Cancelled); " +
                           "the customer account status is not changed by this operation");
    }

    // within-contract cancellation defers the suspension to the end of the period; immediate
    // cancellation goes through the usual provider route
    private void ApplyCancellation(int userId, int id, bool atEndOfPeriod, bool immediatly)
    {
        // Immediate cancellation goes through SubscriptionSetCanceled with the inactive package
        // status. Otherwise the flag is stored as given, so false removes a pending end-of-period
        // cancellation.
        if (immediatly)
        {
            _ecommerceDataProvider.SubscriptionSetCanceled(this, _domainRegistrarController.Value,
                userId, id, false, GetInactivePackageStatus(userId));
        }
        else
        {
            _ecommerceDataProvider.SetSubscriptionCancelAtEndOfPeriod(userId, id, atEndOfPeriod);
        }
    }

    // Whether Partner Center still considers any of the organizations capped by this subscription
    // active
    public bool HasActiveAzureForSubscription(int userId, int id)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        try
        {
            // Also returns false when the subscription or its space cannot be resolved, since the
            // list is then empty.
            return GetOrganizationsWithActiveAzure(userId, id).Count > 0;
        }
        catch (Exception ex)
        {
            // fail safe: accruing Azure charges must not be cancelled away because the state
            // could not be read
            _taskManager.WriteError(ex);
            return true;
        }
    }

    // Cancelling a capped subscription must refuse while one of the organizations is still active:
    // cancelling does not degrade the organization, so the Azure subscription would keep accruing
    // charges that are then no longer invoiced
    private void ThrowIfOrganizationHasActiveAzure(int userId, int subscriptionId)
    {
        List<Organization> organizations;
        try
        {
            organizations = GetOrganizationsWithActiveAzure(userId, subscriptionId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_AZURE_ENTITLEMENT_CANCEL_FAILED);
        }

        if (organizations.Count > 0)
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_SUBSCRIPTION_HAS_ACTIVE_AZURE);
        }
    }

    /// <summary>
    /// Writes one warning for each organization that still has active Azure; a failure of the
    /// lookup itself becomes a warning with the exception message and is never thrown.
    /// </summary>
    private void WarnIfCancellingWithActiveAzure(Subscription subscription)
    {
        // a check failure must not block the cancellation itself
        try
        {
            foreach (var org in GetOrganizationsWithActiveAzure(subscription.UserId, subscription.Id))
            {
                _taskManager.WriteWarning(
                    $"Subscription {subscription.Id} (UserId: {subscription.UserId}) was cancelled " +
                    $"at end of period while organization '{org.Name}' " +
                    $"(ItemId: {org.Id}) still has an active Azure subscription. " +
                    "Its consumption will keep accruing and will no longer be invoiced.");
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning(
                $"Could not check Azure state for subscription {subscription.Id} " +
                $"(UserId: {subscription.UserId}) before cancelling: {ex.Message}");
        }
    }

    // Organizations of a subscription whose Partner Center state is Active, following the add-on's
    // ParentId to the parent subscription's space
    private List<Organization> GetOrganizationsWithActiveAzure(int userId, int subscriptionId)
    {
        var result = new List<Organization>();

        var subscription = _ecommerceDataProvider.GetEcSubscription(userId, subscriptionId);
        if (subscription is null)
        {
            return result;
        }

        // Own PackageId first; an add-on without one uses its parent's. For example, PackageId
        // null and ParentId 10 looks up subscription 10 of the same user and takes its PackageId.
        // Only one level is followed.
        var packageId = subscription.PackageId
                        ?? (subscription.ParentId == null
                            ? null
                            : _ecommerceDataProvider.GetEcSubscription(userId, subscription.ParentId.Value)?.PackageId);

        if (packageId is null)
        {
            return result;
        }

        // Each organization of the space is kept only if the Azure controller reports active
        // subscriptions for it.
        foreach (var org in _organizationController.Value.GetOrganizations(packageId.Value, false))
        {
            if (_azureSubscriptionsController.Value.HasActiveAzureSubscriptions(org.Id))
            {
                result.Add(org);
            }
        }

        return result;
    }

    /// <summary>
    /// Checks the payment profile and price plan like UpdateEcSubscription, aligns an add-on's
    /// billing date with its parent, and then reactivates inside an audited task.
    /// </summary>
    public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity,
        DateTime nextBillingAt)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        var subscription = _ecommerceDataProvider.GetEcSubscription(userId, id)
                           ?? throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);

        // The profile is always given here; it is looked up only when it differs from the stored
        // one, and it must belong to the customer.
        if (paymentProfileId != subscription.PaymentProfileId
            && _ecommerceDataProvider.GetCustomerPaymentProfile(userId, paymentProfileId) == null)
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // Changing the price plan is more critical than other subscription settings
        if (priceId != subscription.PriceId)
        {
            var userOrDistributor = new EcommerceUser(_securityContext, _userController, _dataProvider,
                _apiEnviromentHelper, _serverController,
                userId).Owner;
            if ((userOrDistributor == null || _securityContext.User.UserId != userOrDistributor.UserId) && !IsAdmin())
            {
                throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
            }

            var price = _ecommerceDataProvider.GetProductPrice(priceId);
            if (price == null || _securityContext.GetProductReadAccess(price.PlanId) == ProductReadAccess.None)
            {
                throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
            }
        }

        // When the customer uses the same billing dates, an add-on takes the parent's
        // NextBillingAt and the date passed by the caller is ignored.
        if (subscription.IsAddon() && IsSameBillingDates(subscription.UserId))
        {
            nextBillingAt = _ecommerceDataProvider
                .GetEcSubscription(subscription.UserId, subscription.ParentId!.Value).NextBillingAt;
        }

        var customerUserId = userId;
        var subscriptionId = id;
        // Reactivation runs inside AuditSpaceStatusChange so the status before and after is
        // logged; the charge task is queued only if it succeeds.
        AuditSpaceStatusChange("ReactivateEcSubscription", customerUserId, subscriptionId, () =>
            _ecommerceDataProvider.ReactivateEcSubscription(customerUserId, subscriptionId,
                priceId, paymentProfileId, quantity,
                nextBillingAt,
                GetActivePackageStatus(customerUserId)));
        AddChargeTask(true, true);
    }

    /// <summary>
    /// Needs the refund permission. Without a payment profile the refund is recorded through the
    /// offline payment path; with one it is created as a Refund transaction.
    /// </summary>
    public void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount,
        string? comment)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        DemandBillingAuthority(PeerPerm.MAKE_REFUNDS);
        if (paymentProfileId == null)
        {
            // The amount goes to the provider as given, whereas
            // ProcessEcSubscriptionOfflinePayment negates it: a refund of 50 passes 50, while
            // recording a payment of 50 passes -50.
            _ecommerceDataProvider.ProcessEcSubscriptionOfflinePayment(this, userId, id, paymentProfileId, amount,
                new List<EcInvoicePayments>(), comment, null, EsTransactionType.OfflinePayment, null, false);
            return;
        }

        // With a profile, the refund goes through CreateTransaction as a refund carrying the
        // positive amount.
        CreateTransaction(new EsTransaction
        {
            UserId = userId,
            SubscriptionId = id,
            Amount = amount,
            PaymentProfileId = paymentProfileId,
            TransactionType = EsTransactionType.Refund,
            Comment = comment
        });
    }

    /// <summary>
    /// Records a payment against a subscription; the provider gets the amount negated, so 100
    /// becomes -100.
    /// </summary>
    public void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount,
        List<EcInvoicePayments> invoiceAmount, string? comment, int[]? attachmentId, EsTransactionType transactionType,
        string? checkNumber, bool offlineMode)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        // The permission to record payments is demanded only for payments without a profile or in
        // offline mode; a profile payment in online mode needs only the customer check.
        if (paymentProfileId == null | offlineMode)
        {
            DemandBillingAuthority(PeerPerm.RECORD_PAYMENTS);
        }

        _ecommerceDataProvider.ProcessEcSubscriptionOfflinePayment(this, userId, id, paymentProfileId, -amount,
            invoiceAmount, comment, attachmentId, transactionType, checkNumber, offlineMode);
    }

    /// <summary>
    /// Needs the journal permission; the amount goes to the provider with its sign unchanged.
    /// </summary>
    public void AdjustSubscriptionBalance(int userId, int id, decimal amount, string? comment, int[]? attachmentId)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        DemandBillingAuthority(PeerPerm.MANAGE_JOURNALS);
        _ecommerceDataProvider.AdjustSubscriptionBalance(userId, id, amount, comment, attachmentId);
    }

    /// <summary>
    /// Brings every non-archived parent subscription of the customer to a zero balance with one
    /// adjustment each; only the ids returned by the provider are visited.
    /// </summary>
    public void WriteOffUserBalance(int userId, string? comment)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        DemandBillingAuthority(PeerPerm.MANAGE_JOURNALS);
        foreach (var subscriptionId in _ecommerceDataProvider.GetNonArchivedParentSubscriptionIds(userId))
        {
            var balance =
                _ecommerceDataProvider.GetTransactionsSum(userId, subscriptionId, true);
            // Zero balances are skipped. A balance of 120.50 is adjusted by -120.50, and a balance
            // of -30 by 30.
            if (balance != decimal.Zero)
            {
                _ecommerceDataProvider.AdjustSubscriptionBalance(userId, subscriptionId, -balance, comment, null);
            }
        }
    }

    /// <summary>
    /// Builds the order items for a new subscription and its add-ons from the provider, then prices
    /// them with tax for the given address.
    /// </summary>
    public TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId,
        ProductOverriddenPrice? overridenPrice, EcAddonInfo[]? addons, int? subscriptionId,
        TaxJarAddress? customerAddress)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        var items = _ecommerceDataProvider.GetNewSubscriptionPriceItems(userId, planId, priceId, overridenPrice, addons,
            subscriptionId);
        return GetTaxForOrder(userId, items.ToArray(), customerAddress);
    }

    /// <summary>
    /// Like GetNewSubscriptionPrice, but the surcharge items also depend on the start date, the
    /// space, the active package status and an optional parent subscription.
    /// </summary>
    public TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId,
        ProductOverriddenPrice? overridenPrice, DateTime startBillingAt, int packageId, EcAddonInfo[]? addons,
        int? parentSubscriptionId, TaxJarAddress? customerAddress)
    {
        if (!IsEcommerceCustomer(userId))
        {
            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_ECOMMERCE_USER_HASNT_PERMISSION);
        }

        var items = _ecommerceDataProvider.GetNewSubscriptionSurchargeItems(userId, planId, priceId, overridenPrice,
            startBillingAt, packageId, addons,
            GetActivePackageStatus(userId), parentSubscriptionId);
        return GetTaxForOrder(userId, items.ToArray(), customerAddress);
    }
}
