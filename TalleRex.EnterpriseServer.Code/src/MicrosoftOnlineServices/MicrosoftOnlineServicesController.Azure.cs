/*
 * Azure side of a Microsoft Online Services organization, keyed by item id: read-only tenant
 * reports, and the Azure halves of Suspend and Activate. Each method first resolves the proxy and
 * the stored Office 365 settings through GetMicrosoftOnlineService. Suspend runs
 * DisableAzureSubscriptionsForSuspend, which records each entitlement before cancelling it, then
 * SuspendAzurePlans retries the plans until a deadline. Activate runs ResumeAzurePlan, which reads
 * the stored Azure settings and the suspend record to find the entitlements Suspend disabled, then
 * ReactivateAzureSubscriptions re-enables them and removes settled ids from that record. Those two
 * stores are the state shared between Suspend and Activate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController
{
    /// <summary>
    /// Without an AzurePlanId in the settings the proxy is never asked, and a null answer from the
    /// proxy is also turned into an empty array, so callers get no nulls.
    /// </summary>
    public AzureAppServiceItem[] GetTenantAppServices(int itemId)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        return o365Settings.OrganizationAzureSettings?.AzurePlanId == null
            ? Array.Empty<AzureAppServiceItem>()
            : mos.GetAppServices(o365Settings) ?? Array.Empty<AzureAppServiceItem>();
    }

    /// <summary>
    /// Same guard as the app service listing; the resource group and site name are passed to the
    /// proxy unchanged.
    /// </summary>
    public AzureAppServiceBackupItem[] GetTenantAppServiceBackups(int itemId, string resourceGroupName, string siteName)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        return o365Settings.OrganizationAzureSettings?.AzurePlanId == null
            ? Array.Empty<AzureAppServiceBackupItem>()
            : mos.GetAppServiceBackups(o365Settings, resourceGroupName, siteName) ?? Array.Empty<AzureAppServiceBackupItem>();
    }

    public ApplicationExpiration[] GetTenantApplicationExpirations(int itemId)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        // The tenant id is formatted as a hyphenated GUID ("D"). When the settings or TenantId are
        // null the pattern fails and an empty array is returned without a proxy call.
        return o365Settings?.TenantId?.ToString("D") is { } tenantId
            ? mos.GetApplicationsExpirations(tenantId) ?? Array.Empty<ApplicationExpiration>()
            : Array.Empty<ApplicationExpiration>();
    }

    public ConsentedAppReportItem[] GetTenantConsentedApps(int itemId)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        // Same tenant guard and null-to-empty handling as the expirations report.
        return o365Settings?.TenantId?.ToString("D") is { } tenantId
            ? mos.GetConsentedAppsReport(tenantId) ?? Array.Empty<ConsentedAppReportItem>()
            : Array.Empty<ConsentedAppReportItem>();
    }

    public AppRegistrationHygieneItem[] GetTenantAppRegistrationHygiene(int itemId)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        // Same tenant guard and null-to-empty handling as the expirations report.
        return o365Settings?.TenantId?.ToString("D") is { } tenantId
            ? mos.GetAppRegistrationsHygiene(tenantId) ?? Array.Empty<AppRegistrationHygieneItem>()
            : Array.Empty<AppRegistrationHygieneItem>();
    }

    public AppConsentAuditItem[] GetTenantConsentedAppsAudit(int itemId)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        // Same tenant guard and null-to-empty handling as the expirations report.
        return o365Settings?.TenantId?.ToString("D") is { } tenantId
            ? mos.GetConsentedAppsAudit(tenantId) ?? Array.Empty<AppConsentAuditItem>()
            : Array.Empty<AppConsentAuditItem>();
    }

    public AppSignInActivityItem[] GetTenantServicePrincipalSignInActivities(int itemId)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        // Same tenant guard and null-to-empty handling as the expirations report.
        return o365Settings?.TenantId?.ToString("D") is { } tenantId
            ? mos.GetServicePrincipalSignInActivities(tenantId) ?? Array.Empty<AppSignInActivityItem>()
            : Array.Empty<AppSignInActivityItem>();
    }

    // One page instead of the whole tenant in one request. The size is
    // clamped here too.
    public AppSignInActivitiesPage GetTenantServicePrincipalSignInActivitiesPage(int itemId, int pageSize, string pageToken)
    {
        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
        if (o365Settings?.TenantId?.ToString("D") is not { } tenantId)
        {
            // No tenant gives an empty page with no token, which a paging caller can treat as the
            // end.
            return new AppSignInActivitiesPage { Items = Array.Empty<AppSignInActivityItem>() };
        }
        // A size of 0 or below becomes TenantSignInDefaultPageSize, a size above
        // TenantSignInMaxPageSize is cut to it, and anything between is passed as is. The page
        // token goes through untouched.
        int effectiveSize = pageSize <= 0 ? TenantSignInDefaultPageSize : Math.Min(pageSize, TenantSignInMaxPageSize);
        return mos.GetServicePrincipalSignInActivitiesPage(tenantId, effectiveSize, pageToken)
            ?? new AppSignInActivitiesPage { Items = Array.Empty<AppSignInActivityItem>() };
    }

    // Disables every Azure subscription of the organization's active Azure
    // plan that should be disabled, and records which. Returns null when
    // there is no plan to suspend; throws when Partner Center refuses any
    // subscription, or when the disabling could not be recorded. One
    // refusal does not keep the rest from being disabled, but the call
    // fails; the disabled ones are left disabled, Activate re-enables them.
    private OrganizationAzurePlan DisableAzureSubscriptionsForSuspend(MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings o365Settings, int itemId, MosSubscription[] subscriptions)
    {
        MosSubscription azurePlan = FindAzurePlanToSuspend(o365Settings, itemId, subscriptions);
        // A plan found without a tenant id is also treated as nothing to suspend.
        if (azurePlan is null || o365Settings.TenantId is not { } tenantId)
        {
            return null;
        }
        // The id is formatted once, invariant and hyphenated, and that same string goes to Partner
        // Center and to the record, so Activate later reads back exactly what was used here.
        string azurePlanId = azurePlan.Id.ToString("D", CultureInfo.InvariantCulture);
        OrganizationAzurePlan plan = new(itemId, tenantId, azurePlanId, mos);

        // Only entitlements whose status ShouldDisableForSuspend selects are touched; the others
        // are neither recorded nor cancelled.
        PartnerSubscription[] stillActive = mos
            .GetAzurePlanSubscriptionsFullInfo(plan.CustomerId, azurePlanId)
            .Where(static entitlement => AzurePlanSuspensionRules.ShouldDisableForSuspend(entitlement.Status))
            .ToArray();
        List<string> refused = new();
        foreach (PartnerSubscription entitlementInfo in stillActive)
        {
            string label = $"Azure subscription '{entitlementInfo.FriendlyName}' ({entitlementInfo.Id}) of organization {itemId}";
            // Recording comes before cancelling. If the record cannot be written, RecordDisabled
            // throws and the loop ends before this entitlement is cancelled, so nothing is
            // disabled that Activate would not know to re-enable. A refused entitlement keeps its
            // record.
            RecordDisabled(itemId, azurePlanId, entitlementInfo.Id, label);
            try
            {
                mos.CancelAzurePlanEntitlement(plan.CustomerId, azurePlanId, entitlementInfo.Id);
            }
            catch (Exception ex) when (!IsTaskStopping(ex))
            {
                refused.Add($"'{entitlementInfo.FriendlyName}' ({entitlementInfo.Id})");
                _taskManager.WriteError(ex, "Partner Center refused to disable " + label);
                continue;
            }
            // DisabledNow turns true once any cancellation succeeds and stays true after later
            // refusals.
            plan.DisabledNow = true;
            _taskManager.Write(label + " disabled");
        }
        if (refused.Count > 0)
        {
            // Example: 5 entitlements to disable, 2 refused, gives 3 here and the message says the
            // other 3 are disabled. When all 5 are refused the suffix is left out.
            int disabled = stillActive.Length - refused.Count;
            throw new InvalidOperationException(
                $"Azure Plan '{azurePlanId}' of organization {itemId} was not suspended: Partner Center refused to "
                + $"disable {refused.Count} of its Azure subscription(s): {string.Join("; ", refused)}."
                + (disabled > 0 ? $" The other {disabled} are disabled; Activate re-enables them." : ""));
        }
        // A plan with no entitlement left to disable is still returned, with DisabledNow false.
        return plan;
    }

    // Returns the organization's active Azure plan, or null when there is
    // no plan to suspend.
    private MosSubscription FindAzurePlanToSuspend(OrganizationO365Settings o365Settings, int itemId, MosSubscription[] subscriptions)
    {
        string azurePlanId = o365Settings.OrganizationAzureSettings?.AzurePlanId;
        if (string.IsNullOrEmpty(azurePlanId))
        {
            // No azurePlanId recorded: the organization's active Azure
            // offer, whatever its SKU.
            return Array.Find(subscriptions, static subscription => subscription.State == MosSubscriptionState.Active
                && subscription.OfferId != null && O365Offer.IsAzureOffer(subscription.OfferId));
        }
        MosSubscription azurePlan = FindAzurePlan(subscriptions, azurePlanId);
        // A recorded plan that is missing or in any state but Active, such as already suspended,
        // is logged and skipped.
        if (azurePlan is null || azurePlan.State != MosSubscriptionState.Active)
        {
            _taskManager.Write($"Azure Plan '{azurePlanId}' of organization {itemId} is not active, nothing to suspend");
            return null;
        }
        return azurePlan;
    }

    /// <summary>
    /// Wraps any non-stopping failure of the record write so the message names the entitlement and
    /// tells that the rest of the organization's Azure is left alone; the original error is kept as
    /// the inner exception.
    /// </summary>
    private void RecordDisabled(int itemId, string azurePlanId, string entitlementId, string label)
    {
        try
        {
            AzureSuspendRecords.AddDisabled(_organizationController.Value, _dataProvider, itemId, azurePlanId, entitlementId);
        }
        catch (Exception ex) when (!IsTaskStopping(ex))
        {
            throw new InvalidOperationException(label + " was not disabled, and nothing more of the organization's Azure: it could not be recorded for Activate to re-enable it.", ex);
        }
    }

    // Retries the plans until the deadline; each plan Microsoft still
    // refuses to suspend after it is reported as a failure.
    private void SuspendAzurePlans(List<OrganizationAzurePlan> plans, List<Exception> failures)
    {
        // Taken before the first attempt, so the minutes reported cover every retry. Math.Round
        // turns 14.6 into 15.
        DateTime waitStarted = DateTime.Now;
        // Each plan RetryUntilDeadline yields is added to failures once, with its LastRefusal as
        // the inner exception, so the caller sees the last answer Microsoft gave.
        foreach (OrganizationAzurePlan failedPlan in RetryUntilDeadline(plans, AzurePlanSuspendWaitLimit,
            plan => SuspendOrganizationAzurePlan(plan, failures),
            "Microsoft does not let the Azure plan be suspended yet (900115: an Azure subscription under it still shows as active)"))
        {
            int waitedMinutes = (int)Math.Round((DateTime.Now - waitStarted).TotalMinutes);
            failures.Add(_taskManager.WriteError(
                new InvalidOperationException(
                    $"Azure Plan '{failedPlan.AzurePlanId}' of organization {failedPlan.ItemId} was not suspended: Microsoft still "
                    + $"refused after {waitedMinutes} minute(s). Its Azure subscriptions are disabled. If this persists, an Azure "
                    + "reservation or savings plan is still active under the plan - Suspend does not cancel those; check the plan in Partner Center.", failedPlan.LastRefusal),
                $"Azure Plan '{failedPlan.AzurePlanId}' of organization {failedPlan.ItemId} was not suspended"));
        }
    }

    // Activate's half: only an Azure plan Suspend itself suspended is
    // resumed. Returns the plan with the entitlements Suspend disabled, or
    // null when Suspend disabled none.
    private OrganizationAzurePlan ResumeAzurePlan(MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings,
        int itemId, MosSubscription[] subscriptions, List<Exception> failures)
    {
        OrganizationAzureSettings settings = o365Settings.OrganizationAzureSettings;
        // The plan counts as suspended by TalleRex only while the stored settings say Suspended. A
        // plan found suspended in Partner Center without that mark is not touched.
        bool suspendedByUs = settings is { MosSubscriptionState: MosSubscriptionState.Suspended };
        AzureSuspendRecord disabled = AzureSuspendRecords.Read(_organizationController.Value, itemId);
        string[] disabledIds = disabled.DisabledEntitlementIds ?? Array.Empty<string>();
        // With neither the Suspended mark nor recorded entitlements, Activate leaves Azure alone
        // and returns null.
        if (!suspendedByUs && disabledIds.Length == 0)
        {
            return null;
        }
        string disabledList = string.Join(", ", disabledIds);

        // The plan of the record when there is one, otherwise the plan of
        // the settings.
        string azurePlanId = disabledIds.Length > 0 && !string.IsNullOrEmpty(disabled.AzurePlanId)
            ? disabled.AzurePlanId : settings?.AzurePlanId;
        if (string.IsNullOrEmpty(azurePlanId) || o365Settings.TenantId is not { } tenantId)
        {
            // Recorded entitlements with no known plan or tenant cannot be re-enabled, so this is
            // an error. Without any, there is simply nothing to do.
            if (disabledIds.Length > 0)
            {
                throw new InvalidOperationException($"Azure subscription(s) {disabledList} of organization {itemId} were disabled by Suspend, but their "
                    + "Azure plan is not known, so they are not re-enabled: re-enable them in Partner Center.");
            }
            return null;
        }

        MosSubscription azurePlan = FindAzurePlan(subscriptions, azurePlanId);
        if (azurePlan is null || azurePlan.State == MosSubscriptionState.Canceled)
        {
            // The records are forgotten before the throw, so the error is reported on this
            // Activate and not on the next one. Failures to forget go into the failures list, not
            // into this exception.
            ForgetGoneAzurePlan(itemId, failures, suspendedByUs, disabledIds.Length != 0);
            throw new InvalidOperationException($"Azure Plan '{azurePlanId}' of organization {itemId} is no longer in Partner Center, so it cannot be "
                + $"resumed{(disabledIds.Length == 0 ? "." : $", and its Azure subscription(s) {disabledList}, disabled by Suspend, are gone with it.")}"
                + " Reported once: it is no longer recorded.");
        }
        // Appended to the refusal messages below, so the user learns which entitlements stay
        // disabled.
        string disabledNote = disabledIds.Length == 0 ? string.Empty
            : $"; its Azure subscription(s) {disabledList} stay disabled";
        OrganizationAzurePlan plan = new(itemId, tenantId, azurePlanId, mos);
        if (azurePlan.State == MosSubscriptionState.Suspended)
        {
            // A suspension by Microsoft is never lifted here, even one TalleRex also recorded.
            if (AzurePlanSuspensionRules.IsSuspendedByMicrosoft(azurePlan.SuspensionReason))
            {
                throw new InvalidOperationException(
                    $"Azure Plan '{azurePlanId}' of organization {itemId} is suspended by Microsoft "
                    + $"({azurePlan.SuspensionReason}), so it is not resumed{disabledNote}. Resolve it in Partner Center.");
            }
            if (!suspendedByUs)
            {
                throw new InvalidOperationException($"Azure Plan '{azurePlanId}' of organization {itemId} was suspended outside TalleRex, so it is "
                    + $"left as it is{disabledNote}: Microsoft re-enables an Azure subscription only while its plan is "
                    + "active. Reactivate the plan in Partner Center and re-enable them there.");
            }
            // The plan is unsuspended only when it is suspended and TalleRex suspended it. An
            // already active plan is left as is, and ResumedNow stays false.
            mos.UnsuspendSubscription(tenantId, azurePlanId);
            // Set only after UnsuspendSubscription returns; it is the only thing that lets
            // TryReactivateEntitlements hold a refusal for a later retry.
            plan.ResumedNow = true;
        }
        // The settings go back to Active whenever the Suspended mark was set, including when
        // Partner Center already showed the plan active and nothing was unsuspended.
        if (suspendedByUs)
        {
            RecordOrFail(itemId, failures,
                $"Azure Plan '{azurePlanId}' is active in Partner Center, but this could not be recorded",
                () => UpdateAzureSettings(itemId, azure =>
                {
                    azure.MosSubscriptionState = MosSubscriptionState.Active;
                    // The resume time is stored as local time taken from the injected clock.
                    azure.CreateResumeDateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;
                    azure.SuspendDateTime = null;
                }));
        }
        if (plan.ResumedNow)
        {
            _taskManager.Write($"Azure Plan '{azurePlanId}' of organization {itemId} resumed");
        }
        // With no recorded entitlements the plan can be resumed but nothing is returned, so
        // ReactivateAzureSubscriptions gets no entry for it.
        if (disabledIds.Length == 0)
        {
            return null;
        }
        // The plan returned carries the recorded entitlement ids for ReactivateAzureSubscriptions
        // to work through.
        plan.EntitlementIds.AddRange(disabledIds);
        return plan;
    }

    // Forgets the records of an Azure plan that is gone, so the next
    // Activate does not report it again.
    private void ForgetGoneAzurePlan(int itemId, List<Exception> failures, bool suspendedByUs, bool hasDisabled)
    {
        // Each store is cleared only if it held something, and each write failure goes separately
        // into failures without stopping the other.
        if (hasDisabled)
        {
            RecordOrFail(itemId, failures,
                "the disabled Azure subscriptions of its plan, which is gone, could not be forgotten, so the next Activate reports them again",
                () => AzureSuspendRecords.Clear(_organizationController.Value, _dataProvider, itemId));
        }
        if (suspendedByUs)
        {
            RecordOrFail(itemId, failures, "its Azure plan, which is gone, could not be recorded as such, so the next Activate reports it again",
                () => UpdateAzureSettings(itemId, static azure =>
                {
                    // Marking the plan Canceled means the next Activate no longer sees it as
                    // suspended by TalleRex.
                    azure.MosSubscriptionState = MosSubscriptionState.Canceled;
                    // The suspend date is cleared with the state so no suspension stays shown for
                    // a plan that is gone.
                    azure.SuspendDateTime = null;
                }));
        }
    }

    // Retries the re-enabling until the deadline; each plan whose
    // subscriptions Microsoft still refuses to re-enable after it is
    // reported as a failure.
    private void ReactivateAzureSubscriptions(List<OrganizationAzurePlan> plans, List<Exception> failures)
    {
        // Each plan that still has entitlements when RetryUntilDeadline ends is reported once,
        // with the last refusal as the inner exception. Its ids stay in the record for the next
        // Activate.
        foreach (OrganizationAzurePlan failedPlan in RetryUntilDeadline(plans, AzureSubscriptionsReactivateWaitLimit,
            plan => TryReactivateEntitlements(plan, failures),
            "Microsoft does not re-enable the Azure subscriptions yet (900337), their Azure plan was resumed just now"))
        {
            failures.Add(_taskManager.WriteError(
                new InvalidOperationException(
                    $"Azure subscription(s) {string.Join(", ", failedPlan.EntitlementIds)} of Azure Plan '{failedPlan.AzurePlanId}' " +
                    $"(organization {failedPlan.ItemId}) were not re-enabled: Microsoft kept refusing (900337) after their "
                    + "plan was resumed. The customer's Azure workloads are still down; the next Activate tries again, "
                    + "or re-enable them in Partner Center.", failedPlan.LastRefusal),
                $"Azure subscriptions of organization {failedPlan.ItemId} were not re-enabled"));
        }
    }

    // Re-enables the plan's entitlements. A refusal right after the plan
    // was resumed is kept for a later try; the entitlements that need
    // nothing more are removed from the record. Returns true when none is
    // left to retry.
    private bool TryReactivateEntitlements(OrganizationAzurePlan plan, List<Exception> failures)
    {
        // Each id ends in retryLater, in settled, or in neither. Ids in neither (a reported
        // failure) stay in the record but leave this plan, so only the next Activate tries them
        // again.
        List<string> retryLater = new();
        List<string> settled = new();
        // The customer's entitlements, read on the first failure: one
        // listing answers for all of them.
        Dictionary<string, string> statuses = null;
        bool statusesRead = false;
        foreach (string entitlementId in plan.EntitlementIds)
        {
            string label = $"Azure subscription {entitlementId} of Azure Plan '{plan.AzurePlanId}' " +
                $"(organization {plan.ItemId})";
            try
            {
                plan.Mos.ReactivateAzurePlanEntitlement(plan.CustomerId, plan.AzurePlanId, entitlementId);
            }
            catch (Exception ex) when (plan.ResumedNow && AzurePlanSuspensionRules.IsEntitlementReactivationRefused(ex))
            {
                plan.LastRefusal = ex;
                retryLater.Add(entitlementId);
                continue;
            }
            catch (Exception ex) when (!IsTaskStopping(ex))
            {
                // The listing is read at most once per call. statusesRead keeps a failed read,
                // which gives null, from being repeated for each later failure.
                if (!statusesRead)
                {
                    statusesRead = true;
                    statuses = ReadEntitlementStatuses(plan);
                }
                // Without a listing every failure falls to the default branch and is reported. An
                // id missing from the listing is looked up as null.
                AzurePlanSuspensionRules.ReactivationStep step = statuses == null
                    ? AzurePlanSuspensionRules.ReactivationStep.Reactivate
                    : AzurePlanSuspensionRules.GetReactivationStep(statuses.GetValueOrDefault(entitlementId));
                switch (step)
                {
                    // A gone entitlement is settled, so it leaves the record and is not tried
                    // again, but it is still reported as a failure.
                    case AzurePlanSuspensionRules.ReactivationStep.Gone:
                        settled.Add(entitlementId);
                        failures.Add(_taskManager.WriteError(
                            new InvalidOperationException(label + " cannot be re-enabled: it is no longer in Partner Center (Microsoft "
                                + "deletes a disabled Azure subscription for good after 30 to 90 days).", ex),
                            label + " is gone"));
                        break;
                    case AzurePlanSuspensionRules.ReactivationStep.AlreadyActive:
                        // The customer's intent is met; the failure is noise.
                        settled.Add(entitlementId);
                        _taskManager.Write(label + " is already active");
                        break;
                    // Any other outcome is reported; the id is neither settled nor retried in this
                    // run.
                    default:
                        AddFailure(failures, ex, "Re-enabling " + label, "the customer's Azure workloads on it are still down");
                        break;
                }
                continue;
            }
            settled.Add(entitlementId);
            _taskManager.Write(label + " re-enabled");
        }
        // Only settled ids are removed from the record; a failed removal is reported and those ids
        // come back on the next Activate.
        if (settled.Count > 0)
        {
            RecordOrFail(plan.ItemId, failures,
                "Azure subscription(s) " + string.Join(", ", settled) + " need nothing more, but this could not be recorded, so the next Activate will try them again",
                () => AzureSuspendRecords.RemoveDisabled(_organizationController.Value, _dataProvider, plan.ItemId, settled.ToArray()));
        }
        // The plan now holds only the held refusals, so the next retry round calls Partner Center
        // for those alone.
        plan.EntitlementIds.Clear();
        plan.EntitlementIds.AddRange(retryLater);
        return retryLater.Count == 0;
    }

    // The customer's entitlements and their statuses, one Partner Center
    // listing answering for every subscription that failed. Null on a
    // listing failure.
    private Dictionary<string, string> ReadEntitlementStatuses(OrganizationAzurePlan plan)
    {
        try
        {
            // Empty ids are dropped and duplicates differing only in case keep the first, since
            // ToDictionary would throw on a repeated key. Lookups ignore case, and a null status
            // becomes an empty string.
            return plan.Mos.GetAzurePlanSubscriptionsFullInfo(plan.CustomerId, plan.AzurePlanId)
                .Where(static subscription => !string.IsNullOrEmpty(subscription.Id))
                .DistinctBy(static subscription => subscription.Id, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(static subscription => subscription.Id,
                    static subscription => subscription.StatusStr ?? string.Empty, StringComparer.OrdinalIgnoreCase);
        }
        catch (Exception ex) when (!IsTaskStopping(ex))
        {
            // The failure is written to the task log but not added to failures; the callers' null
            // handling decides what each entitlement's failure means.
            _taskManager.WriteError(ex,
                $"The Azure subscriptions of Azure Plan '{plan.AzurePlanId}' (organization {plan.ItemId}) could " +
                "not be read");
            return null;
        }
    }
}
