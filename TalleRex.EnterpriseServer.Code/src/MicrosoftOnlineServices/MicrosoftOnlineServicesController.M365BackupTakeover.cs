/*
 * Runs a guided takeover of a tenant's Microsoft 365 Backup storage controllership, starts a
 * one-mailbox tenant audit-log query, and opens or closes ConnectWise tickets for users who are
 * paid for but missing from Entra. The takeover goes through a fixed sequence: read-only refusal,
 * preflight, controller status, registration and activation, billing policy, service enablement,
 * policy reactivation, then a verification read. Each step's log is merged into one
 * M365BackupTakeoverResult, and the stage and completed steps only advance when a step succeeds.
 * Whatever happens, the result is saved as a serialized progress record under the
 * "M365BackupTakeoverProgress" organization setting. The ticket methods use locally recorded
 * tickets, keyed by Azure object id, to avoid duplicates and to find the tickets to close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using NodaTime;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        #region Backup storage takeover

        /// <summary>
        /// Saves how far the last takeover attempt got and what it produced, so that a page reload or a second administrator can see the state
        /// instead of only the run that happens to be in flight. A failure to write this is logged, not raised: the takeover itself already
        /// ran, and turning a save glitch into a reported failure would make an administrator retry a step that has already happened.
        /// </summary>
        private void SaveTakeoverProgress(int itemId, M365BackupTakeoverResult result, string subscriptionId, string resourceGroup, string region, bool isResume)
        {
            try
            {
                // Read-modify-write of the stored record, so that fields this run doesn't supply
                // keep their earlier values. A first run starts from an empty record.
                M365BackupTakeoverProgress progress = GetM365BackupTakeoverProgress(itemId) ?? new M365BackupTakeoverProgress();

                // A refused guard is a negative, not an outcome: letting it through would replace genuine progress on a status check.
                if (!(result.WasRefused && result.Stage <= M365BackupTakeoverStage.Preflight))
                {
                    // Reached for every result except a refused one whose stage is at or before
                    // Preflight. In that case the stored stage, steps and Azure target stay as
                    // they were.
                    progress.Stage = result.Stage;
                    // Copies the list, so later additions to the result's list don't reach the
                    // saved record.
                    progress.CompletedSteps = new List<string>(result.CompletedSteps);
                    progress.ActivationPending = result.ActivationPending;
                    // A null effective date stays null, which clears any earlier pending date.
                    progress.ActivationEffectiveDateTimeUtc = result.ActivationEffectiveDateTime?.ToUniversalTime();
                    // The subscription the billing policy actually reports wins over the requested
                    // one, and the stored value is used only when both are null. For example,
                    // requested "A" with policy "B" stores "B"; requested null with no policy
                    // keeps the old value.
                    progress.SubscriptionId = result.BillingPolicyAzureSubscriptionId ?? subscriptionId ?? progress.SubscriptionId;
                    progress.ResourceGroup = resourceGroup ?? progress.ResourceGroup;
                    progress.Region = region ?? progress.Region;
                }

                // These run bookkeeping fields are updated even for refusals, so the record shows
                // that an attempt happened.
                progress.LastRunDateTimeUtc = DateTime.UtcNow;
                // Counts every save from a run, including refusals and failures.
                progress.RunCount = progress.RunCount + 1;
                progress.DerivedFromTenant = false;
                // The only call in this document passes false, so this timestamp is not set from
                // here.
                if (isResume)
                {
                    progress.LastResumeAttemptDateTimeUtc = DateTime.UtcNow;
                }
                // Precedence is Refused, then Failed, then Verified, then Succeeded. A run that
                // reached Verified but is not fully protecting is stored as "Succeeded", not
                // "Verified".
                progress.LastOutcome = result.WasRefused
                    ? "Refused"
                    : !result.Succeeded
                        ? "Failed"
                        : (result.Stage == M365BackupTakeoverStage.Verified && result.IsFullyProtecting ? "Verified" : "Succeeded");
                // The refusal reason is preferred over the error message. A run with neither
                // stores null, which clears an older error.
                progress.LastError = result.RefusalReason ?? result.ErrorMessage;

                // The whole record is stored under one settings key, and RememberBillingTarget
                // writes the same key, so the last writer wins.
                _dataProvider.UpdateOrganizationSettings(itemId, "M365BackupTakeoverProgress", ObjectUtils.Serialize(progress));
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller sees no failure.
                _taskManager.WriteWarning($"Could not save takeover progress for OrgItemId={itemId}: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes the Azure context the administrator chose into the progress record as soon as onboarding knows it, without touching the
        /// stage. That is what lets the form reopen with the right text in it even when the run stopped before anything was recorded.
        /// </summary>
        private void RememberBillingTarget(int itemId, string subscriptionId, string resourceGroup, string region)
        {
            try
            {
                // Same read-modify-write as SaveTakeoverProgress: null arguments leave the stored
                // values, and stage and outcome are never touched.
                M365BackupTakeoverProgress progress = GetM365BackupTakeoverProgress(itemId) ?? new M365BackupTakeoverProgress();
                progress.SubscriptionId = subscriptionId ?? progress.SubscriptionId;
                progress.ResourceGroup = resourceGroup ?? progress.ResourceGroup;
                progress.Region = region ?? progress.Region;
                _dataProvider.UpdateOrganizationSettings(itemId, "M365BackupTakeoverProgress", ObjectUtils.Serialize(progress));
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Could not record the billing target for OrgItemId={itemId}: {ex.Message}");
            }
        }

        /// <summary>
        /// Reports every handled outcome through the returned result instead of throwing: refusals
        /// set RefusalReason, failures set ErrorMessage, and Stage/CompletedSteps show how far the
        /// run got. authCode and redirectUri are used only by controller registration.
        /// confirmTakeover must be true before an existing controller can be displaced.
        /// </summary>
        public M365BackupTakeoverResult RunM365BackupTakeover(int itemId, string authCode, string redirectUri, bool confirmTakeover,
            string subscriptionId, string resourceGroup, string region)
        {
            // Created outside the try, so the finally block can save it after an early return or
            // an exception.
            M365BackupTakeoverResult result = new M365BackupTakeoverResult();

            using (StartM365BackupTask("M365_BACKUP_GUIDED_TAKEOVER", itemId))
            {
                _taskManager.Write($"RunM365BackupTakeover started. OrgItemId={itemId}, ConfirmTakeover={confirmTakeover}");

                try
                {
                    // Provides both the proxy and the organization's O365 settings. If this
                    // throws, the catch records the error and the finally still saves progress.
                    MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);

                    // Refuse early on a read-only tenant, before any Graph call: a read-only integration had no way to register a Backup Storage
                    // Controller at all, so this is a plain refusal rather than something worth a preflight and a consent round trip. A missing
                    // flag (null) is a non-decision and is attempted normally.
                    if (o365Settings?.AppPermissionsReadOnly == true)
                    {
                        // Returns before any Graph call, so Stage and CompletedSteps keep their
                        // initial values.
                        result.TenantIsReadOnly = true;
                        result.RefusalReason = "This organization's Microsoft 365 integration is read-only, so TalleRex cannot register a Backup Storage Controller or change protection policies in it. Full access is required before a backup takeover can run.";
                        result.Log.Error(result.RefusalReason);
                        _taskManager.Write($"RunM365BackupTakeover refused: tenant is read-only. OrgItemId={itemId}");
                        return result;
                    }

                    // ---- Preflight (read-only): clean absence versus a hard fail ----------------------------
                    M365BackupPreflightResult preflight = mos.CheckM365BackupPreflight(o365Settings);
                    // Preflight may come back null; AppendLog and the checks below tolerate that.
                    result.Preflight = preflight;
                    AppendLog(result, preflight?.Log);

                    // Three cases. A null preflight continues silently. A completed read that says
                    // the run cannot proceed is a refusal. A failed read continues with a warning.
                    if (preflight != null && preflight.Succeeded && !preflight.CanProceed)
                    {
                        result.PreflightFailed = true;
                        result.RefusalReason = preflight.Describe();
                        result.Log.Error(result.RefusalReason);
                        _taskManager.WriteError($"RunM365BackupTakeover refused by pre-flight: {result.RefusalReason} OrgItemId={itemId}");
                        return result;
                    }
                    if (preflight != null && !preflight.Succeeded)
                    {
                        // The read itself failed (throttling, outage). That is not a refusal, so the run continues and a missing permission
                        // fails at its own step.
                        result.Log.Warning($"Pre-flight could not complete ({preflight.ErrorMessage}); continuing - a missing permission will fail at its own step.");
                    }

                    // ---- Controller state --------------------------------------------------------------------
                    M365BackupServiceAppStatus appStatus = mos.GetM365BackupServiceAppStatus(o365Settings);
                    AppendLog(result, appStatus?.Log);
                    // Null-conditional reads throughout: a null status leaves these fields null
                    // and sends the run into registration below.
                    result.ServiceStatus = appStatus?.BackupServiceStatus;
                    result.ExistingControllerAppId = appStatus?.ExistingControllerAppId;
                    result.ExistingControllerStatus = appStatus?.ExistingControllerStatus;
                    // Preflight is marked done only after both the preflight and the status read
                    // have returned.
                    result.Stage = M365BackupTakeoverStage.Preflight;
                    result.CompletedSteps.Add("Preflight");
                    _taskManager.Write($"Preflight: serviceAppStatus={appStatus?.Status}, backupServiceStatus={appStatus?.BackupServiceStatus}, " +
                        $"takeoverRequired={appStatus?.TakeoverRequired}");

                    // Stops before any write whenever a takeover is needed but not confirmed, so a
                    // second call with confirmTakeover true is required.
                    if (appStatus != null && appStatus.TakeoverRequired && !confirmTakeover)
                    {
                        // Returned rather than thrown, so the caller can ask the administrator to confirm the takeover.
                        result.TakeoverConfirmationRequired = true;
                        result.RefusalReason = $"This tenant already has a Backup Storage Controller ({appStatus.ExistingControllerAppId}, {appStatus.ExistingControllerStatus}). " +
                            "Taking controllership displaces it and cannot be reversed by Microsoft — transfers are first-party to third-party only. Confirm the takeover to proceed.";
                        result.Log.Warning(result.RefusalReason);
                        _taskManager.Write($"RunM365BackupTakeover refused: takeover not confirmed. OrgItemId={itemId}");
                        return result;
                    }

                    // Registration is skipped only when the status is ActiveSpOurs and at least
                    // one listed service app is ours. A null status or app list always registers.
                    if (appStatus != null && appStatus.Status == M365BackupServiceAppStatusType.ActiveSpOurs
                        && appStatus.ServiceApps != null && appStatus.ServiceApps.Exists(a => a.IsOurApp))
                    {
                        result.Log.Info("TalleRex is already the active Backup Storage Controller; skipping registration.");
                    }
                    else
                    {
                        // confirmTakeover is passed again, so registration can stop on its own if
                        // it finds a takeover is needed (handled below).
                        M365BackupServiceAppStatus registration = mos.RegisterAndActivateM365BackupServiceApp(o365Settings, authCode, redirectUri, confirmTakeover);
                        AppendLog(result, registration?.Log);

                        // A null or Unknown registration is a failure, not a refusal: only
                        // ErrorMessage is set and the stage stays at Preflight.
                        if (registration == null || registration.Status == M365BackupServiceAppStatusType.Unknown)
                        {
                            result.ErrorMessage = registration?.ErrorMessage ?? "Controller registration returned nothing.";
                            _taskManager.WriteError($"RunM365BackupTakeover: registration failed. {result.ErrorMessage}");
                            return result;
                        }

                        // The stage stays at Preflight and nothing is added to CompletedSteps.
                        if (registration.ActivationBlockedPendingConfirmation)
                        {
                            result.TakeoverConfirmationRequired = true;
                            result.RefusalReason = "Registration stopped without changing anything because a takeover would have been required and was not confirmed.";
                            _taskManager.Write($"RunM365BackupTakeover refused at registration. OrgItemId={itemId}");
                            return result;
                        }

                        _taskManager.Write($"Controller registration completed. Status={registration.Status}");

                        // The stage stays at Preflight. ActivationPending and the effective date
                        // are saved in the progress record, so the form can show when to run
                        // again.
                        if (registration.Status == M365BackupServiceAppStatusType.PendingActivation)
                        {
                            // The displaced controller stays responsible until the effective date; the administrator re-runs after it to bind
                            // billing and reactivate.
                            result.ActivationPending = true;
                            result.ActivationEffectiveDateTime = registration.EffectiveDateTime;
                            result.CompletedSteps.Add("ControllerRegisteredPendingActive");
                            result.Log.Warning($"TalleRex is registered but pending activation until {registration.EffectiveDateTime:u}. " +
                                "Re-run the takeover after that time to bind billing and reactivate protection policies. Until then the displaced controller remains responsible for this tenant's backups.");
                            _taskManager.WriteWarning($"RunM365BackupTakeover paused: pendingActive until {registration.EffectiveDateTime:u}. " +
                                $"OrgItemId={itemId}");
                            return result;
                        }
                    }

                    // Reached both when registration was skipped and when it activated
                    // immediately.
                    result.Stage = M365BackupTakeoverStage.ControllerActivated;
                    result.CompletedSteps.Add("ControllerActivated");

                    // Reports failures only through result.ErrorMessage and the stage it reached.
                    // Exceptions from its proxy calls propagate to the catch below.
                    CompleteOnboardingSteps(itemId, mos, o365Settings, result, subscriptionId, resourceGroup, region);
                    return result;
                }
                catch (Exception ex)
                {
                    // The result keeps the stage reached before the exception, so the saved
                    // progress shows how far the run got. The full exception goes to the task log.
                    result.ErrorMessage = GetShortErrorReason(ex);
                    _taskManager.WriteError(ex, $"RunM365BackupTakeover failed. OrgItemId={itemId}");
                    return result;
                }
                finally
                {
                    // Before the progress record, so the form can show the log of the run it just recorded.
                    if (result.Log?.Records != null && result.Log.Records.Count > 0)
                    {
                        // Writes the merged step log to the task log under a common prefix.
                        _taskManager.Write(result.Log, null, true, "M365BackupTakeover:");
                    }
                    // Runs on every path, including refusals and exceptions. isResume is false
                    // because this entry point always starts from the top.
                    SaveTakeoverProgress(itemId, result, subscriptionId, resourceGroup, region, isResume: false);
                }
            }
        }

        /// <summary>
        /// Everything after controllership: the third-party billing policy, the move of the service onto it, the reactivation of the anti-ransomware
        /// policies, and the read that says whether any of it actually took.
        /// </summary>
        private void CompleteOnboardingSteps(int itemId, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings,
            M365BackupTakeoverResult result, string subscriptionId, string resourceGroup, string region)
        {
            // ---- Billing policy (before the service is enabled, which is what references it) -----------
            M365BackupBillingPolicyResult billingPolicy = mos.EnsureM365BackupBillingPolicy(o365Settings, subscriptionId, resourceGroup, region);
            // Merged even when the call failed, so the saved log explains the failure.
            AppendLog(result, billingPolicy?.Log);

            // Stops with the stage still at ControllerActivated. A null policy result makes the
            // message just the prefix, because concatenating null adds nothing.
            if (billingPolicy == null || !billingPolicy.Succeeded)
            {
                result.ErrorMessage = "Could not establish a Microsoft 365 Backup billing policy: " + billingPolicy?.ErrorMessage;
                _taskManager.WriteError("RunM365BackupTakeover: " + result.ErrorMessage);
                return;
            }

            // Copied before the usability check, so a policy that isn't usable still leaves its
            // subscription in the saved progress.
            result.BillingPolicyCreated = billingPolicy.Created;
            result.BillingPolicyApplicationId = billingPolicy.OurPolicy?.ApplicationId;
            result.BillingPolicyAzureSubscriptionId = billingPolicy.OurPolicy?.AzureSubscriptionId;
            // A missing OurPolicy counts as not usable.
            result.BillingPolicyUsable = billingPolicy.OurPolicy?.IsUsableForBackup ?? false;

            if (!result.BillingPolicyUsable)
            {
                // A policy that exists but is not usable will not carry billing, and protection would then be deactivated again once it is
                // switched on. Stop here rather than produce that outcome.
                result.ErrorMessage = $"A billing policy is present but not usable for backup (activated={billingPolicy.OurPolicy?.IsActivated}, " +
                    $"subscriptionState='{billingPolicy.OurPolicy?.SubscriptionState}'). Protection would be deactivated again, so the takeover stopped here.";
                _taskManager.WriteError("RunM365BackupTakeover: " + result.ErrorMessage);
                return;
            }

            result.Stage = M365BackupTakeoverStage.BillingPolicyReady;
            // The step name records whether the policy was newly created or an existing one was
            // found.
            result.CompletedSteps.Add(billingPolicy.Created ? "BillingPolicyCreated" : "BillingPolicyFound");
            _taskManager.Write($"Billing policy ready. Application={result.BillingPolicyApplicationId}, " +
                $"subscription={result.BillingPolicyAzureSubscriptionId}, created={billingPolicy.Created}");

            // ---- Enable the service on the policy --------------------------------------------------------
            M365BackupOnboardingResult onboarding = mos.EnableM365BackupBilling(o365Settings);
            AppendLog(result, onboarding?.Log);
            // Status falls back to the value read during the controller-state step when onboarding
            // gives none. Disable reason and consumer are overwritten, even with null.
            result.ServiceStatus = onboarding?.ServiceStatusAfter ?? result.ServiceStatus;
            result.DisableReason = onboarding?.DisableReasonAfter;
            result.BackupServiceConsumer = onboarding?.BackupServiceConsumerAfter;

            // The post-onboarding state above is copied before this check, so a failed result
            // still shows the service state at that point.
            if (onboarding == null || !onboarding.Succeeded)
            {
                result.ErrorMessage = "Could not enable the backup service: " + onboarding?.ErrorMessage;
                _taskManager.WriteError("RunM365BackupTakeover: " + result.ErrorMessage);
                return;
            }

            // A call that succeeds but isn't bound to our policy stops with the stage at
            // BillingPolicyReady.
            if (!onboarding.BillingBoundToUs)
            {
                // Without billing bound to our policy, protection would be deactivated again after it is switched on, so stop before
                // reactivating anything.
                result.ErrorMessage = "The backup service did not move to third-party billing, so the binding is not ours and protection would be " +
                    "deactivated again. Check the billing policy in the customer's tenant before retrying.";
                _taskManager.WriteError("RunM365BackupTakeover: " + result.ErrorMessage);
                return;
            }

            result.Stage = M365BackupTakeoverStage.ServiceEnabled;
            result.CompletedSteps.Add("ServiceEnabled");
            _taskManager.Write($"Backup service enabled. status={onboarding.ServiceStatusAfter}, " +
                $"disableReason={onboarding.DisableReasonAfter}, consumer={onboarding.BackupServiceConsumerAfter}");

            // ---- Reactivate the anti-ransomware policies -------------------------------------------------
            M365BackupOnboardingResult reactivation = mos.ReactivateM365BackupPolicies(o365Settings);
            AppendLog(result, reactivation?.Log);

            // Stops with the stage at ServiceEnabled. The policies activated so far are not rolled
            // back.
            if (reactivation == null || !reactivation.Succeeded)
            {
                result.ErrorMessage = "Could not reactivate protection policies: " + reactivation?.ErrorMessage;
                _taskManager.WriteError("RunM365BackupTakeover: " + result.ErrorMessage);
                return;
            }

            // Some policies failing does not stop the run. The counts are kept and shown in the
            // completion message.
            result.PoliciesActivated = reactivation.ActivatedCount;
            result.PoliciesFailed = reactivation.FailedCount;
            result.Stage = M365BackupTakeoverStage.PoliciesActivated;
            result.CompletedSteps.Add("PoliciesActivated");
            _taskManager.Write($"Protection policies: {reactivation.ActivatedCount} activated, {reactivation.FailedCount} failed.");

            // ---- Verify: read state back rather than trusting the steps ----------------------------------
            M365BackupProtectionOverview overview = mos.GetM365BackupProtectionOverview(o365Settings);
            AppendLog(result, overview?.Log);

            // A failed or null verification read is not treated as an error: ErrorMessage stays
            // unset and the stage stays at PoliciesActivated.
            if (overview != null && overview.Succeeded)
            {
                result.ServiceStatus = overview.ServiceStatus;
                result.DisableReason = overview.DisableReason;
                result.BackupServiceConsumer = overview.BackupServiceConsumer;
                result.ProtectedUnits = overview.ProtectedUnits;
                result.TotalUnits = overview.TotalUnits;
                result.Stage = M365BackupTakeoverStage.Verified;
                result.CompletedSteps.Add("Verified");
            }
            else
            {
                result.Log.Warning("The takeover steps completed but the verification read failed, so protection has not been confirmed: " + overview?.ErrorMessage);
            }

            // Both branches only log. The result goes back unchanged, and SaveTakeoverProgress
            // combines IsFullyProtecting with the Verified stage to decide whether the outcome is
            // "Verified" or "Succeeded".
            if (result.IsFullyProtecting)
            {
                _taskManager.Write($"RunM365BackupTakeover completed. {result.ProtectedUnits} of {result.TotalUnits} units protected.");
            }
            else
            {
                // Not a hard failure, but reported as unconfirmed rather than as done so the organization gets re-checked.
                _taskManager.Write($"RunM365BackupTakeover finished but protection is not yet confirmed: {result.ProtectedUnits} of {result.TotalUnits} " +
                    $"units protected, {result.PoliciesFailed} policy activation(s) failed. Re-check this organization before treating the takeover as complete.");
            }
        }

        /// <summary>
        /// Appends each step record in order to the run's log by reference. A null log or record
        /// list is a no-op. result.Log and its Records list must already exist.
        /// </summary>
        private static void AppendLog(M365BackupTakeoverResult result, ExternalLog stepLog)
        {
            if (stepLog?.Records == null)
            {
                return;
            }

            foreach (ExternalLogRecord record in stepLog.Records)
            {
                result.Log.Records.Add(record);
            }
        }

        #endregion

        #region Tenant audit logs (whole tenant, one mailbox)

        /// <summary>
        /// Checks all arguments before contacting the tenant, throwing ArgumentException for a
        /// blank mailbox, no usable operations, or a bad range.
        /// </summary>
        public AuditLogQuery StartTenantMailAuditQuery(int itemId, string mailbox, string[] operations, DateTime fromUtc, DateTime toUtc)
        {
            if (string.IsNullOrWhiteSpace(mailbox))
            {
                throw new ArgumentException("The mailbox is required.", nameof(mailbox));
            }

            // Blank entries are dropped, the rest are trimmed and de-duplicated
            // case-insensitively, keeping the first spelling. For example, [" MailItemsAccessed",
            // "mailitemsaccessed", ""] becomes ["MailItemsAccessed"]. A null array gives null,
            // which is rejected below.
            string[] operationsToRun = operations?.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            if (operationsToRun == null || operationsToRun.Length == 0)
            {
                throw new ArgumentException("At least one operation is required.", nameof(operations));
            }

            // Both ends go through EmailTriageRules.AsUtc before being wrapped, so the query
            // carries UTC offsets.
            DateTimeOffset from = new DateTimeOffset(EmailTriageRules.AsUtc(fromUtc));
            DateTimeOffset to = new DateTimeOffset(EmailTriageRules.AsUtc(toUtc));
            // An empty range, where start equals end, is also rejected.
            if (from >= to)
            {
                throw new ArgumentException("The start of the range must be before its end.", nameof(fromUtc));
            }
            // Limits the length of the range, not how far back it starts. A span of exactly
            // TenantAuditMaxDaysBack days passes; one tick more is rejected.
            if (to - from > TimeSpan.FromDays(TenantAuditMaxDaysBack))
            {
                throw new ArgumentException($"The range is at most {TenantAuditMaxDaysBack} days.", nameof(toUtc));
            }

            MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);

            // TenantId is nullable; an organization without one can't be queried.
            Guid tenantId = o365Settings.TenantId
                ?? throw new ArgumentException($"TenantId is null for item id {itemId} — cannot query audit logs.");

            DateTimeOffset now = DateTimeOffset.UtcNow;
            // The display name is the prefix plus the UTC creation time to the second, so queries
            // started within the same second get the same name.
            AuditLogQuery auditLogQuery = new AuditLogQuery
            {
                DisplayName = $"{MailAuditQueryNamePrefix} {now:yyyy-MM-dd HH:mm:ss}Z",
                FilterStartDateTime = from,
                FilterEndDateTime = to,
                OperationFilters = operationsToRun,
                UserPrincipalNameFilters = new[] { mailbox.Trim() }
            };

            // The tenant id is formatted as hyphenated lowercase ("D"). The created query comes
            // back to the caller.
            return mos.CreateAuditLogQuery(tenantId.ToString("D"), auditLogQuery);
        }

        #endregion

        /// <summary>
        /// Creates a CW ticket for a missing O365 user (paid but not in Entra).
        /// Idempotent - if an open ticket already exists for this AzureObjectId, returns its ID.
        /// </summary>
        public int? CreateMissingO365UserTicket(int orgItemId, OrganizationUserExtra user, ConnectWisePolicySettingsModel policy)
        {
            // Every outcome, including a handled failure, is written inside this task scope.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "CREATE_MISSING_O365_USER_TICKET"))
            {
                _taskManager.WriteParameter("OrgItemId", orgItemId);
                _taskManager.WriteParameter("UserPrincipalName", user.UserPrincipalName);

                try
                {
                    // A user without an object id can't be matched to a ticket record. Returns
                    // null, the same value used for failure.
                    if (string.IsNullOrEmpty(user.AzureObjectId))
                    {
                        _taskManager.Write($"User '{user.UserPrincipalName}' has empty AzureObjectId. Skipping.");
                        return null;
                    }

                    // Any recorded ticket for this object id short-circuits creation, and the
                    // first one's id is returned.
                    var existing = _connectWiseController.GetConnectWiseMissingO365UserTickets(orgItemId, new List<string> { user.AzureObjectId }, false);
                    if (existing.Any())
                    {
                        return existing.First().TicketId;
                    }

                    // Organization, then package, then owning user supply the ConnectWise company
                    // the ticket is filed under.
                    var org = _organizationController.Value.GetOrganization(orgItemId, true);
                    var package = _packageController.Value.GetPackage(org.PackageId);
                    var spaceUser = _userController.Value.GetUser(package.UserId);
                    // Organization-level ConnectWise settings take over when present; otherwise
                    // the passed policy is used.
                    var effectivePolicy = _connectWiseSyncService.GetConnectWiseSettingsForOrganization(orgItemId, policy) ?? policy;

                    ConnectWiseApiCreateTicketModel ticket = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = "Missing O365 User - " + user.UserPrincipalName,
                        InitialDescription = BuildMissingO365UserDescription(user),
                        CompanyIdentifier = spaceUser.ConnectWiseCompanyId,
                        BoardName = effectivePolicy.TicketMissingO365UsersBoardName,
                        TypeName = effectivePolicy.TicketMissingO365UsersTypeName,
                        SubTypeName = effectivePolicy.TicketMissingO365UsersSubTypeName,
                        StatusName = effectivePolicy.TicketMissingO365UsersStatusName,
                        PriorityName = effectivePolicy.TicketMissingO365UsersPriorityName,
                        BudgetHours = effectivePolicy.TicketMissingO365UsersBudgetHours
                    };

                    // The ticket is created in ConnectWise first. The local record written next is
                    // what later lookups and closing use to find it.
                    int ticketId = _connectWiseController.GetConnectWiseApiClient().CreateTicket(ticket);

                    _connectWiseController.AddConnectWiseMissingO365UserTicket(new ConnectWiseMissingO365UserTicket
                    {
                        ItemId = orgItemId,
                        TicketId = ticketId,
                        AzureObjectId = user.AzureObjectId,
                        UserPrincipalName = user.UserPrincipalName ?? string.Empty,
                        CreatedDate = _clock.GetCurrentInstant().ToDateTimeOffset().UtcDateTime,
                        IsTicketClosed = false
                    });

                    _taskManager.Write($"Created CW ticket #{ticketId} for missing user '{user.UserPrincipalName}'.");
                    return ticketId;
                }
                catch (Exception ex)
                {
                    // Any exception is logged with the user and organization, and null is
                    // returned.
                    _taskManager.WriteError(ex, $"Failed to create CW ticket for missing user '{user.UserPrincipalName}' in org {orgItemId}.");
                    return null;
                }
            }
        }

        /// <summary>
        /// Closes the CW ticket for a previously-missing O365 user who reappeared in the M365 sync.
        /// </summary>
        public void CloseMissingO365UserTicket(int orgItemId, string azureObjectId, ConnectWisePolicySettingsModel policy)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "CLOSE_MISSING_O365_USER_TICKET"))
            {
                _taskManager.WriteParameter("OrgItemId", orgItemId);
                _taskManager.WriteParameter("AzureObjectId", azureObjectId);

                try
                {
                    var openTickets = _connectWiseController.GetConnectWiseMissingO365UserTickets(orgItemId, new List<string> { azureObjectId }, false);
                    // Nothing recorded for this object id means there is nothing to close.
                    if (!openTickets.Any()) return;

                    // One client is shared by all matching tickets.
                    var client = _connectWiseController.GetConnectWiseApiClient();
                    foreach (var ticketInfo in openTickets)
                    {
                        try
                        {
                            // The ConnectWise status changes only when auto-close is enabled and a
                            // close status name is set.
                            if (policy.TicketMissingO365UsersAutoCloseEnabled && !string.IsNullOrEmpty(policy.TicketMissingO365UsersAutoCloseStatusName))
                            {
                                client.UpdateTicketStatus(ticketInfo.TicketId, policy.TicketMissingO365UsersAutoCloseStatusName);
                            }
                            // With auto-close disabled, the record still gets a resolved date but
                            // stays not closed, and the ticket in ConnectWise is left as it is.
                            ticketInfo.IsTicketClosed = policy.TicketMissingO365UsersAutoCloseEnabled;
                            ticketInfo.ResolvedDate = _clock.GetCurrentInstant().ToDateTimeOffset().UtcDateTime;
                            _connectWiseController.UpdateConnectWiseMissingO365UserTicket(ticketInfo);
                        }
                        catch (Exception ex)
                        {
                            // Per-ticket catch: one failure is logged and the remaining tickets
                            // are still processed.
                            _taskManager.WriteError(ex, $"Failed to auto-close CW ticket #{ticketInfo.TicketId} for org {orgItemId}.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Lookup or client failures are logged and not raised to the caller.
                    _taskManager.WriteError(ex, $"CloseMissingO365UserTicket failed for org {orgItemId}.");
                }
            }
        }

    }
}
