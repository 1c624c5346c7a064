using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// What a managed customer's Azure Backups for Microsoft 365 protection actually looks like.
    ///
    /// "Enabled" on the service status is not the same thing as "protecting". A tenant can have:
    ///   - the service on, but no protection policies at all;
    ///   - a protection policy that is Inactive;
    ///   - a policy that protects nothing.
    /// </summary>
    public class M365BackupProtectionOverview
    {
        /// <summary>
        /// Starts empty rather than null, so the derived totals and checks below read zero or false
        /// with no policies instead of throwing.
        /// </summary>
        public List<M365BackupProtectionPolicy> Policies { get; set; } = new List<M365BackupProtectionPolicy>();

        /// <summary>"enabled" or "disabled", or null if it could not be read.</summary>
        public string ServiceStatus { get; set; }

        /// <summary>
        /// Why the service is not enabled, e.g. none, serviceDisabled or invalidBillingProfile.
        /// </summary>
        public string DisableReason { get; set; }

        /// <summary>
        /// Who Microsoft bills for this tenant's backup, e.g. thirdparty (i.e. us).
        /// </summary>
        public string BackupServiceConsumer { get; set; }

        public DateTime? ServiceStatusLastModifiedDateTime { get; set; }
        public DateTime? RestoreAllowedTillDateTime { get; set; }
        public DateTime? GracePeriodDateTime { get; set; }

        /// <summary>The exact JSON the serviceStatus resource returned, for logging and diagnosis.</summary>
        public string RawServiceStatusJson { get; set; }

        public string ErrorMessage { get; set; }
        /// <summary>
        /// Any non-empty error marks the overview as failed; an empty string counts as success, the
        /// same as null.
        /// </summary>
        public bool Succeeded => string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Starts non-null so callers can log into it without a check.
        /// </summary>
        public ExternalLog Log { get; set; } = new ExternalLog();

        // ---- Derived totals across all policies -------------------------------------

        public int TotalUnits => Policies.Sum(p => p.UnitCount);
        /// <summary>
        /// Each policy contributes only its "protected" status count, so units in protectRequested
        /// or offboarding states never count here.
        /// </summary>
        public int ProtectedUnits => Policies.Sum(p => p.ProtectedUnitCount);

        /// <summary>Units the service itself could not read in the organisation.</summary>
        public int ErroredUnits => Policies.Sum(p => p.ErroredUnitCount);

        /// <summary>
        /// Is the service switched on AND without a reason to be off? Only "enabled" with no
        /// disable reason, or "none", counts.
        /// </summary>
        public bool IsServiceEnabled => string.Equals(ServiceStatus, "enabled", StringComparison.OrdinalIgnoreCase)
                                        && (string.IsNullOrEmpty(DisableReason) ||
                                            string.Equals(DisableReason, "none", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The service is enabled but at least one policy has been switched off.
        /// </summary>
        public bool HasInactivePolicyWhileEnabled =>
            IsServiceEnabled && Policies.Exists(p => p.IsInactive);

        /// <summary>
        /// All of the following must hold: the service is on, there is at least one
        /// policy, no policy is Inactive, and at least one unit is protected.
        /// </summary>
        public bool IsProtecting =>
            IsServiceEnabled
            && Policies.Count > 0
            && !Policies.Exists(p => p.IsInactive)
            && ProtectedUnits > 0;
    }

    /// <summary>
    /// One protection policy of the tenant.
    /// </summary>
    public class M365BackupProtectionPolicy
    {
        /// <summary>
        /// Matched case-insensitively against snapshot policy ids when checks are compared, so a
        /// change of case alone does not read as a removed policy.
        /// </summary>
        public string Id { get; set; }

        /// <summary>e.g. "DefaultPolicy"</summary>
        public string DisplayName { get; set; }

        /// <summary>exchange, oneDrive or sharePoint.</summary>
        public string Workload { get; set; }

        /// <summary>
        /// Microsoft's values are: active, updating, inactive.
        /// </summary>
        public string Status { get; set; }

        public DateTime? CreatedDateTime { get; set; }
        public DateTime? LastModifiedDateTime { get; set; }
        public string LastModifiedByApplication { get; set; }
        public string LastModifiedByUser { get; set; }

        /// <summary>
        /// Set independently of UnitCountsByStatus; nothing here forces the status counts to sum to
        /// this value.
        /// </summary>
        public int UnitCount { get; set; }

        /// <summary>
        /// Units of this policy that the service itself could not read in the organisation.
        /// </summary>
        public int ErroredUnitCount { get; set; }

        /// <summary>
        /// The individual protection units, each with the display name the service resolved
        /// for it. Null when only the summary was fetched.
        /// </summary>
        public List<M365BackupProtectionUnit> Units { get; set; }

        /// <summary>
        /// Set when the unit list could not be read at all, as distinct from simply not having
        /// been attempted (Units == null) or genuinely containing none (Units.Count == 0).
        /// </summary>
        public string UnitNameResolutionMessage { get; set; }

        /// <summary>Protected units of this policy, by either protection source.</summary>
        public int ProtectedUnitCount =>
            UnitCountsByStatus.TryGetValue("protected", out int n) ? n : 0;

        /// <summary>Inactive means the policy protects nothing right now, whatever it was before.</summary>
        public bool IsInactive =>
            string.Equals(Status, "inactive", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Updating is neither inactive nor a failure here; IsProtecting does not exclude it.
        /// </summary>
        public bool IsUpdating =>
            string.Equals(Status, "updating", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Both lists start empty, so AutoEnrolsNewItems is false rather than throwing when no
        /// rules were read.
        /// </summary>
        public List<string> RetentionSummary { get; set; } = new List<string>();
        public List<M365BackupInclusionRule> InclusionRules { get; set; } = new List<M365BackupInclusionRule>();

        /// <summary>
        /// Unit counts broken down by status: active, offboardRequested, offboarded,
        /// protectRequested, protected.
        /// </summary>
        public Dictionary<string, int> UnitCountsByStatus { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Keyed by source, such as "manual"; IsEntirelyManual matches that key exactly, so it
        /// depends on the key's case.
        /// </summary>
        public Dictionary<string, int> UnitCountsByProtectionSource { get; set; } = new Dictionary<string, int>();

        /// <summary>True if any dynamic inclusion rule is in force, ie units will be added without anyone having to do anything.</summary>
        public bool AutoEnrolsNewItems => InclusionRules.Exists(r => r.IsDynamic && r.IsInForce);

        /// <summary>True when every unit was added by hand. An empty policy is not entirely manual.</summary>
        public bool IsEntirelyManual =>
            UnitCount > 0 && UnitCountsByProtectionSource.TryGetValue("manual", out int manualUnitCount) && manualUnitCount == UnitCount;

        /// <summary>
        /// For logs; ProtectedUnitCount and AutoEnrolsNewItems are computed on each call.
        /// </summary>
        public override string ToString() =>
            $"{Workload}/{DisplayName} [{Status}] units={UnitCount} protected={ProtectedUnitCount} " +
            $"errored={ErroredUnitCount} autoEnrol={AutoEnrolsNewItems}";
    }

    /// <summary>
    /// A membership rule of a policy; only dynamic rules that are in force make AutoEnrolsNewItems
    /// true.
    /// </summary>
    public class M365BackupInclusionRule
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }

        /// <summary>active, updateRequested, completed, evaluationFailed</summary>
        public string Status { get; set; }

        /// <summary>
        /// True = dynamic (keeps enrolling new members as they are created), False = one-off.
        /// Null when not reported; that reads as not dynamic.
        /// </summary>
        public bool? IsAutoApplyEnabled { get; set; }

        /// <summary>
        /// The membership rule, e.g. (accountEnabled -eq true) and (assignedLicenses).
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// A null IsAutoApplyEnabled reads as false, so an unreported rule never counts as
        /// auto-enrolling.
        /// </summary>
        public bool IsDynamic => IsAutoApplyEnabled.GetValueOrDefault();
        public string ErrorCode { get; set; }

        /// <summary>Microsoft's status values are lower-camel-case ("completed"); anything else is still in flight or has failed.</summary>
        public bool HasBeenApplied => !string.IsNullOrEmpty(Status) && Status.StartsWith("completed", StringComparison.OrdinalIgnoreCase);

        /// <summary>In force means the service currently honours it when picking up new items into the policy.</summary>
        public bool IsInForce => HasBeenApplied
                                 || string.Equals(Status, "active", StringComparison.OrdinalIgnoreCase)
                                 || string.Equals(Status, "updateRequested", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A null status prints as "&lt;no status&gt;" so the log line always shows a placeholder.
        /// </summary>
        public override string ToString() => $"{DisplayName} [{Status ?? "<no status>"}] autoApply={IsAutoApplyEnabled}";
    }

    /// <summary>
    /// The slice of the protection state that is meaningful to compare over time. Mailbox and
    /// site names are excluded on purpose, so a renamed user never reads as a regression.
    /// </summary>
    public class M365BackupProtectionSnapshot
    {
        /// <summary>
        /// Set from DateTime.UtcNow in BuildSnapshot; Compare measures the stuck-enrolling window
        /// from the previous value.
        /// </summary>
        public DateTime CapturedDateTimeUtc { get; set; }
        public string ServiceStatus { get; set; }
        public string DisableReason { get; set; }

        /// <summary>
        /// Compared with IsOurs; only "thirdparty", ignoring case, counts as ours.
        /// </summary>
        public string BackupServiceConsumer { get; set; }
        public int TotalUnits { get; set; }
        public int ProtectedUnits { get; set; }

        /// <summary>Our app's status on this tenant.</summary>
        public string OurAppStatus { get; set; }

        /// <summary>
        /// Both lists start empty so an older snapshot without them still compares without null
        /// checks.
        /// </summary>
        public List<M365BackupPolicySnapshot> Policies { get; set; } = new List<M365BackupPolicySnapshot>();
        public List<string> FindingKeys { get; set; } = new List<string>();

        public override string ToString() =>
            $"{CapturedDateTimeUtc:u}: {ServiceStatus}/{DisableReason} consumer={BackupServiceConsumer} " +
            $"units {ProtectedUnits}/{TotalUnits} policies={Policies.Count}";
    }

    /// <summary>
    /// Per-policy slice that is compared over time; the offboarding and protectRequested counts are
    /// taken at capture, because the status breakdown is not kept.
    /// </summary>
    public class M365BackupPolicySnapshot
    {
        public string PolicyId { get; set; }
        public string Workload { get; set; }
        public string DisplayName { get; set; }
        public string Status { get; set; }
        public int UnitCount { get; set; }
        public int ProtectedUnitCount { get; set; }
        public bool AutoEnrolsNewItems { get; set; }

        /// <summary>Units being removed (offboardRequested or offboarded).</summary>
        public int OffboardingUnitCount { get; set; }

        /// <summary>Units whose protection has been requested but is not yet in force.</summary>
        public int ProtectRequestedUnitCount { get; set; }

        /// <summary>
        /// Shows protected against total units for log lines.
        /// </summary>
        public override string ToString() => $"{Workload}/{DisplayName} [{Status}] {ProtectedUnitCount}/{UnitCount}";
    }

    /// <summary>
    /// One problem with a tenant's protection, phrased for a person.
    /// </summary>
    public class M365BackupRegressionFinding
    {
        /// <summary>
        /// Kind and PolicyId together form Key, so two findings of the same kind on one policy
        /// share a key.
        /// </summary>
        public M365BackupRegressionKind Kind { get; set; }
        public M365BackupRegressionSeverity Severity { get; set; }

        /// <summary>Empty for tenant-wide findings.</summary>
        public string PolicyId { get; set; }
        /// <summary>
        /// Empty on tenant-wide findings, like PolicyId.
        /// </summary>
        public string Workload { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Either value may be left unset; ToString adds the "was/now" suffix only when at least
        /// one is non-empty.
        /// </summary>
        public string PreviousValue { get; set; }
        public string CurrentValue { get; set; }

        /// <summary>New on this check, rather than seen before.</summary>
        public bool IsNew { get; set; } = true;

        /// <summary>
        /// Tenant-wide findings have a null PolicyId, giving keys such as "ServiceDisabled|". Both
        /// ServiceDisabled findings therefore share one key.
        /// </summary>
        public string Key => $"{Kind}|{PolicyId}";

        /// <summary>
        /// Omits the change suffix when both values are empty, so one-sided findings still show
        /// "was ''" or "now ''".
        /// </summary>
        public override string ToString() =>
            $"[{Severity}] {Kind}: {Message}" +
            (string.IsNullOrEmpty(PreviousValue) && string.IsNullOrEmpty(CurrentValue)
                ? string.Empty : $" (was '{PreviousValue}', now '{CurrentValue}')");
    }

    /// <summary>
    /// The result of checking one organisation's backup protection against its last known state.
    /// </summary>
    public class M365BackupRegressionReport
    {
        /// <summary>
        /// Identifies the organisation in ToString; the report does not use it otherwise.
        /// </summary>
        public int OrgItemId { get; set; }
        public string OrgName { get; set; }
        public DateTime CheckedDateTimeUtc { get; set; }

        /// <summary>
        /// Compare and JudgeCurrentState both read Current without a null check, so it must be set
        /// before either is called.
        /// </summary>
        public M365BackupProtectionSnapshot Current { get; set; }

        /// <summary>Null on the first check, which only establishes a baseline.</summary>
        public M365BackupProtectionSnapshot Previous { get; set; }

        /// <summary>
        /// The last known state had policies, units or an enabled service.
        /// </summary>
        public bool WasPreviouslyOnboarded =>
            Previous != null &&
            (Previous.Policies.Count > 0 || Previous.TotalUnits > 0 ||
             string.Equals(Previous.ServiceStatus, "enabled", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A failed report never requires an alert, whatever findings it carries.
        /// </summary>
        public string ErrorMessage { get; set; }
        public bool Succeeded => string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// The same condition under which Compare returns without adding anything.
        /// </summary>
        public bool IsFirstObservation => Previous == null;
        public List<M365BackupRegressionFinding> Findings { get; set; } = new List<M365BackupRegressionFinding>();
        public List<string> ClearedFindingKeys { get; set; } = new List<string>();

        /// <summary>
        /// Both scan Findings on every call; neither is cached.
        /// </summary>
        public bool HasCritical => Findings.Exists(f => f.Severity == M365BackupRegressionSeverity.Critical);
        public bool HasWarnings => Findings.Exists(f => f.Severity == M365BackupRegressionSeverity.Warning);

        /// <summary>Any finding this check raised that was NOT already outstanding on an earlier one.</summary>
        public bool HasNewFindings => Findings.Exists(f => f.IsNew && f.Severity != M365BackupRegressionSeverity.Ok);

        // An alert is due only for new findings or findings that have cleared.
        public bool RequiresAlert => Succeeded && (HasNewFindings || ClearedFindingKeys.Count > 0);

        /// <summary>
        /// True when backups are not running for this tenant and have never been running.
        /// </summary>
        public bool IsNotOnboarded { get; set; }

        /// <summary>
        /// Builds a new list on each call.
        /// </summary>
        public List<M365BackupRegressionFinding> CriticalFindings =>
            Findings.Where(f => f.Severity == M365BackupRegressionSeverity.Critical).ToList();

        /// <summary>
        /// The error is appended only when one is set.
        /// </summary>
        public override string ToString() =>
            $"{OrgName} ({OrgItemId}): {Findings.Count} finding(s), " +
            $"critical={CriticalFindings.Count}" +
            (string.IsNullOrEmpty(ErrorMessage) ? string.Empty : " error=" + ErrorMessage);
    }

    /// <summary>Builds protection snapshots and raises findings from them.</summary>
    public static class M365BackupRegressionAnalyzer
    {
        // Default share of protected units that may be lost before it counts as a collapse.
        public const double DefaultCollapseFraction = 0.10;

        /// <summary>
        /// How long between two checks a policy may sit with units in "protectRequested",
        /// without that count coming down, before that becomes a finding in its own right.
        /// </summary>
        public static readonly TimeSpan StuckEnrollingAfter = TimeSpan.FromHours(24);

        /// <summary>Builds the comparable snapshot from an already-fetched overview.</summary>
        public static M365BackupProtectionSnapshot BuildSnapshot(M365BackupProtectionOverview overview)
        {
            // Stamps the capture time at build time, not at fetch time, so a slow fetch makes the
            // snapshot look newer than its data.
            return new M365BackupProtectionSnapshot
            {
                CapturedDateTimeUtc = DateTime.UtcNow,
                ServiceStatus = overview.ServiceStatus,
                DisableReason = overview.DisableReason,
                BackupServiceConsumer = overview.BackupServiceConsumer,
                TotalUnits = overview.TotalUnits,
                ProtectedUnits = overview.ProtectedUnits,
                Policies = overview.Policies.Select(p => new M365BackupPolicySnapshot
                {
                    PolicyId = p.Id,
                    Workload = p.Workload,
                    DisplayName = p.DisplayName,
                    Status = p.Status,
                    UnitCount = p.UnitCount,
                    ProtectedUnitCount = p.ProtectedUnitCount,
                    AutoEnrolsNewItems = p.AutoEnrolsNewItems,
                    OffboardingUnitCount = CountStatuses(p, "offboardRequested", "offboarded"),
                    ProtectRequestedUnitCount = CountStatuses(p, "protectRequested")
                }).ToList()
            };
        }

        /// <summary>Sum of the unit counts whose status is one of the given values, case-insensitively.</summary>
        public static int CountStatuses(M365BackupProtectionPolicy policy, params string[] statuses) =>
            policy.UnitCountsByStatus
                  .Where(kv => statuses.Any(st => string.Equals(kv.Key, st, StringComparison.OrdinalIgnoreCase)))
                  .Sum(kv => kv.Value);

        /// <summary>
        /// Puts findings onto the report by comparing against the last known snapshot.
        ///
        /// Does nothing without a previous snapshot — a tenant with no history is never treated
        /// as having regressed from any fixed baseline, only from its own.
        /// </summary>
        public static void Compare(M365BackupRegressionReport report, double collapseFraction)
        {
            // Compare expects Current to be set; only Previous may be null.
            M365BackupProtectionSnapshot previous = report.Previous;
            M365BackupProtectionSnapshot current = report.Current;

            if (previous == null)
                return;

            // Measured from when the previous snapshot was captured.
            DateTime stuckSince = previous.CapturedDateTimeUtc;
            // Judged from the two capture times only. With checks 12h apart nothing is reported;
            // with checks 30h apart a count that stayed at 5 is reported.
            if (current.CapturedDateTimeUtc - stuckSince >= StuckEnrollingAfter)
            {
                foreach (M365BackupPolicySnapshot policy in current.Policies.Where(p => p.ProtectRequestedUnitCount > 0))
                {
                    // A policy not in the previous snapshot yields null here and raises no stuck
                    // finding.
                    M365BackupPolicySnapshot before = previous.Policies.FirstOrDefault(p =>
                        string.Equals(p.PolicyId, policy.PolicyId, StringComparison.OrdinalIgnoreCase));

                    // "And did not come down between checks" rather than "is still there": a
                    // falling count is the queue draining, which is the opposite of stuck.
                    // Equal or rising is the finding.
                    if (before != null && before.ProtectRequestedUnitCount <= policy.ProtectRequestedUnitCount)
                    {
                        // Added on every check that passes the test, so a queue that stays stuck
                        // keeps the same Key from one check to the next.
                        report.Findings.Add(new M365BackupRegressionFinding
                        {
                            Kind = M365BackupRegressionKind.UnitsStuckEnrolling,
                            Severity = M365BackupRegressionSeverity.Warning,
                            Message =
                                $"{policy.ProtectRequestedUnitCount} unit(s) of the {policy.Workload} policy " +
                                $"'{policy.DisplayName}' have been 'protectRequested' since at least {stuckSince:u}. " +
                                $"They are not protected and are not progressing.",
                            PreviousValue = before.ProtectRequestedUnitCount.ToString(),
                            CurrentValue = policy.ProtectRequestedUnitCount.ToString(),
                            PolicyId = policy.PolicyId,
                            Workload = policy.Workload
                        });
                    }
                    // not in the snapshot is treated as nothing — no finding
                }
            }

            // Fires only on a change from ours to not ours. A tenant that was never ours raises
            // nothing here; that case is handled by BillingNotBound in JudgeCurrentState.
            if (M365BackupRegressionAnalyzer.IsOurs(previous.BackupServiceConsumer)
                && !M365BackupRegressionAnalyzer.IsOurs(current.BackupServiceConsumer))
            {
                report.Findings.Add(new M365BackupRegressionFinding
                {
                    Kind = M365BackupRegressionKind.ControllershipLost,
                    Severity = M365BackupRegressionSeverity.Critical,
                    Message =
                        "TalleRex is no longer the Backup Storage Controller for this tenant. Another " +
                        "vendor's application has taken controllership, and Microsoft cannot transfer it " +
                        "back automatically.",
                    PreviousValue = previous.BackupServiceConsumer,
                    CurrentValue = current.BackupServiceConsumer
                });
            }

            // Only a change from enabled counts. A tenant that stays disabled does not re-raise
            // this finding.
            if (M365BackupRegressionAnalyzer.IsEnabled(previous.ServiceStatus)
                && !M365BackupRegressionAnalyzer.IsEnabled(current.ServiceStatus))
            {
                report.Findings.Add(new M365BackupRegressionFinding
                {
                    Kind = M365BackupRegressionKind.ServiceDisabled,
                    Severity = M365BackupRegressionSeverity.Critical,
                    Message =
                        $"The tenant's backup service changed from '{previous.ServiceStatus}' to " +
                        $"'{current.ServiceStatus}'. Backups are not running.",
                    PreviousValue = previous.ServiceStatus,
                    CurrentValue = current.ServiceStatus
                });
            }

            // Guarding on previous > 0 keeps the division below from dividing by zero.
            if (previous.ProtectedUnits > 0 && current.ProtectedUnits < previous.ProtectedUnits)
            {
                // Example: from 200 to 170 gives 30 lost, 0.15, which is at or above the default
                // 0.10 and so is critical; from 200 to 190 gives 0.05, which raises nothing.
                int lost = previous.ProtectedUnits - current.ProtectedUnits;
                double fraction = (double)lost / previous.ProtectedUnits;

                // Losing everything is always critical; losing some only when it is a lot.
                if (current.ProtectedUnits == 0 || fraction >= collapseFraction)
                {
                    // No PolicyId: this is tenant-wide.
                    report.Findings.Add(new M365BackupRegressionFinding
                    {
                        Kind = M365BackupRegressionKind.ProtectionCollapsed,
                        Severity = M365BackupRegressionSeverity.Critical,
                        Message = current.ProtectedUnits == 0
                            ? $"Protected units fell from {previous.ProtectedUnits} to zero. Nothing in this " +
                              $"tenant is being backed up."
                            : $"Protected units fell from {previous.ProtectedUnits} to {current.ProtectedUnits} " +
                              $"({lost} lost, {fraction:P0} of coverage).",
                        PreviousValue = previous.ProtectedUnits.ToString(),
                        CurrentValue = current.ProtectedUnits.ToString()
                    });
                }
            }

            // A policy that was in the last snapshot but is no longer present.
            foreach (M365BackupPolicySnapshot gone in previous.Policies.Where(p =>
                         !current.Policies.Any(c => string.Equals(c.PolicyId, p.PolicyId, StringComparison.OrdinalIgnoreCase))))
            {
                // One finding for each vanished policy, keyed by its id, so several can appear at
                // once.
                report.Findings.Add(new M365BackupRegressionFinding
                {
                    Kind = M365BackupRegressionKind.PolicyDisappeared,
                    Severity = M365BackupRegressionSeverity.Critical,
                    Message =
                        $"The {gone.Workload} protection policy '{gone.DisplayName}' no longer exists. " +
                        $"It was protecting {gone.ProtectedUnitCount} unit(s).",
                    PreviousValue = $"{gone.Status} ({gone.ProtectedUnitCount}/{gone.UnitCount})",
                    CurrentValue = "absent",
                    PolicyId = gone.PolicyId,
                    Workload = gone.Workload
                });
            }
        }

        /// <summary>
        /// Judges the current state by itself, without a previous snapshot.
        ///
        /// Everything here is reported the first time it is seen, even on a tenant that has
        /// never been snapshotted: an inactive policy protects nothing whether or not we have
        /// seen it before.
        /// </summary>
        public static void JudgeCurrentState(M365BackupRegressionReport report)
        {
            // These checks do not depend on Previous, so they run on the first observation too.
            M365BackupProtectionSnapshot current = report.Current;

            // Our status says we are in control but Microsoft does not bill us: the
            // binding never landed.
            if (string.Equals(current.OurAppStatus, "Active", StringComparison.OrdinalIgnoreCase)
                && !M365BackupRegressionAnalyzer.IsOurs(current.BackupServiceConsumer))
            {
                // Tenant-wide; a null consumer is shown as "unknown" in the message.
                report.Findings.Add(new M365BackupRegressionFinding
                {
                    Kind = M365BackupRegressionKind.BillingNotBound,
                    Severity = M365BackupRegressionSeverity.Critical,
                    Message =
                        "TalleRex is the active Backup Storage Controller but the tenant's backup " +
                        "service is still billed '" + (current.BackupServiceConsumer ?? "unknown") +
                        "', not third-party. The billing binding was never made; protection will be " +
                        "(or has been) deactivated. Run 'Enable backup billing' or resume the onboarding.",
                    CurrentValue = current.BackupServiceConsumer
                });
            }

            // A unit being offboarded is NOT a cosmetic status: its backups are being deleted.
            if (current.Policies.Any(p => p.OffboardingUnitCount > 0))
            {
                // One finding for each affected policy; the Any check above only skips the loop
                // when no policy is offboarding.
                foreach (M365BackupPolicySnapshot policy in current.Policies.Where(p => p.OffboardingUnitCount > 0))
                {
                    report.Findings.Add(new M365BackupRegressionFinding
                    {
                        Kind = M365BackupRegressionKind.UnitsOffboarding,
                        Severity = M365BackupRegressionSeverity.Critical,
                        Message =
                            $"{policy.OffboardingUnitCount} unit(s) of the {policy.Workload} policy " +
                            $"'{policy.DisplayName}' are being offboarded. Their backups are being deleted.",
                        CurrentValue = policy.OffboardingUnitCount.ToString(),
                        PolicyId = policy.PolicyId,
                        Workload = policy.Workload
                    });
                }
            }

            // Compared case-insensitively with the raw reason; other disable reasons raise nothing
            // here.
            if (string.Equals(current.DisableReason, "invalidBillingProfile", StringComparison.OrdinalIgnoreCase))
            {
                report.Findings.Add(new M365BackupRegressionFinding
                {
                    Kind = M365BackupRegressionKind.BillingProfileInvalid,
                    Severity = M365BackupRegressionSeverity.Critical,
                    Message =
                        "Microsoft reports no valid billing profile for this tenant's backup. Protection " +
                        "policies are deactivated until a billing policy bound to TalleRex's application " +
                        "exists in the customer's own tenant.",
                    CurrentValue = current.DisableReason
                });
            }

            // Shares its kind and empty PolicyId with the ServiceDisabled finding from Compare, so
            // both yield the same Key.
            if (string.Equals(current.DisableReason, "controllerServiceAppDeleted", StringComparison.OrdinalIgnoreCase))
            {
                report.Findings.Add(new M365BackupRegressionFinding
                {
                    Kind = M365BackupRegressionKind.ServiceDisabled,
                    Severity = M365BackupRegressionSeverity.Critical,
                    Message =
                        "The registered controller application has been deleted from this tenant, " +
                        "so the backup service is disabled.",
                    CurrentValue = current.DisableReason
                });
            }

            // Each policy can raise both an inactive finding and a coverage-drift finding.
            foreach (M365BackupPolicySnapshot policy in current.Policies)
            {
                // An inactive policy under a disabled service is not flagged here.
                if (M365BackupRegressionAnalyzer.IsEnabled(current.ServiceStatus)
                    && string.Equals(policy.Status, "inactive", StringComparison.OrdinalIgnoreCase))
                {
                    report.Findings.Add(new M365BackupRegressionFinding
                    {
                        Kind = M365BackupRegressionKind.PolicyInactive,
                        Severity = M365BackupRegressionSeverity.Critical,
                        Message =
                            $"The {policy.Workload} policy '{policy.DisplayName}' is inactive while the " +
                            $"backup service is enabled, so none of its {policy.UnitCount} unit(s) are " +
                            $"protected. Re-enabling the service does not reactivate policies.",
                        CurrentValue = policy.Status,
                        PolicyId = policy.PolicyId,
                        Workload = policy.Workload
                    });
                }

                // A policy with units but no dynamic inclusion rule in force does not pick up new items.
                if (!policy.AutoEnrolsNewItems && policy.UnitCount > 0)
                {
                    // Policies with no units are skipped, so an empty policy never drifts.
                    report.Findings.Add(new M365BackupRegressionFinding
                    {
                        Kind = M365BackupRegressionKind.CoverageDrift,
                        Severity = M365BackupRegressionSeverity.Warning,
                        Message =
                            $"The {policy.Workload} policy '{policy.DisplayName}' has no dynamic " +
                            $"inclusion rule in force, so new mailboxes, drives or sites are not " +
                            $"protected automatically. Coverage will drift as the customer adds people.",
                        PolicyId = policy.PolicyId,
                        Workload = policy.Workload
                    });
                }
            }
        }

        /// <summary>True when an error message carries a Forbidden (403) status, which points at a missing permission grant.</summary>
        public static bool LooksLikeMissingConsent(string errorMessage)
        {
            // Null or empty means there is no evidence of a 403.
            if (string.IsNullOrEmpty(errorMessage))
                return false;

            // Plain substring matches on the message text, so any message containing "(403)"
            // counts.
            return errorMessage.IndexOf("StatusCode=Forbidden", StringComparison.OrdinalIgnoreCase) >= 0
                   || errorMessage.IndexOf("(403)", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Null and every other value read as not ours.
        /// </summary>
        public static bool IsOurs(string consumer) =>
            string.Equals(consumer, "thirdparty", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Ignores DisableReason, unlike IsServiceEnabled on the overview.
        /// </summary>
        public static bool IsEnabled(string serviceStatus) =>
            string.Equals(serviceStatus, "enabled", StringComparison.OrdinalIgnoreCase);
    }
}
