using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    using Log = TalleRex.Base.Log.Log;
    public class DeviceAutoDeepDiveService : IDeviceAutoDeepDiveService
    {
        private readonly IDbContextFactory _dbContextFactory;
        private readonly WindowsAgentDataProvider _windowsAgentDataProvider;
        private readonly Defer<IWindowsAgentController> _windowsAgent;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IDeviceDiagnosticBundleService> _bundles;
        private readonly Defer<IDeviceDiagnosticAnalysisService> _analysis;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizations;
        private readonly Defer<IDeviceDiagnosisTicketService> _tickets;
        private readonly Defer<IDeviceStatsService> _deviceStats;

        private const int MaxOrganizationsInCapAlert = 50;

        public DeviceAutoDeepDiveService(
            IDbContextFactory dbContextFactory,
            WindowsAgentDataProvider windowsAgentDataProvider,
            Defer<IWindowsAgentController> windowsAgent,
            Defer<IUserController> userController,
            Defer<IDeviceDiagnosticBundleService> bundles,
            Defer<IDeviceDiagnosticAnalysisService> analysis,
            ITaskManager taskManager,
            Defer<IOrganizationController> organizations,
            Defer<IDeviceDiagnosisTicketService> tickets,
            Defer<IDeviceStatsService> deviceStats)
        {
            _deviceStats = deviceStats;
            _organizations = organizations;
            _tickets = tickets;
            _dbContextFactory = dbContextFactory;
            _windowsAgentDataProvider = windowsAgentDataProvider;
            _windowsAgent = windowsAgent;
            _userController = userController;
            _bundles = bundles;
            _analysis = analysis;
            _taskManager = taskManager;
        }

        public void OnBandRecorded(int deviceId, DexBand? previousBand, DexScoreResult score)
        {
            // Detached from the request: a failure here must never break the score store that
            // called it, and must never stop the next tick's evaluation.
            try
            {
                Evaluate(deviceId, previousBand, score);
            }
            catch (Exception ex)
            {
                Log.WriteError("Automatic deep-dive evaluation failed for device " + deviceId, ex);
            }
        }

        private void Evaluate(int deviceId, DexBand? previousBand, DexScoreResult score)
        {
            using (var db = _dbContextFactory.Create())
            {
                var device = db.Device.FirstOrDefault(d => d.ID == deviceId && !d.Deleted);
                if (device == null)
                    return;

                var policy = ResolvePolicy(deviceId);
                var state = db.DeviceAutoDeepDiveState.FirstOrDefault(s => s.DeviceId == deviceId);

                // The device's service level. Coverage is a coverage question, not a setting of
                // ours, so an uncovered or unidentified organization is held rather than guessed.
                var organization = ResolveServiceLevel(device.ItemID);

                var deviceSettings = ReadDeviceSettings(deviceId);
                // An exclusion is only known when the settings could be read. A null from
                // ReadDeviceSettings means the device is not excluded.
                var excludedDescription = deviceSettings?.AutoDiagnosisExcluded == true
                    ? DescribeExclusion(deviceSettings)
                    : null;

                var input = new DeepDiveTriggerInput
                {
                    NowUtc = DateTime.UtcNow,
                    Excluded = excludedDescription != null,
                    ExclusionDescription = excludedDescription,
                    OrganizationServiceLevelId = organization?.Id,
                    OrganizationServiceLevelName = organization?.Name,
                    EnabledForDevice = ResolveEligibility(deviceSettings, policy),
                    Policy = policy,
                    PreviousBand = previousBand,
                    NewBand = score.Band,
                    Score = score.Overall,
                    ReasonSummary = DescribeReasons(score),
                    PendingBand = state?.PendingBand.HasValue == true ? (DexBand)state.PendingBand.Value : (DexBand?)null,
                    PendingFromBand = state?.PendingFromBand.HasValue == true ? (DexBand)state.PendingFromBand.Value : (DexBand?)null,
                    PendingSinceUtc = state?.PendingSinceUtc,
                    LastFiredUtc = state?.LastFiredUtc
                };

                DeepDiveTriggerEvaluation evaluation = DeepDiveTriggerEvaluator.Evaluate(input);

                // Storage and concurrency only matter when a collection is about to be made, which
                // is rare - do not count bundles on every band transition of every device.
                if (evaluation.ShouldCollect)
                {
                    input.NewestBundleAgeHours = NewestBundleAgeHours(db, deviceId);
                    input.AutomaticInLastHourForOrganization = CountRecentAutomatic(db, device.ItemID);
                    input.AutomaticInLastHourPlatform = CountRecentAutomatic(db, null);
                    input.AutomaticInFlightForOrganization = CountInFlightAutomatic(db, device.ItemID);
                    input.AutomaticInFlightPlatform = CountInFlightAutomatic(db, null);
                    // Evaluated a second time because the storage, rate and in-flight figures are
                    // only filled in after a first pass says Collect. The second pass can still
                    // turn Collect into ReuseRecentBundle or HoldForLimit, so only its result is
                    // stored and acted on.
                    evaluation = DeepDiveTriggerEvaluator.Evaluate(input);
                }

                // The state row is created here even when nothing is collected, so every evaluated
                // device keeps a LastDecision. ReportCapped depends on that row when it counts
                // refusals by LastDecisionUtc.
                state = Upsert(db, deviceId, state);
                ApplyDecision(state, evaluation, input.NowUtc, score.Band);
                // The decision and the pending episode are saved before any collection or analysis
                // is requested. A failure in the task that follows therefore never rolls back the
                // recorded decision or the hysteresis state.
                db.SaveChanges();

                switch (evaluation.Decision)
                {
                    case DeepDiveTriggerDecision.Collect:
                        RequestCollection(device.ItemID, deviceId, device.Guid, evaluation.Reason);
                        break;
                    case DeepDiveTriggerDecision.ReuseRecentBundle:
                        AnalyseNewestBundle(db, deviceId, device.ItemID, evaluation.Reason);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one evaluation onto the device's state row. The caller owns saving it, so this
        /// method touches no database.
        /// </summary>
        public static void ApplyDecision(
            DeviceAutoDeepDiveStateEntity state, DeepDiveTriggerEvaluation evaluation,
            DateTime nowUtc, DexBand band)
        {
            // Stored as a byte, so every DeepDiveTriggerDecision value must fit in 0-255.
            // ReportCapped compares against the same byte casts.
            state.LastDecision = (byte)evaluation.Decision;
            state.LastDecisionUtc = nowUtc;
            state.LastDecisionReason = Truncate(evaluation.Reason);

            // Only HoldForHysteresis carries a pending episode forward. Here PendingBand,
            // PendingFromBand and PendingSinceUtc are expected to have values, because .Value
            // throws on null.
            if (evaluation.Decision == DeepDiveTriggerDecision.HoldForHysteresis)
            {
                state.PendingBand = (byte)evaluation.PendingBand.Value;
                state.PendingFromBand = (byte)evaluation.PendingFromBand.Value;
                state.PendingSinceUtc = evaluation.PendingSinceUtc;
            }
            else
            {
                // A collection that has happened - or that no longer applies - ends the episode.
                state.PendingBand = null;
                state.PendingFromBand = null;
                state.PendingSinceUtc = null;
            }

            // LastFiredUtc moves only on Collect, never on ReuseRecentBundle. The evaluator reads
            // it back as LastFiredUtc on the next band change.
            if (evaluation.Decision == DeepDiveTriggerDecision.Collect)
            {
                state.LastFiredUtc = nowUtc;
                state.LastFiredBand = (byte)band;
                state.LastFiredReason = Truncate(evaluation.Reason);
            }
        }

        private DeviceSettings ReadDeviceSettings(int deviceId)
        {
            try
            {
                return _windowsAgent.Value.GetDeviceSettings(deviceId);
            }
            catch (Exception ex)
            {
                // Reading the flag must never block a trigger - a device we cannot read is treated
                // exactly as a device that was never opted, which is what skipping would do anyway.
                Log.WriteWarning(
                    "Could not read the settings of device " + deviceId +
                    "; treated as not excluded and inheriting the auto deep-dive policy: " + ex.Message);
                // A null here is also what Evaluate sees for a device with no settings, so both
                // cases follow the policy.
                return null;
            }
        }

        public static string DescribeExclusion(DeviceSettings settings)
        {
            // Example: "Accepted problem - excluded from automatic diagnosis by x on 2024-01-31:
            // reason". Without a reason the text ends with a period instead.
            var description = "Accepted problem - excluded from automatic diagnosis";

            if (!string.IsNullOrWhiteSpace(settings.AutoDiagnosisExclusionUpdatedBy))
                description += " by " + settings.AutoDiagnosisExclusionUpdatedBy;

            if (settings.AutoDiagnosisExclusionUpdatedOnUtc.HasValue)
                description += " on " + settings.AutoDiagnosisExclusionUpdatedOnUtc.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            if (!string.IsNullOrWhiteSpace(settings.AutoDiagnosisExclusionReason))
                return description + ": " + settings.AutoDiagnosisExclusionReason.Trim();

            return description + ".";
        }

        /// <summary>
        /// Per-device - the technician's own choice, ahead of the policy.
        /// </summary>
        private static bool ResolveEligibility(DeviceSettings settings, DeviceAutoDeepDivePolicy policy)
        {
            var perDevice = settings?.AutoDeepDiveEnabled;

            // A per-device true or false always wins. Only a null, or unreadable settings, falls
            // through to the policy's Enabled.
            return perDevice ?? policy.Enabled;
        }

        /// <summary>
        /// The effective automatic deep-dive policy for one device.
        /// </summary>
        public DeviceAutoDeepDivePolicy GetEffectivePolicy(int deviceId)
        {
            // Clamped is applied only to the policy returned for display. Evaluate uses the
            // unclamped ResolvePolicy result.
            var policy = ResolvePolicy(deviceId).Clamped();

            int? orgItemId;
            using (var db = _dbContextFactory.Create())
            {
                // A missing device yields a null ItemID, which ResolveServiceLevel reports as not
                // covered.
                orgItemId = db.Device
                    .Where(d => d.ID == deviceId)
                    .Select(d => d.ItemID)
                    .FirstOrDefault();
            }

            var organization = ResolveServiceLevel(orgItemId);

            policy.ServiceLevelCovered = policy.Covers(organization?.Id);
            policy.ServiceLevelName = organization?.Name;

            return policy;
        }

        /// <summary>
        /// Coverage only, without the caps and without any device - so the organization settings
        /// page can say, up front, that automatic diagnosis will not run for one of its devices.
        /// </summary>
        public bool IsServiceLevelCovered(int? orgItemId)
        {
            var organization = ResolveServiceLevel(orgItemId);

            // A null service level is never covered, even if the covered list happens to contain
            // the ID it would have had.
            return organization != null && ResolveCoveredServiceLevels().Contains(organization.Id);
        }

        /// <summary>
        /// The service level of the device's organization, or <c>null</c> when the device has no
        /// organization, the organization has no service level, or it cannot be read. Callers treat
        /// <c>null</c> as not covered - an unidentified organization is never covered.
        /// </summary>
        private OrganizationServiceLevel ResolveServiceLevel(int? orgItemId)
        {
            // Zero, negative and missing organization IDs are never looked up. They go straight to
            // null, which means not covered.
            if (orgItemId == null || orgItemId.Value <= 0)
                return null;

            try
            {
                var organizationServiceLevel = _organizations.Value.GetOrganizationServiceLevelByOrgId(orgItemId.Value);

                // The controller returns an empty instance rather than null when there is none.
                return organizationServiceLevel == null || organizationServiceLevel.Id <= 0
                    ? null
                    : organizationServiceLevel;
            }
            catch (Exception ex)
            {
                // Hold rather than guess: there is no safe default for which organization pays for
                // RMM, and an uncovered organization would otherwise be collected.
                Log.WriteWarning(
                    "Could not read the service level of organization " + orgItemId.Value +
                    "; automatic deep dives are held: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The service level IDs the platform pays for, read from the stored platform policy.
        /// </summary>
        private List<int> ResolveCoveredServiceLevels()
        {
            return ParseCoveredServiceLevels(ReadPlatformSettings());
        }

        // The tick cannot afford a list-all-levels and compare-by-label lookup for every band a
        // device moves through - so the covered levels are the stored IDs, and the labels are only
        // read when something must be text: the policy page, the task and a ticket.

        private static List<int> ParseCoveredServiceLevels(UserSettings platform)
        {
            return DeviceAutoDeepDivePolicy.ParseServiceLevelIds(platform?[UserSettings.DEVICE_AUTO_DEEPDIVE_COVERED_SERVICE_LEVELS]);
        }

        private UserSettings ReadPlatformSettings()
        {
            try
            {
                // User 1 is read as the platform account. Coverage and platform caps always come
                // from there, whoever owns the device.
                return _userController.Value.GetUserSettingsBehalfOfUser(
                    1, UserSettings.DEVICE_AUTO_DEEPDIVE_POLICY);
            }
            catch (Exception ex)
            {
                Log.WriteWarning("Could not read the platform auto deep-dive policy: " + ex.Message + ". Nobody is covered.");
                return null;
            }
        }

        private void ApplyPlatformSettings(DeviceAutoDeepDivePolicy policy)
        {
            var platform = ReadPlatformSettings();

            policy.CoveredServiceLevelIds = ParseCoveredServiceLevels(platform);

            // When the platform settings cannot be read, the platform caps fall back to 100 per
            // hour and 25 concurrent, but the covered list comes back from an unreadable value.
            policy.MaxPerHourPlatform = platform?.GetInt(
                UserSettings.DEVICE_AUTO_DEEPDIVE_MAX_PER_HOUR_PLATFORM, 100) ?? 100;

            policy.MaxConcurrentPlatform = platform?.GetInt(
                UserSettings.DEVICE_AUTO_DEEPDIVE_MAX_CONCURRENT_PLATFORM, 25) ?? 25;
        }

        /// <summary>
        /// The policy in force for <paramref name="deviceId"/>, from its owner's settings (and so
        /// from that user's own account, tenant, reseller or platform, per <c>ResolveOwnerUserId</c>).
        /// </summary>
        private DeviceAutoDeepDivePolicy ResolvePolicy(int deviceId)
        {
            try
            {
                var ownerUserId = ResolveOwnerUserId(deviceId);

                var settings = _userController.Value.GetUserSettingsBehalfOfUser(
                    ownerUserId, UserSettings.DEVICE_AUTO_DEEPDIVE_POLICY);

                // An owner with no stored policy gets Default() plus the platform values.
                // Per-owner values such as cooldown are then whatever Default() holds.
                if (settings == null)
                {
                    var platformDefault = DeviceAutoDeepDivePolicy.Default();
                    ApplyPlatformSettings(platformDefault);

                    return platformDefault;
                }

                // Defaults apply per key: off overall and for Caution, on for Degraded and
                // Critical. The other defaults are a 20-minute hysteresis, a 24-hour cooldown, 20
                // per hour and 5 concurrent per organization, and bundle reuse within 6 hours.
                var policy = new DeviceAutoDeepDivePolicy
                {
                    Enabled = settings.GetBoolOrDefault(UserSettings.DEVICE_AUTO_DEEPDIVE_ENABLED, false),
                    OnCaution = settings.GetBoolOrDefault(UserSettings.DEVICE_AUTO_DEEPDIVE_ON_CAUTION, false),
                    OnDegraded = settings.GetBoolOrDefault(UserSettings.DEVICE_AUTO_DEEPDIVE_ON_DEGRADED, true),
                    OnCritical = settings.GetBoolOrDefault(UserSettings.DEVICE_AUTO_DEEPDIVE_ON_CRITICAL, true),
                    HysteresisMinutes = settings.GetInt(UserSettings.DEVICE_AUTO_DEEPDIVE_HYSTERESIS, 20),
                    CooldownHours = settings.GetInt(UserSettings.DEVICE_AUTO_DEEPDIVE_COOLDOWN, 24),
                    MaxPerHourPerOrganization = settings.GetInt(UserSettings.DEVICE_AUTO_DEEPDIVE_MAX_PER_HOUR_ORG, 20),
                    MaxConcurrentPerOrganization = settings.GetInt(UserSettings.DEVICE_AUTO_DEEPDIVE_MAX_CONCURRENT_ORG, 5),
                    ReuseBundleHours = settings.GetInt(UserSettings.DEVICE_AUTO_DEEPDIVE_REUSE_HOURS, 6)
                };
                ApplyPlatformSettings(policy);

                return policy;
            }
            catch (Exception ex)
            {
                // Any failure here gives Default() without the platform values, so coverage and
                // the platform caps are not applied on this path.
                Log.WriteWarning("Could not read the auto deep-dive policy: " + ex.Message + ". Using the default (off).");
                return DeviceAutoDeepDivePolicy.Default();
            }
        }

        /// <summary>
        /// The diagnostics policy is per USER, so the device's own user is walked up to the user
        /// that owns it, falling back to the user itself when it has no owner - and to the
        /// platform when the device has no user or the lookup fails.
        /// </summary>
        private int ResolveOwnerUserId(int deviceId)
        {
            try
            {
                var userId = _windowsAgentDataProvider.GetDeviceUserId(deviceId);
                // A user ID of 0 means the device has no user, so the policy is read from user 1,
                // the platform.
                if (userId == 0)
                    return 1; // unowned device -> platform
                // GetValueOrDefault turns a missing owner into 0, and 0 falls back to the device's
                // own user.
                var owner = _userController.Value.GetUserOwnerById(userId).GetValueOrDefault();
                // Fall back to the user's own id when unowned, so the lookup still tries the user
                // (the platform fallback above is the normal home for truly-unowned devices).
                return owner == 0 ? userId : owner;
            }
            catch (Exception)
            {
                // Any failure while resolving the owner falls back to the platform policy rather
                // than skipping the device.
                return 1;
            }
        }

        private static string DescribeReasons(DexScoreResult score)
        {
            // Null rather than "None" when the score gives no reasons, so the summary stays empty.
            return score.Reasons != DexReason.None ? score.Reasons.ToString() : null;
        }

        private static double? NewestBundleAgeHours(EnterpriseServerContext db, int deviceId)
        {
            var newest = db.DeviceDiagnosticBundles
                .Where(b => b.DeviceId == deviceId && b.Status == (byte)DiagnosticBundleStatus.Available)
                .OrderByDescending(b => b.RequestedAtUtc)
                .Select(b => (DateTime?)b.RequestedAtUtc)
                .FirstOrDefault();

            // Age is measured from RequestedAtUtc of the newest Available bundle. A bundle
            // requested 30 hours ago reads 30.0 even if it became available later.
            return newest.HasValue ? (DateTime.UtcNow - newest.Value).TotalHours : (double?)null;
        }

        private static int CountRecentAutomatic(EnterpriseServerContext db, int? orgItemId)
        {
            // This is a rolling window: a bundle requested 59 minutes ago counts, and one
            // requested 61 minutes ago does not. A null orgItemId counts across all organizations.
            var since = DateTime.UtcNow.AddHours(-1);

            return db.DeviceDiagnosticBundles
                .Count(b => b.TriggerSource == (byte)DiagnosticBundleTriggerSource.Automatic
                         && b.RequestedAtUtc >= since
                         && (orgItemId == null || b.OrgItemId == orgItemId));
        }

        private static int CountInFlightAutomatic(EnterpriseServerContext db, int? orgItemId)
        {
            // A bundle can stay Requested for a while - the agent only checks in - so the E91
            // stale window is the right horizon: older than that it never was in flight.
            var since = DateTime.UtcNow.AddHours(-6);

            return db.DeviceDiagnosticBundles
                .Count(b => b.TriggerSource == (byte)DiagnosticBundleTriggerSource.Automatic
                         && b.Status == (byte)DiagnosticBundleStatus.Pending
                         && b.RequestedAtUtc >= since
                         && (orgItemId == null || b.OrgItemId == orgItemId));
        }

        private static DeviceAutoDeepDiveStateEntity Upsert(
            EnterpriseServerContext db, int deviceId, DeviceAutoDeepDiveStateEntity state)
        {
            if (state != null)
                return state;

            state = new DeviceAutoDeepDiveStateEntity { DeviceId = deviceId };
            db.DeviceAutoDeepDiveState.Add(state);
            return state;
        }

        private void RequestCollection(int? orgItemId, int deviceId, Guid deviceGuid, string reason)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "AUTO_DEEP_DIVE", deviceId))
            {
                try
                {
                    _taskManager.WriteParameter("Reason", reason);

                    // Same rule as the E91 escalation: never stack a second listen window on a
                    // device that is already being answered by someone or by this service.
                    var inFlight = _bundles.Value.FindInFlightAsync(deviceId).GetAwaiter().GetResult();
                    if (inFlight != null)
                    {
                        _taskManager.Write(
                            $"Automatic deep-dive skipped for device {deviceId}: bundle {inFlight.BundleId} is already being collected.");
                        return;
                    }

                    // Full when the organization opted in AND this device's last blue screen says
                    // it is likely. The organization decides who is worth the heavier collection -
                    // the history decides this device. Anything short of "this decided not to"
                    // gives Standard, exactly as before the option existed.
                    var profile = ResolveAutomaticProfile(orgItemId, deviceGuid, ref reason);

                    var bundleGuid = _bundles.Value.CreateRequestedAsync(
                        deviceId,
                        orgItemId,
                        profile,
                        triggerSource: DiagnosticBundleTriggerSource.Automatic,
                        reason: reason).GetAwaiter().GetResult();

                    // A null bundle GUID ends the request before dispatch, so the agent is never
                    // sent a collection with nothing to upload to.
                    if (bundleGuid == null)
                    {
                        _taskManager.WriteWarning(
                            "No bundle record could be created - the device has no diagnostic storage configured - so no automatic collection was requested.");
                        return;
                    }

                    _windowsAgent.Value.DispatchDiagnosticCollection(deviceId, new SendLogsCoommand
                    {
                        // No user - this is a server decision, and the agent only labels uploads.
                        UserId = 0,
                        Email = string.Empty,
                        Profile = profile,
                        BundleGuid = bundleGuid.Value
                    });

                    _taskManager.Write($"Automatic deep-dive requested for device {deviceId}: {reason}");
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// This device's collection detail for an automatic collection: Standard, or Full when
        /// the organization opted into escalation and the device's last blue screen is recent
        /// enough to escalate.
        /// </summary>
        private DiagnosticCollectionProfile ResolveAutomaticProfile(int? orgItemId, Guid deviceGuid, ref string reason)
        {
            try
            {
                var settings = _windowsAgent.Value.GetOrganizationDeviceSettingsByDeviceGuid(deviceGuid, orgItemId);
                // Anything other than an explicit true, including missing settings, keeps the
                // Standard profile.
                if (settings?.DiagnosticsAutoEscalateFull != true)
                    return DiagnosticCollectionProfile.Standard;

                var now = DateTime.UtcNow;
                var yearly = _deviceStats.Value.GetYearlyAsync(deviceGuid).GetAwaiter().GetResult();
                var lastBugcheck = DiagnosticProfileAdvisor.LastBugcheck(yearly?.CriticalIncidents365d, now);
                // true is passed because the organization opt-in was already checked above, and
                // lastBugcheck.Value below relies on a true result meaning there was a bugcheck.
                if (!DiagnosticProfileAdvisor.ShouldEscalateAutomatic(true, lastBugcheck, now))
                    return DiagnosticCollectionProfile.Standard;

                reason = $"{reason} Full profile: the device had a blue screen on" +
                    $" {lastBugcheck.Value.ToString("yyyy-MM-dd", global::System.Globalization.CultureInfo.InvariantCulture)}" +
                    " and the organization escalates automatic collections after one.";
                _taskManager.WriteParameter("Profile", "Full");

                return DiagnosticCollectionProfile.Full;
            }
            catch (Exception ex)
            {
                // Unreadable stats or settings fall back to Standard - a bad device read must
                // never suppress an automatic collection.
                _taskManager.WriteWarning(ex, "Could not decide on Full escalation; collecting Standard.");
                return DiagnosticCollectionProfile.Standard;
            }
        }

        private void AnalyseNewestBundle(EnterpriseServerContext db, int deviceId, int? orgItemId, string reason)
        {
            var bundleId = db.DeviceDiagnosticBundles
                .Where(b => b.DeviceId == deviceId && b.Status == (byte)DiagnosticBundleStatus.Available)
                .OrderByDescending(b => b.RequestedAtUtc)
                .Select(b => (int?)b.Id)
                .FirstOrDefault();

            // This only happens if the reused bundle disappeared between the evaluation and this
            // read. In that case nothing is analysed and no task is started.
            if (bundleId == null)
                return;

            using (_taskManager.StartTask("WINDOWS_AGENT", "AUTO_DEEP_DIVE", deviceId))
            {
                try
                {
                    _taskManager.WriteParameter("Reason", reason);
                    _taskManager.WriteParameter("BundleId", bundleId.Value);

                    var analysis = _analysis.Value
                        .AnalyseAsync(bundleId.Value, orgItemId, null, reason, default)
                        .GetAwaiter()
                        .GetResult();

                    // A ticket is ensured for every automatic analysis. An exception in either
                    // call is written to the task and goes no further.
                    _tickets.Value.EnsureTicketForAnalysisAsync(analysis).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Counts what the hourly cap refused this pass and, per organization, what it allowed.
        /// The trigger already records every refusal on the device's own state row; this turns a
        /// whole run of them into ONE entry on the task timeline.
        /// </summary>
        public void ReportCappedRun(DateTime runStartedUtc)
        {
            // Same isolation rule as the trigger itself, and the same reason: this runs last in a
            // pass whose detection and findings are already recorded - its own failure must never
            // mark the scan as failed.
            try
            {
                ReportCapped(runStartedUtc);
            }
            catch (Exception ex)
            {
                Log.WriteError("Automatic deep-dive cap report failed", ex);
            }
        }

        private void ReportCapped(DateTime runStartedUtc)
        {
            byte collect = (byte)DeepDiveTriggerDecision.Collect;
            byte reuse = (byte)DeepDiveTriggerDecision.ReuseRecentBundle;
            byte capped = (byte)DeepDiveTriggerDecision.HoldForLimit;

            Dictionary<int, int> collectedByOrganization;
            List<int> listedIds;
            Dictionary<int, string> orgNames;
            using (var db = _dbContextFactory.Create())
            {
                // Only rows whose last decision was made at or after runStartedUtc count. A device
                // evaluated twice in the run is counted once, by its final decision.
                var affected = db.DeviceAutoDeepDiveState
                    .Join(db.Device, s => s.DeviceId, d => d.ID, (s, d) => new { s, d })
                    .Where(x => x.s.LastDecisionUtc >= runStartedUtc
                             && (x.s.LastDecision == collect || x.s.LastDecision == reuse || x.s.LastDecision == capped))
                    .Select(x => new { x.d.ItemID, x.s.LastDecision })
                    .ToList();

                // No refusal in this run means no timeline entry at all, even if collections or
                // reuses happened.
                var cappedCount = affected.Count(x => x.LastDecision == capped);
                if (cappedCount == 0)
                    return;

                // What was collected, overall and per organization.
                var collectedRows = db.DeviceDiagnosticBundles
                    .Where(b => b.TriggerSource == (byte)DiagnosticBundleTriggerSource.Automatic
                             && b.RequestedAtUtc >= runStartedUtc)
                    .GroupBy(b => b.OrgItemId)
                    .Select(g => new { OrgItemId = g.Key, Count = g.Count() })
                    .ToList();
                // Bundles with no organization are keyed as 0. That matches the ItemID ?? 0
                // grouping below, so organization-less devices line up with their collected count.
                collectedByOrganization = collectedRows.ToDictionary(x => x.OrgItemId ?? 0, x => x.Count);

                // Collected comes from bundle rows, while Affected, Reused and Capped come from
                // state rows. An organization's Collected can therefore include bundles for
                // devices whose last decision is no longer Collect.
                var organizations = affected
                    .GroupBy(x => x.ItemID ?? 0)
                    .Select(g =>
                    {
                        collectedByOrganization.TryGetValue(g.Key, out var collected);

                        return new
                        {
                            OrgItemId = g.Key,
                            Affected = g.Count(),
                            Collected = collected,
                            Reused = g.Count(x => x.LastDecision == reuse),
                            Capped = g.Count(x => x.LastDecision == capped)
                        };
                    })
                    .Where(o => o.Capped > 0)
                    .OrderByDescending(o => o.Capped)
                    .ToList();

                // At most 50 organizations are named, taken from those with the most refusals
                // first. The rest are summarised in a single "and N more" line.
                var listed = organizations.Take(MaxOrganizationsInCapAlert).ToList();
                listedIds = listed.Select(o => o.OrgItemId).ToList();

                // A listed ID with no matching service item, or with a blank name, is shown as "#"
                // followed by the ID.
                var names = db.ServiceItems.Where(i => listedIds.Contains(i.ItemID));
                orgNames = names.Select(i => new { i.ItemID, i.ItemName }).ToDictionary(i => i.ItemID, i => i.ItemName);

                var lines = listed.Select(o =>
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "{0} - {1} affected, {2} collected, {3} reused, {4} capped",
                        orgNames.TryGetValue(o.OrgItemId, out var name) && !string.IsNullOrWhiteSpace(name)
                            ? name : "#" + o.OrgItemId.ToString(CultureInfo.InvariantCulture),
                        o.Affected, o.Collected, o.Reused, o.Capped))
                    .ToList();
                if (organizations.Count > listed.Count)
                    lines.Add(string.Format(
                        CultureInfo.InvariantCulture,
                        "and {0} more organization(s)", organizations.Count - listed.Count));

                var collectedTotal = collectedByOrganization.Values.Sum();
                var reusedTotal = affected.Count(x => x.LastDecision == reuse);

                // StartTask is disposed in finally rather than by using, so a failure while
                // writing the warning is logged and still closes the task.
                var task = _taskManager.StartTask("WINDOWS_AGENT", "AUTO_DEEP_DIVE_CAPPED");
                try
                {
                    _taskManager.WriteParameter("Affected", affected.Count);
                    _taskManager.WriteParameter("Collected", collectedTotal);
                    _taskManager.WriteParameter("Capped", cappedCount);

                    _taskManager.WriteWarning(string.Format(
                        CultureInfo.InvariantCulture,
                        "Automatic deep-dive collection hit its cap. {0} device(s) crossed into a "
                        + "triggering health band in this run: {1} collected, {2} analysed from a "
                        + "recent bundle, {3} not collected because a cap was reached, in {4} "
                        + "organization(s): {5}. The devices collected are the sample - raise the "
                        + "caps deliberately if this scale of degradation is expected, rather than "
                        + "to make the message go away.",
                        affected.Count, collectedTotal, reusedTotal, cappedCount,
                        organizations.Count, string.Join("; ", lines)));
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Could not report the automatic deep-dive cap.");
                }
                finally
                {
                    task?.Dispose();
                }
            }
        }

        private static string Truncate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;

            // Reasons are capped at 1000 characters. A 1200-character reason keeps its first 997
            // characters plus "...". A blank or whitespace reason is stored as empty, never null.
            return value.Length <= 1000 ? value : value.Substring(0, 997) + "...";
        }
    }
}
