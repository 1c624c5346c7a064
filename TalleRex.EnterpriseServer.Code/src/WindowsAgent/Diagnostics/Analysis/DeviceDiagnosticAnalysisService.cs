/*
 * Runs an AI diagnosis over a stored device diagnostic bundle, keeps the outcome as an analysis
 * row, and serves reads, deletion and technician feedback for those rows. AnalyseAsync saves a
 * Pending row first and parses the bundle digest. It then enriches the digest in a fixed order:
 * the full finding set and timeline, profile-specific minidump triage or a Full-collection hint,
 * monitoring history, the previous bundle, the prior diagnosis, the agent release and the fleet
 * lookup. Device and user names are then pseudonymised, the prompt goes to the model client, and
 * the validated answer ends the row in a final status. Each public method creates its own database
 * context and disposes it in a finally block, and Map restores real names from the stored
 * pseudonym map whenever an analysis row is read back.
 */
using System.Diagnostics;
using System.Globalization;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    using Log = TalleRex.Base.Log.Log;
    /// <summary>
    /// Reasons over the stored summary digest of a device diagnostic bundle with the tenant's AI
    /// model and keeps the verdict as an analysis row, either automatically after a full
    /// collection ended or on demand from the BRILALIN Control Panel.
    /// </summary>
    /// <remarks>
    /// <para>The model sees the stored digest, enriched with the redacted artifacts kept with
    /// the bundle, the device's monitoring history, its previous session and the fleet
    /// lookup.</para>
    /// <para>The device's name and the session user names are pseudonymised by this service
    /// before the prompt is built and restored in the stored result, so those names never
    /// leave the server even inside the customer's own model boundary.</para>
    /// </remarks>
    public class DeviceDiagnosticAnalysisService : IDeviceDiagnosticAnalysisService
    {
        /// <summary>
        /// Collaborators supplied by the constructor. The bundle service is the only route to the
        /// stored archive's contents, used here for the previous bundle's findings, the dump
        /// inventory, the device inventory and the raw timeline sources.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IDiagnosisModelClient _modelClient;
        private readonly IDiagnosisDexContextReader _dexContextReader;
        private readonly IDeviceDiagnosticBundleService _bundleService;
        private readonly Defer<IUserController> _userController;
        private readonly IAgentReleaseProvider _agentRelease;
        private readonly IDiagnosisFleetLookup _fleetLookup;
        private readonly IMinidumpTriage _minidumpTriage;
        /// <summary>
        /// Receives the per-phase timings from WritePhase, and the error written when a bundle's
        /// finding set cannot be read.
        /// </summary>
        private readonly ITaskManager _taskManager;

        public DeviceDiagnosticAnalysisService(IDbContextFactory dbContextFactory, IDiagnosisModelClient modelClient,
            IDiagnosisDexContextReader dexContextReader, IDeviceDiagnosticBundleService bundleService,
            Defer<IUserController> userController, IAgentReleaseProvider agentRelease,
            IDiagnosisFleetLookup fleetLookup, IMinidumpTriage minidumpTriage, ITaskManager taskManager)
        {
            this._taskManager = taskManager;
            this._fleetLookup = fleetLookup;
            this._minidumpTriage = minidumpTriage;
            this._dbContextFactory = dbContextFactory;
            this._modelClient = modelClient;
            this._dexContextReader = dexContextReader;
            this._bundleService = bundleService;
            this._userController = userController;
            this._agentRelease = agentRelease;
        }

        /// <summary>How far back the previous-session lookup reaches.</summary>
        private static readonly TimeSpan PreviousCollectionWindow = TimeSpan.FromDays(30);

        /// <summary>Asks for no raw artifact at all, so the prior reads skip the archive unpack.</summary>
        private static readonly IReadOnlySet<string> NoRawArtifacts = new HashSet<string>();

        // The raw single-leaf artifacts the crash-bundle steps read.
        private static readonly IReadOnlySet<string> DumpInventoryLeafNames =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dump-inventory.jsonl" };

        /// <summary>
        /// Case-insensitive set naming only the device inventory leaf, so the bundle service
        /// returns just that one raw artifact to ReadNonWindowsMinifiltersAsync.
        /// </summary>
        private static readonly IReadOnlySet<string> DevicesLeafNames =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "devices.json" };

        /// <summary>
        /// The digest of the same device's most recent completed bundle inside the
        /// previous-collection window, enriched with its full finding set;
        /// null when there is none or it cannot be read.
        /// </summary>
        private async Task<DiagnosisDigestIndex> ReadPreviousDigestAsync(EnterpriseServerContext db,
            DeviceDiagnosticBundlesEntity bundle, DiagnosisAggregationPolicy aggregationPolicy,
            CancellationToken cancellationToken)
        {
            try
            {
                // Falls back to the request time when the bundle has no collection time. Each
                // candidate gets the same fallback, so both sides are compared on one clock.
                var collectedAt = bundle.CollectedAtUtc ?? bundle.RequestedAtUtc;
                // Example: for a bundle collected on day 40, the earliest bound is day 10.
                // Candidates must fall strictly after day 10 and strictly before day 40, so one
                // collected exactly 30 days earlier is excluded.
                var earliest = collectedAt - PreviousCollectionWindow;
                // Only other Available bundles of the same device that carry a digest qualify. The
                // newest wins, and only its id, org and digest are loaded.
                var previous = await db.DeviceDiagnosticBundles
                    .Where(b => b.DeviceId == bundle.DeviceId && b.Id != bundle.Id
                        && b.Status == (byte)DiagnosticBundleStatus.Available && b.DigestJson != null
                        && (b.CollectedAtUtc ?? b.RequestedAtUtc) < collectedAt
                        && (b.CollectedAtUtc ?? b.RequestedAtUtc) > earliest)
                    .OrderByDescending(b => b.CollectedAtUtc ?? b.RequestedAtUtc)
                    .Select(b => new { b.Id, b.OrgItemId, b.DigestJson })
                    .FirstOrDefaultAsync(cancellationToken);
                // A row whose digest is present but blank is treated like no previous bundle.
                if (previous == null || string.IsNullOrWhiteSpace(previous.DigestJson))
                {
                    return null;
                }

                // The previous digest is parsed under the current request's aggregation policy, so
                // both digests are read by the same rules.
                var previousDigest = DiagnosisDigestIndex.Parse(previous.DigestJson, aggregationPolicy);
                // Only the findings document is wanted from the previous bundle, so no raw leaf
                // names are requested.
                var artifactsRead = await _bundleService.GetBundleRawArtifactsAsync(
                    previous.Id, previous.OrgItemId, NoRawArtifacts);
                previousDigest.AttachFindingsDocument(artifactsRead.FindingsJsonText,
                    artifactsRead.FindingsJsonTruncated);
                return previousDigest;
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates and stops the whole analysis. Any other failure only
                // drops the previous-session context and returns null.
                throw;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the org item to its package, then the package to its owning user id. It falls back
        /// to user 1 when there is no org item, the item has no package, or the package yields no
        /// positive user id. AnalyseAsync uses the result to choose the diagnosis context.
        /// </summary>
        private static async Task<int> ResolveCustomerUserIdAsync(EnterpriseServerContext db, int? orgItemId,
            CancellationToken cancellationToken)
        {
            if (!orgItemId.HasValue)
            {
                return 1;
            }

            // A missing service item yields a null package id here, which reaches the same
            // fallback.
            var packageId = await db.ServiceItems.Where(s => s.ItemID == orgItemId.Value)
                .Select(s => s.PackageID).FirstOrDefaultAsync(cancellationToken);
            if (!packageId.HasValue)
            {
                return 1;
            }

            var userId = await db.Packages.Where(p => p.PackageID == packageId.Value)
                .Select(p => p.UserID).FirstOrDefaultAsync(cancellationToken);
            // A missing package or a non-positive user id both map to the fallback of 1.
            return userId > 0 ? userId : 1;
        }

        /// <summary>
        /// Looks every High and Critical signature up across all orgs: the fleet
        /// section names the matching devices and whether THIS device is among them; a failed
        /// lookup leaves an explicit gap so a compromise is never called isolated by accident.
        /// </summary>
        private async Task AttachFleetAsync(DiagnosisDigestIndex digest, int deviceId, int? orgItemId,
            CancellationToken cancellationToken)
        {
            // A digest with no High or Critical signatures gets no fleet section and no gap at
            // all.
            var signatures = digest.FleetCandidateSignatures;
            if (signatures.Count == 0)
            {
                return;
            }

            try
            {
                // The lookup is made at the current UTC time rather than the incident time, and it
                // is told which device is asking.
                var stats = await _fleetLookup.GetAsync(signatures, deviceId, orgItemId,
                    DateTime.UtcNow, cancellationToken);
                digest.AttachFleet(stats, 14);
                // When more than 50 signatures exist, a gap tells the model how many went
                // unchecked. With 60 signatures it reads "Only the first 50 of 60".
                if (signatures.Count > 50)
                {
                    digest.AddGap(string.Format(CultureInfo.InvariantCulture,
                        "Only the first {0} of {1} High and Critical findings were checked against the fleet; the rest may be fleet-wide.",
                        50, signatures.Count));
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the analysis stops rather than recording a fleet
                // gap.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and becomes a gap telling the model to treat every
                // finding as possibly fleet-wide. The analysis then continues without fleet data.
                Log.WriteError($"Fleet lookup failed for device {deviceId}", ex);
                digest.AddGap("Whether other devices reported the same findings could not be checked (the fleet lookup failed). Treat every finding as possibly fleet-wide.");
            }
        }

        /// <summary>
        /// Attaches the newest earlier analysis of the same device that named causes, inside the
        /// previous-collection window, together with the cause a technician confirmed or
        /// corrected for it. Returns that analysis's pseudonym map so its tokens can be kept.
        /// </summary>
        private async Task<string> AttachPriorDiagnosisAsync(EnterpriseServerContext db, DiagnosisDigestIndex digest,
            DeviceDiagnosticBundlesEntity bundle, CancellationToken cancellationToken)
        {
            try
            {
                // Uses the same 30-day window and collection-time fallback as
                // ReadPreviousDigestAsync. The window is measured on the joined bundle's times,
                // not on the analysis's own timestamps.
                var collectedAt = bundle.CollectedAtUtc ?? bundle.RequestedAtUtc;
                var earliest = collectedAt - PreviousCollectionWindow;
                // Only Completed or Partial analyses with a stored result and a completion time
                // qualify. Ordering by bundle time, then completion time, puts the newest first,
                // and at most five candidates are loaded.
                var previousAnalysis = await db.DeviceDiagnosticAnalyses
                    .Join(db.DeviceDiagnosticBundles, a => a.BundleId, b => b.Id, (a, b) => new { a, b })
                    .Where(x => x.a.DeviceId == bundle.DeviceId && x.a.BundleId != bundle.Id
                        && (x.a.Status == (byte)DiagnosticAnalysisStatus.Completed
                            || x.a.Status == (byte)DiagnosticAnalysisStatus.Partial)
                        && x.a.ResultJson != null
                        && x.a.CompletedAtUtc != null
                        && (x.b.CollectedAtUtc ?? x.b.RequestedAtUtc) < collectedAt
                        && (x.b.CollectedAtUtc ?? x.b.RequestedAtUtc) > earliest)
                    .OrderByDescending(x => x.b.CollectedAtUtc ?? x.b.RequestedAtUtc)
                    .ThenByDescending(x => x.a.CompletedAtUtc)
                    .Select(x => x.a)
                    .Take(5)
                    .ToListAsync(cancellationToken);

                DeviceDiagnosticAnalysesEntity prior = null;
                DeviceDiagnosticAnalysisInfo priorInfo = null;
                // Map restores names and deserialises each result. Candidates whose result is
                // unreadable or names no cause are skipped, so the first of the five that names a
                // cause is used. Example: if the newest two found nothing and the third named two
                // causes, the third is attached.
                foreach (var candidate in previousAnalysis)
                {
                    var mapped = Map(candidate);
                    if (mapped.Result == null || mapped.Result.Causes.Count == 0)
                    {
                        continue;
                    }

                    prior = candidate;
                    priorInfo = mapped;
                    break;
                }
                if (prior == null || priorInfo?.Result == null)
                {
                    return null;
                }

                // Takes the newest feedback that agreed or disagreed and recorded an actual cause
                // as the technician's judged title. It is null when no such feedback exists.
                var judgedTitle = await db.DeviceDiagnosticAnalysisFeedback
                    .Where(f => f.AnalysisId == prior.Id
                        && (f.Verdict == (byte)DiagnosisFeedbackVerdict.Agree
                            || f.Verdict == (byte)DiagnosisFeedbackVerdict.Disagree)
                        && f.ActualCause != null)
                    .OrderByDescending(f => f.CreatedAtUtc)
                    .Select(f => f.ActualCause)
                    .FirstOrDefaultAsync(cancellationToken);
                digest.AttachPriorDiagnosis(priorInfo.Result, prior.CompletedAtUtc, judgedTitle);
                // The prior row's pseudonym map is handed back so RegisterPriorNames can seed the
                // new pseudonymiser with the same names.
                return prior.PseudonymMapJson;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // A failure here costs only the prior-diagnosis section and the prior map. The
                // analysis continues.
                Log.WriteError($"The previous diagnosis of device {bundle.DeviceId} could not be attached", ex);
                return null;
            }
        }

        /// <summary>
        /// Seeds the request-scoped pseudonymiser with the names the previous session's tokens
        /// stand for. Tokens are positional and usage-based, so a value that moved to a new slot
        /// must keep its prior token; registering it first reserves the old slot and the
        /// deterministic assignment re-derives exactly the stored tokens.
        /// </summary>
        private static void RegisterPriorNames(DiagnosisPseudonymiser pseudonymiser, string priorPseudonymMapJson)
        {
            // No stored map means there is nothing to seed.
            if (string.IsNullOrWhiteSpace(priorPseudonymMapJson))
            {
                return;
            }

            Dictionary<string, string> prior;
            try
            {
                // A map that does not parse is ignored rather than failing the analysis.
                prior = JsonConvert.DeserializeObject<Dictionary<string, string>>(priorPseudonymMapJson);
            }
            catch (Exception)
            {
                return;
            }

            // Keys are tokens and values are real names. The token prefix decides between device
            // and user registration, and keys with any other prefix are skipped. A JSON null map
            // is treated as empty.
            foreach (var entry in prior ?? new Dictionary<string, string>())
            {
                if (entry.Key.StartsWith("DEVICE-", StringComparison.OrdinalIgnoreCase))
                {
                    pseudonymiser.RegisterDevice(entry.Value);
                }
                else if (entry.Key.StartsWith("USER-", StringComparison.OrdinalIgnoreCase))
                {
                    pseudonymiser.RegisterUser(entry.Value);
                }
            }
        }

        public async Task<DeviceDiagnosticAnalysisInfo> AnalyseAsync(int bundleId, int? orgItemId, int? requestedByUserId,
            string complaint, CancellationToken cancellationToken)
        {
            // One context serves the whole run. It is disposed in the finally block, so every
            // early return and any propagated exception still releases it.
            var db = _dbContextFactory.Create();
            try
            {
                var bundle = await db.DeviceDiagnosticBundles.FirstOrDefaultAsync(b => b.Id == bundleId, cancellationToken);
                // Returns null without writing anything when the bundle is missing or belongs to
                // another org. A null orgItemId skips the org check.
                if (bundle == null || (orgItemId != null && bundle.OrgItemId != orgItemId))
                {
                    return null;
                }

                // An empty or whitespace complaint falls back to the complaint stored with the
                // bundle.
                complaint = string.IsNullOrWhiteSpace(complaint) ? bundle.Complaint : complaint;

                // The row starts Pending. A null requester marks it Automatic; any requester marks
                // it Manual.
                var analysis = new DeviceDiagnosticAnalysesEntity
                {
                    BundleId = bundle.Id,
                    DeviceId = bundle.DeviceId,
                    OrgItemId = bundle.OrgItemId,
                    Status = (byte)DiagnosticAnalysisStatus.Pending,
                    TriggerSource = (byte)(requestedByUserId == null
                        ? DiagnosticAnalysisTrigger.Automatic
                        : DiagnosticAnalysisTrigger.Manual),
                    RequestedByUserId = requestedByUserId,
                    RequestedAtUtc = DateTime.UtcNow,
                    PromptVersion = "2026-11-16.1"
                };
                // Saving before any check gives the row an id. Each later outcome, including an
                // unavailable bundle or an unparsable digest, then updates a stored row instead of
                // leaving no trace.
                db.DeviceDiagnosticAnalyses.Add(analysis);
                await db.SaveChangesAsync(cancellationToken);

                // A bundle not in the Available status ends as a Failed analysis.
                if (bundle.Status != (byte)DiagnosticBundleStatus.Available)
                {
                    return await FailAsync(db, analysis,
                        "This bundle is not available, so there is no digest to analyse.", cancellationToken);
                }

                // Without a requesting user, the policy is resolved for user 0. The same 0 is
                // passed to the model client.
                DiagnosisAggregationPolicy aggregationPolicy = await DiagnosisAggregationPolicyResolver
                    .ResolveAsync(requestedByUserId ?? 0, _userController);
                DiagnosisDigestIndex digest;
                try
                {
                    // Only a DiagnosisDigestException becomes a Failed row. Any other exception
                    // propagates out of the method after the context is disposed.
                    digest = DiagnosisDigestIndex.Parse(bundle.DigestJson, aggregationPolicy);
                }
                catch (DiagnosisDigestException ex)
                {
                    return await FailAsync(db, analysis, ex.Message, cancellationToken);
                }

                // The full finding set and the raw timeline sources are attached before prompt
                // assembly, so the prompt sizer and the reasoning both see the classes the stored
                // digest trimmed. A crash bundle additionally gets the triage of its kept minidumps.
                var stopwatch = Stopwatch.StartNew();
                // The full finding set is attached first for every profile. Full bundles then get
                // minidump triage, Standard bundles get a hint about dumps a Full collection could
                // analyse, and other profiles get neither.
                await AttachFullFindingSetAsync(digest, bundle.Id, bundle.OrgItemId, cancellationToken);
                if (bundle.Profile == (byte)DiagnosticCollectionProfile.Full)
                {
                    var triage = await _minidumpTriage.TriageAsync(bundle.Id, bundle.OrgItemId, cancellationToken);
                    IReadOnlyList<string> nonWindowsFilters = null;
                    if (triage.Analyses.Count > 0)
                    {
                        // The minifilter list is read only when triage produced analyses;
                        // otherwise triage receives null.
                        nonWindowsFilters = await ReadNonWindowsMinifiltersAsync(bundle.Id, bundle.OrgItemId);
                    }
                    digest.AttachMinidumpTriage(triage, nonWindowsFilters);
                }
                else if (bundle.Profile == (byte)DiagnosticCollectionProfile.Standard)
                {
                    await AttachFullCollectionHintAsync(digest, bundle.Id, bundle.OrgItemId);
                }
                // A digest still empty after enrichment is stored as InsufficientEvidence using
                // the validator's empty result. The model is never called, so tokens, duration and
                // model name stay null.
                if (digest.IsEmpty)
                {
                    return await CompleteAsync(db, analysis, DiagnosisValidator.EmptyDigest(digest),
                        DiagnosticAnalysisStatus.InsufficientEvidence, null, null, null, null, digest, cancellationToken);
                }

                // Records the preparation time and restarts the stopwatch, so each later
                // WritePhase covers only its own phase.
                WritePhase("PrepareBundleMs", stopwatch);

                // The monitoring history is read before prompt assembly so the prompt sizer sees
                // its real footprint; without it the digest names the gap instead.
                var incidentAtUtc = bundle.CollectedAtUtc ?? bundle.RequestedAtUtc;
                // Monitoring history is read as of the incident time. A null result adds a gap
                // instead of a section.
                var dexContext = _dexContextReader.Read(bundle.DeviceId, incidentAtUtc);
                WritePhase("MonitoringHistoryMs", stopwatch);
                if (dexContext != null)
                {
                    digest.AttachDexContext(dexContext);
                }
                else
                {
                    digest.AddGap(DiagnosisDexContextReader.UnavailableGap(7));
                }
                // A null previous digest (none in the window, or unreadable) is passed straight to
                // AttachPrevious.
                digest.AttachPrevious(await ReadPreviousDigestAsync(db, bundle, aggregationPolicy, cancellationToken));
                var priorPseudonymMapJson = await AttachPriorDiagnosisAsync(db, digest, bundle, cancellationToken);

                // The customer user comes from the bundle's org, not from the requester. It
                // selects the diagnosis context, whose agent product name is attached next.
                var customerUserId = await ResolveCustomerUserIdAsync(db, bundle.OrgItemId, cancellationToken);
                var diagnosisContext = DiagnosisContextResolver.Resolve(customerUserId, _userController);

                var agentRelease = _agentRelease.GetCurrentRelease();
                // The current agent release version and any failure reading it are both attached.
                digest.AttachAgentRelease(agentRelease.Version, agentRelease.Failure, diagnosisContext.AgentProductName);
                await AttachFleetAsync(digest, bundle.DeviceId, bundle.OrgItemId, cancellationToken);
                WritePhase("PreviousAndFleetMs", stopwatch);

                // Each request builds a new pseudonymiser. The device name and every session user
                // are registered, then the prior session's names, before any text goes through
                // Apply.
                var pseudonymiser = new DiagnosisPseudonymiser();
                pseudonymiser.RegisterDevice(digest.DeviceName);
                foreach (var userName in digest.SessionUsers)
                {
                    pseudonymiser.RegisterUser(userName);
                }
                RegisterPriorNames(pseudonymiser, priorPseudonymMapJson);
                // Only the rendered digest and the complaint are passed through the pseudonymiser,
                // and both reach the model in that form.
                var renderedDigest = pseudonymiser.Apply(digest.Render());
                var renderedComplaint = pseudonymiser.Apply(complaint);
                // The map is stored only when at least one name was registered. It is saved before
                // the model call, so a failed or rejected row still carries it.
                analysis.PseudonymMapJson = pseudonymiser.Map.Count > 0
                    ? JsonConvert.SerializeObject(pseudonymiser.Map) : null;
                await db.SaveChangesAsync(cancellationToken);

                var modelStopwatch = Stopwatch.StartNew();
                // The model stopwatch covers only this call, separate from the phase timings.
                var answer = await _modelClient.AskAsync(requestedByUserId ?? 0,
                    DiagnosisPrompt.BuildSystemPrompt(),
                    DiagnosisPrompt.BuildUserPrompt(renderedDigest, renderedComplaint, diagnosisContext),
                    cancellationToken);
                modelStopwatch.Stop();
                int durationMs = (int)modelStopwatch.Elapsed.TotalMilliseconds;

                // A failed model call keeps the model name and this call's duration on the Failed
                // row.
                if (!answer.Succeeded)
                {
                    analysis.ModelName = answer.ModelName;
                    return await FailAsync(db, analysis, answer.FailureReason, cancellationToken, durationMs);
                }

                // The validator checks the model text against the digest. A rejection is stored as
                // Rejected with tokens and duration, but with no result, timeline or findings.
                var validation = DiagnosisValidator.Validate(answer.Text, digest);
                analysis.ModelName = answer.ModelName;
                if (!validation.Accepted)
                {
                    analysis.Status = (byte)DiagnosticAnalysisStatus.Rejected;
                    analysis.FailureReason = validation.RejectionReason;
                    analysis.CompletedAtUtc = DateTime.UtcNow;
                    analysis.DurationMs = durationMs;
                    analysis.InputTokens = answer.InputTokens;
                    analysis.OutputTokens = answer.OutputTokens;
                    await db.SaveChangesAsync(cancellationToken);
                    return Map(analysis);
                }

                // An accepted answer is stored under the status the validator chose, along with
                // token counts, duration and model name.
                return await CompleteAsync(db, analysis, validation.Result, validation.Status,
                    answer.InputTokens, answer.OutputTokens, durationMs, answer.ModelName, digest, cancellationToken);
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Writes the phase's elapsed milliseconds as a task parameter. Failures to write are
        /// swallowed so timing never stops an analysis, and the stopwatch is restarted either way.
        /// </summary>
        private void WritePhase(string name, Stopwatch phase)
        {
            try
            {
                _taskManager.WriteParameter(name, phase.ElapsedMilliseconds);
            }
            catch (Exception)
            {
            }
            phase.Restart();
        }

        /// <summary>
        /// Names, for a Full bundle whose kept-drive triage is not available, how many crash
        /// dumps it still contains and that the next Full on the Full + include drive option
        /// analyses them in place without a fresh drive collection.
        /// </summary>
        /// <remarks>
        /// The count comes from the raw dump inventory of the stored redacted ZIP.
        /// </remarks>
        private async Task AttachFullCollectionHintAsync(DiagnosisDigestIndex digest, int bundleId, int? orgItemId)
        {
            try
            {
                // Only the dump inventory leaf is requested. The number of dumps it names that
                // have no attribution decides the gap, and a count of zero adds nothing.
                var raw = await _bundleService.GetBundleRawArtifactsAsync(bundleId, orgItemId, DumpInventoryLeafNames);
                var unattributedNames = MinidumpDebugger.UnattributedMinidumpNames(
                    raw.RawArtifacts.Values.Select(r => r.Text));
                if (unattributedNames.Count > 0)
                {
                    digest.AddGap(MinidumpDebugger.FullCollectionWouldHelpGap(unattributedNames.Count));
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged as a warning, and the analysis continues without the
                // hint.
                Log.WriteWarning($"Could not read the dump inventory of bundle {bundleId} for the Full-collection hint: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the session minifilter list of a kept-drive Full bundle.
        /// Null on any failure: the triage then resolves nothing rather than
        /// flagging every unscorable dump.
        /// </summary>
        private async Task<IReadOnlyList<string>> ReadNonWindowsMinifiltersAsync(int bundleId, int? orgItemId)
        {
            try
            {
                var raw = await _bundleService.GetBundleRawArtifactsAsync(bundleId, orgItemId, DevicesLeafNames);
                // The first device-inventory text is used, or null when the read returned no leaf,
                // and is handed to the minifilter inventory.
                var devicesJson = raw.RawArtifacts.Values.Select(r => r.Text).FirstOrDefault();
                return MinifilterInventory.NonWindowsFilters(devicesJson);
            }
            catch (Exception ex)
            {
                Log.WriteWarning($"Could not read the minifilters of bundle {bundleId} for the minidump result: {ex.Message}");
                // Null is what AttachMinidumpTriage receives as the failure signal.
                return null;
            }
        }

        /// <summary>
        /// Reads the bundle's full finding SET and raw timeline sources and attaches both; every
        /// artifact that was too large to deliver WHOLE becomes an explicit omission.
        /// </summary>
        private async Task AttachFullFindingSetAsync(DiagnosisDigestIndex digest, int bundleId, int? orgItemId,
            CancellationToken cancellationToken)
        {
            DiagnosticBundleRawArtifacts artifactsRaw;
            try
            {
                // Requests the leaf names the timeline reconstructor reads; the findings document
                // comes back in the same read.
                artifactsRaw = await _bundleService.GetBundleRawArtifactsAsync(
                    bundleId, orgItemId, DiagnosisTimelineReconstructor.RawTimelineSourceLeafNames);
            }
            catch (Exception ex)
            {
                // A thrown read and a returned ReadError are handled alike: one omission covers
                // both the findings and the timeline sources, and nothing else is attached.
                ReportUnreadableBundle(digest, bundleId, ex);
                return;
            }

            if (artifactsRaw.ReadError != null)
            {
                ReportUnreadableBundle(digest, bundleId, artifactsRaw.ReadError);
                return;
            }

            // The attach outcome tells whether the full set replaced the digest's trimmed
            // findings. Each failure kind adds its own omission, and other outcomes add none.
            var attach = digest.AttachFindingsDocument(artifactsRaw.FindingsJsonText,
                artifactsRaw.FindingsJsonTruncated);
            switch (attach)
            {
                case FindingsAttachOutcome.OverSizeLimit:
                    digest.AddOmission("The bundle's full finding set was too large to read in full, so this analysis reasoned from the digest's own trimmed findings instead.");
                    break;
                case FindingsAttachOutcome.Unreadable:
                    digest.AddOmission("The bundle's full finding set could not be read, so this analysis reasoned from the digest's own trimmed findings instead.");
                    break;
                case FindingsAttachOutcome.UnsupportedVersion:
                    digest.AddOmission("The bundle's full finding set uses a schema version this analysis does not know, so it reasoned from the digest's own trimmed findings instead.");
                    break;
            }

            // Each truncated raw leaf is named as an omission and kept out of reconstruction, so a
            // partial file never feeds the timeline.
            foreach (var truncatedLeaf in artifactsRaw.RawArtifacts
                .Where(kv => kv.Value.Truncated)
                .Select(kv => kv.Key))
            {
                digest.AddOmission($"{truncatedLeaf} was too large to read in full, so the timeline was rebuilt without it.");
            }

            // Only whole, non-blank leaves reach the reconstructor, keyed case-insensitively by
            // leaf name.
            var rawSources = artifactsRaw.RawArtifacts
                .Where(kv => !kv.Value.Truncated && !string.IsNullOrWhiteSpace(kv.Value.Text))
                .ToDictionary(kv => kv.Key, kv => kv.Value.Text, StringComparer.OrdinalIgnoreCase);
            var reconstruction = DiagnosisTimelineReconstructor.Reconstruct(rawSources);
            digest.AttachTimelineReconstruction(reconstruction);

            await Task.CompletedTask;
        }

        /// <summary>
        /// Logs the error through the task manager and adds the single omission shared by both
        /// read-failure paths.
        /// </summary>
        private void ReportUnreadableBundle(DiagnosisDigestIndex digest, int bundleId, Exception ex)
        {
            _taskManager.WriteError(ex, $"Could not read the full finding set of diagnostic bundle {bundleId}");
            digest.AddOmission("The bundle's full finding set and raw timeline sources could not be read, so this analysis reasoned from the digest's own trimmed findings and timeline instead.");
        }

        public async Task<DeviceDiagnosticAnalysisInfo[]> GetForBundleAsync(int bundleId, int? orgItemId)
        {
            var db = _dbContextFactory.Create();
            try
            {
                // A null orgItemId lists analyses from every org. Rows come newest request first,
                // with the higher id breaking ties.
                var entities = await db.DeviceDiagnosticAnalyses
                    .Where(a => a.BundleId == bundleId && (orgItemId == null || a.OrgItemId == orgItemId))
                    .OrderByDescending(a => a.RequestedAtUtc).ThenByDescending(a => a.Id)
                    .ToListAsync();
                return entities.Select(Map).ToArray();
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        /// <summary>
        /// The latest analysis of one bundle, or null when there is none visible to the org.
        /// </summary>
        public async Task<DeviceDiagnosticAnalysisInfo> GetLatestForBundleAsync(int bundleId, int? orgItemId)
        {
            var db = _dbContextFactory.Create();
            try
            {
                // Same filter and ordering as GetForBundleAsync, keeping only the first row.
                var entity = await db.DeviceDiagnosticAnalyses
                    .Where(a => a.BundleId == bundleId && (orgItemId == null || a.OrgItemId == orgItemId))
                    .OrderByDescending(a => a.RequestedAtUtc).ThenByDescending(a => a.Id)
                    .FirstOrDefaultAsync();
                return entity == null ? null : Map(entity);
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Reads the latest analysis's stored timeline and findings columns for the drill-down's
        /// interactive facet query; null when the analysis holds neither.
        /// </summary>
        public async Task<DeviceDiagnosticTimelineInfo> GetLatestTimelineForBundleAsync(int bundleId, int? orgItemId)
        {
            var db = _dbContextFactory.Create();
            try
            {
                // Only the newest analysis is considered. If it holds neither column, the result
                // is null even when an older analysis has them.
                var row = await db.DeviceDiagnosticAnalyses
                    .Where(a => a.BundleId == bundleId && (orgItemId == null || a.OrgItemId == orgItemId))
                    .OrderByDescending(a => a.RequestedAtUtc).ThenByDescending(a => a.Id)
                    .Select(a => new { a.Id, a.TimelineJson, a.FindingsJson })
                    .FirstOrDefaultAsync();
                if (row == null || (string.IsNullOrWhiteSpace(row.TimelineJson) && string.IsNullOrWhiteSpace(row.FindingsJson)))
                {
                    return null;
                }

                return new DeviceDiagnosticTimelineInfo
                {
                    AnalysisId = row.Id,
                    Items = ReadItems(row.TimelineJson, row.Id, "timeline"),
                    Findings = ReadItems(row.FindingsJson, row.Id, "findings"),
                };
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        public async Task<DeviceDiagnosticAnalysisInfo> GetAsync(int analysisId, int? orgItemId)
        {
            var db = _dbContextFactory.Create();
            try
            {
                // A null orgItemId matches any org; otherwise a row from another org reads as not
                // found.
                var entity = await db.DeviceDiagnosticAnalyses
                    .FirstOrDefaultAsync(a => a.Id == analysisId && (orgItemId == null || a.OrgItemId == orgItemId));
                return entity == null ? null : Map(entity);
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        public async Task<bool> DeleteAsync(int analysisId, int? orgItemId)
        {
            var db = _dbContextFactory.Create();
            try
            {
                var entity = await db.DeviceDiagnosticAnalyses
                    .FirstOrDefaultAsync(a => a.Id == analysisId && (orgItemId == null || a.OrgItemId == orgItemId));
                // Returns false both for a missing row and for one outside the org.
                if (entity == null)
                {
                    return false;
                }

                db.DeviceDiagnosticAnalyses.Remove(entity);
                await db.SaveChangesAsync();
                return true;
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        public async Task<DiagnosticAnalysisFeedback> SubmitFeedbackAsync(int analysisId, int? orgItemId, int? userId,
            DiagnosisFeedbackVerdict verdict, string actualCause)
        {
            var db = _dbContextFactory.Create();
            try
            {
                var analysis = await db.DeviceDiagnosticAnalyses
                    .FirstOrDefaultAsync(a => a.Id == analysisId && (orgItemId == null || a.OrgItemId == orgItemId));
                if (analysis == null)
                {
                    return null;
                }

                // The judged cause is captured from the stored result at submission time, as are
                // the model name and prompt version, so the feedback row records what was judged.
                var judgedCause = TopCauseTitle(analysis.ResultJson);
                // A blank actual cause is stored as null, so that feedback is never picked up by
                // the judged-title query in AttachPriorDiagnosisAsync.
                var entity = new DeviceDiagnosticAnalysisFeedbackEntity
                {
                    AnalysisId = analysis.Id,
                    BundleId = analysis.BundleId,
                    DeviceId = analysis.DeviceId,
                    OrgItemId = analysis.OrgItemId,
                    Verdict = (byte)verdict,
                    ActualCause = Trim(actualCause),
                    JudgedCause = judgedCause,
                    ModelName = analysis.ModelName,
                    PromptVersion = analysis.PromptVersion,
                    UserId = userId,
                    CreatedAtUtc = DateTime.UtcNow
                };
                db.DeviceDiagnosticAnalysisFeedback.Add(entity);
                await db.SaveChangesAsync();
                return Map(entity);
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        public async Task<DiagnosticAnalysisFeedback[]> GetFeedbackAsync(int analysisId, int? orgItemId)
        {
            var db = _dbContextFactory.Create();
            try
            {
                // A null orgItemId returns feedback from any org, newest first with the higher id
                // breaking ties.
                var entities = await db.DeviceDiagnosticAnalysisFeedback
                    .Where(f => f.AnalysisId == analysisId && (orgItemId == null || f.OrgItemId == orgItemId))
                    .OrderByDescending(f => f.CreatedAtUtc).ThenByDescending(f => f.Id)
                    .ToListAsync();
                return entities.Select(Map).ToArray();
            }
            finally
            {
                await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Returns the title of the lowest-ranked cause, a fixed placeholder when the result
        /// reports insufficient evidence, or null for empty, unreadable or cause-less results.
        /// Example: causes ranked 2 and 1 yield the rank-1 title.
        /// </summary>
        private static string TopCauseTitle(string resultJson)
        {
            if (string.IsNullOrWhiteSpace(resultJson))
            {
                return null;
            }

            try
            {
                var result = JsonConvert.DeserializeObject<DiagnosticAnalysisResult>(resultJson);
                if (result == null)
                {
                    return null;
                }

                return result.InsufficientEvidence
                    ? "(insufficient evidence)"
                    : result.Causes.OrderBy(c => c.Rank).FirstOrDefault()?.Title;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Blank or whitespace input becomes null; anything else has its outer whitespace removed.
        /// </summary>
        private static string Trim(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        /// <summary>
        /// Copies the feedback row, casting the stored verdict byte back to the enum.
        /// </summary>
        private static DiagnosticAnalysisFeedback Map(DeviceDiagnosticAnalysisFeedbackEntity entity)
        {
            return new DiagnosticAnalysisFeedback
            {
                Id = entity.Id,
                AnalysisId = entity.AnalysisId,
                BundleId = entity.BundleId,
                DeviceId = entity.DeviceId,
                OrgItemId = entity.OrgItemId,
                Verdict = (DiagnosisFeedbackVerdict)entity.Verdict,
                ActualCause = entity.ActualCause,
                JudgedCause = entity.JudgedCause,
                ModelName = entity.ModelName,
                PromptVersion = entity.PromptVersion,
                UserId = entity.UserId,
                CreatedAtUtc = entity.CreatedAtUtc
            };
        }

        /// <summary>
        /// Marks the row Failed with the reason and completion time, saves, logs a warning and maps
        /// it back. durationMs stays null for failures that happen before the model call.
        /// </summary>
        private static async Task<DeviceDiagnosticAnalysisInfo> FailAsync(EnterpriseServerContext db,
            DeviceDiagnosticAnalysesEntity analysis, string reason, CancellationToken cancellationToken,
            int? durationMs = null)
        {
            analysis.Status = (byte)DiagnosticAnalysisStatus.Failed;
            analysis.FailureReason = reason;
            analysis.CompletedAtUtc = DateTime.UtcNow;
            analysis.DurationMs = durationMs;
            await db.SaveChangesAsync(cancellationToken);
            Log.WriteWarning($"Diagnostic analysis {analysis.Id} for bundle {analysis.BundleId} failed: {reason}");
            return Map(analysis);
        }

        /// <summary>
        /// Stores the result JSON with its schema version, the token counts and duration. It also
        /// stores the digest's timeline and findings, converted to item infos, so later facet
        /// queries need no digest.
        /// </summary>
        private static async Task<DeviceDiagnosticAnalysisInfo> CompleteAsync(EnterpriseServerContext db,
            DeviceDiagnosticAnalysesEntity analysis, DiagnosticAnalysisResult result, DiagnosticAnalysisStatus status,
            int? inputTokens, int? outputTokens, int? durationMs, string modelName, DiagnosisDigestIndex digest,
            CancellationToken cancellationToken)
        {
            analysis.Status = (byte)status;
            analysis.ResultJson = JsonConvert.SerializeObject(result);
            analysis.ResultSchemaVersion = result.SchemaVersion;
            analysis.CompletedAtUtc = DateTime.UtcNow;
            analysis.InputTokens = inputTokens;
            analysis.OutputTokens = outputTokens;
            analysis.DurationMs = durationMs;
            analysis.TimelineJson = JsonConvert.SerializeObject(digest.Timeline.Select(MapTimelineItem));
            analysis.FindingsJson = JsonConvert.SerializeObject(digest.Findings.Select(MapTimelineItem));
            // A null or blank model name keeps whatever name the row already has, as on the
            // empty-digest path.
            if (!string.IsNullOrWhiteSpace(modelName))
            {
                analysis.ModelName = modelName;
            }
            await db.SaveChangesAsync(cancellationToken);
            return Map(analysis);
        }

        /// <summary>
        /// Reads one stored analysis column back as the facet query's in-memory items; a cell
        /// that cannot be read is logged and read as empty.
        /// </summary>
        private static List<DiagnosisTimelineItemInfo> ReadItems(string json, int analysisId, string what)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new List<DiagnosisTimelineItemInfo>();
            }

            try
            {
                // A JSON null literal deserialises to null and is replaced by an empty list.
                return JsonConvert.DeserializeObject<List<DiagnosisTimelineItemInfo>>(json)
                    ?? new List<DiagnosisTimelineItemInfo>();
            }
            catch (Exception ex)
            {
                Log.WriteWarning($"Could not read the stored {what} for diagnostic analysis {analysisId}: {ex.Message}");
                return new List<DiagnosisTimelineItemInfo>();
            }
        }

        /// <summary>
        /// The digest item's label becomes the stored title; every other field carries across
        /// unchanged.
        /// </summary>
        private static DiagnosisTimelineItemInfo MapTimelineItem(DiagnosisDigestItem item)
        {
            return new DiagnosisTimelineItemInfo
            {
                Id = item.Id,
                Kind = item.Kind,
                Title = item.Label,
                Detail = item.Detail,
                Collector = item.Collector,
                Artifact = item.Artifact,
                Severity = item.Severity,
                OccurredAtUtc = item.OccurredAtUtc
            };
        }

        private static DeviceDiagnosticAnalysisInfo Map(DeviceDiagnosticAnalysesEntity entity)
        {
            var info = new DeviceDiagnosticAnalysisInfo
            {
                Id = entity.Id,
                BundleId = entity.BundleId,
                DeviceId = entity.DeviceId,
                OrgItemId = entity.OrgItemId,
                Status = (DiagnosticAnalysisStatus)entity.Status,
                TriggerSource = (DiagnosticAnalysisTrigger)entity.TriggerSource,
                RequestedByUserId = entity.RequestedByUserId,
                RequestedAtUtc = entity.RequestedAtUtc,
                CompletedAtUtc = entity.CompletedAtUtc,
                ModelName = entity.ModelName,
                PromptVersion = entity.PromptVersion,
                FailureReason = entity.FailureReason,
                InputTokens = entity.InputTokens,
                OutputTokens = entity.OutputTokens,
                DurationMs = entity.DurationMs
            };
            // Rows without a stored result, such as pending, failed or rejected ones, map without
            // one.
            if (string.IsNullOrWhiteSpace(entity.ResultJson))
            {
                return info;
            }

            try
            {
                // Real names are restored in the JSON before deserialising, so callers never see
                // tokens.
                info.Result = JsonConvert.DeserializeObject<DiagnosticAnalysisResult>(
                    RestoreJson(entity.ResultJson, entity.PseudonymMapJson));
            }
            catch (Exception ex)
            {
                // An unreadable result marks only the returned info as Failed with the reason; the
                // stored row is not changed.
                info.FailureReason = "The stored diagnosis could not be read: " + ex.Message;
                info.Status = DiagnosticAnalysisStatus.Failed;
            }

            return info;
        }

        /// <summary>
        /// Restores the real names the pseudonym map records in every string leaf of the stored
        /// result JSON, so the kept drill-down column reads like the live rendering.
        /// </summary>
        internal static string RestoreJson(string resultJson, string pseudonymMapJson)
        {
            // Returns the input unchanged when there is no map, the map does not parse, or the map
            // is empty.
            if (string.IsNullOrWhiteSpace(pseudonymMapJson))
            {
                return resultJson;
            }

            Dictionary<string, string> map;
            try
            {
                map = JsonConvert.DeserializeObject<Dictionary<string, string>>(pseudonymMapJson);
            }
            catch (Exception)
            {
                return resultJson;
            }
            if (map == null || map.Count == 0)
            {
                return resultJson;
            }

            // Date parsing is turned off so date-like strings remain string tokens and are written
            // back in their stored form.
            var root = JsonConvert.DeserializeObject<JToken>(resultJson,
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            if (root == null)
            {
                return resultJson;
            }

            // "..*" selects every descendant token. Only string values are rewritten, and the list
            // is built before any value changes so the tree is not altered mid-enumeration.
            foreach (var value in root.SelectTokens("..*").OfType<JValue>()
                .Where(v => v.Type == JTokenType.String).ToList())
            {
                value.Value = DiagnosisPseudonymiser.Restore((string)value.Value, map);
            }
            // Written back compact, without indentation.
            return root.ToString(Formatting.None);
        }
    }
}
