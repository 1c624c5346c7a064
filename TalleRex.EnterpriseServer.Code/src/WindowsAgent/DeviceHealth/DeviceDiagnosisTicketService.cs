/*
 * Turns finished device diagnoses into ConnectWise ticket work and reports every outcome as a
 * task-manager line instead of throwing. EnsureTicketForAnalysisAsync runs the WhyNoTicket gates
 * first and, only if all pass, reads the bundle and device rows without tracking. It then builds a
 * DeviceDiagnosisTicketRequest holding the ticket text, the Markdown report and two callbacks, and
 * hands it to the ConnectWise controller. NoteExclusionAsync and NoteRequestingTicketAsync write
 * single notes: one for an accepted problem, one onto the ticket that asked for a
 * collect-and-diagnose run. Each method creates and disposes its own database context, so no state
 * is shared between calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    /// <summary>
    /// Opens, or updates, the ConnectWise ticket that a scheduled diagnosis leaves behind
    /// (<see cref="IDeviceDiagnosisTicketService"/>). The ticket is made by
    /// <see cref="IConnectWiseController.EnsureDeviceDiagnosisTicketAsync"/>.
    /// </summary>
    public class DeviceDiagnosisTicketService : IDeviceDiagnosisTicketService
    {
        /// <summary>
        /// Produces a fresh EnterpriseServerContext for each method call; no context is kept on the
        /// instance.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// These deferred services are reached only through .Value inside the methods, never in the
        /// constructor.
        /// </summary>
        private readonly Defer<IConnectWiseController> _connectWise;
        private readonly Defer<IDeviceDiagnosticBundleService> _bundles;
        private readonly Defer<IDeviceDiagnosticAnalysisService> _analyses;
        private readonly Defer<IDeviceAutoDeepDiveService> _autoDeepDive;
        private readonly Defer<IWindowsAgentController> _windowsAgent;
        private readonly Defer<IOrganizationController> _organizations;
        /// <summary>
        /// Sink for both progress and error lines; for the two Task-returning methods it is the
        /// only place a result or failure shows up.
        /// </summary>
        private readonly ITaskManager _taskManager;

        public DeviceDiagnosisTicketService(
            IDbContextFactory dbContextFactory,
            Defer<IConnectWiseController> connectWise,
            Defer<IDeviceDiagnosticBundleService> bundles,
            Defer<IDeviceDiagnosticAnalysisService> analyses,
            Defer<IDeviceAutoDeepDiveService> autoDeepDive,
            Defer<IWindowsAgentController> windowsAgent,
            Defer<IOrganizationController> organizations,
            ITaskManager taskManager)
        {
            this._dbContextFactory = dbContextFactory;
            this._connectWise = connectWise;
            this._bundles = bundles;
            this._analyses = analyses;
            this._autoDeepDive = autoDeepDive;
            this._windowsAgent = windowsAgent;
            this._organizations = organizations;
            this._taskManager = taskManager;
        }

        /// <summary>
        /// Opens or updates the ticket for a finished diagnosis. Every refusal is written
        /// as a task line saying why.
        /// </summary>
        public async Task EnsureTicketForAnalysisAsync(DeviceDiagnosticAnalysisInfo analysis)
        {
            // A null analysis returns silently, without the task line that the other refusals get.
            if (analysis == null) return;

            try
            {
                // The gates run before any context is opened, so a refused diagnosis costs no
                // database work.
                string whyNot = this.WhyNoTicket(analysis);
                if (whyNot != null) this._taskManager.Write("No device diagnosis ticket: " + whyNot + ".");

                else await using (EnterpriseServerContext db = this._dbContextFactory.Create())
                {
                    // The bundle row may be missing; then its trigger reason and size reach the
                    // text builders and the request as null.
                    var bundle = await db.DeviceDiagnosticBundles.AsNoTracking()
                        .Where(b => b.Id == analysis.BundleId)
                        .Select(b => new { b.Id, b.TriggerReason, b.SizeBytes })
                        .FirstOrDefaultAsync();

                    var device = await db.Device.AsNoTracking()
                        .Where(d => d.ID == analysis.DeviceId)
                        .Select(d => new { d.FriendlyName, d.Name })
                        .FirstOrDefaultAsync();

                    // Picks the FriendlyName if it is not blank, otherwise Name, otherwise the id.
                    // A blank FriendlyName and Name "PC-01" give "PC-01"; no device row for id 42
                    // gives "device 42".
                    string deviceName = !string.IsNullOrWhiteSpace(device?.FriendlyName)
                        ? device.FriendlyName
                        : device?.Name ?? "device " + analysis.DeviceId;

                    // The null-forgiving operator holds because WhyNoTicket returned null, and it
                    // refuses any analysis whose Result is null.
                    DiagnosticAnalysisResult result = analysis.Result!;

                    // The moment of the diagnosis, not of the bundle.
                    DateTime diagnosedAt = analysis.CompletedAtUtc ?? DateTime.UtcNow;

                    // The link can be null, as NoteRequestingTicketAsync's own check shows; it is
                    // passed on unchanged here.
                    string deepLink = await this._bundles.Value.GetDiagnosticsPageUrlAsync(analysis.BundleId);

                    // Urgency comes from the top cause and falls back to Monitor when no top cause
                    // is found. The two delegates capture this analysis, its result, the bundle,
                    // diagnosedAt and the link, so the controller can build a note or read the
                    // bundle only when it decides to.
                    var request = new DeviceDiagnosisTicketRequest
                    {
                        DeviceId = analysis.DeviceId,
                        OrgItemId = analysis.OrgItemId,
                        AnalysisId = analysis.Id,
                        Summary = DiagnosisTicketText.Summary(deviceName, result),
                        Description = DiagnosisTicketText.Description(
                            deviceName, result, bundle?.TriggerReason, deepLink, analysis.BundleId, analysis.Id),
                        Urgency = DiagnosisTicketText.TopCause(result)?.Urgency ?? DiagnosisUrgency.Monitor,
                        DeepLink = deepLink,

                        BuildAppendNoteAsync = async (lastAnalysisId, lastAtUtc) =>
                        {
                            // The callback gets the id and time of the analysis last written to
                            // the ticket and loads it within the same org item. If it is not found
                            // or has no result, topCause stays null.
                            DeviceDiagnosticAnalysisInfo? last =
                                await this._analyses.Value.GetAsync(lastAnalysisId, analysis.OrgItemId);
                            DiagnosticAnalysisResult? lastResult = last?.Result;
                            string topCause = lastResult == null ? null : DiagnosisTicketText.TopCause(lastResult)?.Title;

                            // The note carries this diagnosis together with the previous top
                            // cause's title and time, so the ticket shows how the finding changed.
                            return DiagnosisTicketText.AppendNote(
                                diagnosedAt, result, bundle?.TriggerReason, topCause, (DateTime?)lastAtUtc, deepLink,
                                analysis.BundleId, analysis.Id);
                        },

                        ReportFileName = DiagnosisReportRenderer.FileName("diagnosis", deviceName, diagnosedAt, ".md"),
                        ReportMarkdown = DiagnosisReportRenderer.Render(
                            deviceName, result, analysis.Id, analysis.BundleId, diagnosedAt,
                            analysis.ModelName, analysis.PromptVersion),
                        BundleSizeBytes = bundle?.SizeBytes,
                        BundleFileName = DiagnosisReportRenderer.FileName("bundle", deviceName, diagnosedAt, ".zip"),
                        ReadBundleAsync = maxBytes => this._bundles.Value.ReadBundleBytesAsync(analysis.BundleId, maxBytes)
                    };

                    // Only the outcome's Message is used; it is logged with a trailing period
                    // whatever the outcome says.
                    DeviceDiagnosisTicketOutcome outcome =
                        await this._connectWise.Value.EnsureDeviceDiagnosisTicketAsync(request);

                    this._taskManager.Write(outcome.Message + ".");
                }
            }
            catch (Exception ex)
            {
                // Telling a technician later beats failing the analysis now: the diagnosis is
                // stored and on the device's Diagnostics tab whatever became of the ticket.
                this._taskManager.WriteError(ex, "The ConnectWise ticket for diagnosis " + analysis.Id + " could not be opened or updated. The diagnosis is stored and shown on the device's Diagnostics tab.");
            }
        }

        /// <summary>
        /// Adds a note about an accepted problem to the device's diagnosis ticket.
        /// </summary>
        public async Task NoteExclusionAsync(int deviceId, string exclusionDescription)
        {
            // No gates or lookups run here; the controller alone finds the device's ticket, and
            // any failure is logged, not rethrown.
            try
            {
                await this._connectWise.Value
                    .NoteDeviceDiagnosisExclusionAsync(deviceId, exclusionDescription);
            }
            catch (Exception ex)
            {
                // Telling a technician later beats failing the whole exclusion over a missing
                // note: the exclusion itself is what stops the next diagnosis.
                this._taskManager.WriteError(ex, "The accepted-problem note could not be added to device " + deviceId + "'s diagnosis ticket.");
            }
        }

        /// <summary>
        /// Writes a completed collect-and-diagnose run onto the ticket that requested it — the
        /// diagnosis itself when it completed, otherwise a line saying the collection finished.
        /// </summary>
        /// <param name="analysis">The diagnosis of the same request, or null when none was requested or it could not run.</param>
        public async Task<bool> NoteRequestingTicketAsync(int bundleId, DeviceDiagnosticAnalysisInfo? analysis)
        {
            try
            {
                // A separate context, disposed at the end of the block, even on the early return.
                await using (EnterpriseServerContext db = this._dbContextFactory.Create())
                {
                    var bundle = await db.DeviceDiagnosticBundles.AsNoTracking()
                        .Where(b => b.Id == bundleId)
                        .Select(b => new { b.Id, b.TicketId, b.TriggerReason, b.DeviceId })
                        .FirstOrDefaultAsync();

                    // Returns false, with no task line, when the bundle row is missing, its
                    // TicketId is null or not positive (for example 0), or its trigger reason is
                    // not a ticket request.
                    if (bundle?.TicketId == null || bundle.TicketId.Value <= 0
                        || !TicketDeviceDiagnosticsService.IsTicketRequested(bundle.TriggerReason))
                        return false;

                    var device = await db.Device.AsNoTracking()
                        .Where(d => d.ID == bundle.DeviceId)
                        .Select(d => new { d.FriendlyName, d.Name })
                        .FirstOrDefaultAsync();

                    string deviceName = !string.IsNullOrWhiteSpace(device?.FriendlyName)
                        ? device.FriendlyName
                        : device?.Name ?? "device " + bundle.DeviceId;

                    string deepLink = await this._bundles.Value.GetDiagnosticsPageUrlAsync(bundle.Id);

                    // A completed analysis with a result gets the full description. Otherwise the
                    // line says the collection finished and names the end state: "could not run"
                    // when analysis is null, or "ended Failed" for status Failed. With no link,
                    // the sentence ends in a period.
                    string line = analysis?.Status == DiagnosticAnalysisStatus.Completed && analysis.Result != null
                        ? "Device diagnosis for " + deviceName + Environment.NewLine + Environment.NewLine +
                          DiagnosisTicketText.Description(deviceName, analysis.Result, bundle.TriggerReason, deepLink, bundle.Id, analysis.Id)
                        : "Device diagnostics for " + deviceName + " were collected, but the AI diagnosis " +
                          (analysis == null ? "could not run" : $"ended {analysis.Status}") + ". " +
                          "The collected bundle is on the device's Diagnostics tab" +
                          (deepLink == null ? "." : ": " + deepLink);

                    // The note goes to the ticket stored on the bundle, not to any ticket found
                    // through the device.
                    this._connectWise.Value.AddInternalNote(bundle.TicketId.Value, line);

                    this._taskManager.Write($"Device diagnosis of bundle {bundle.Id} written on ticket {bundle.TicketId}.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                this._taskManager.WriteError(ex, $"The device diagnosis of bundle {bundleId} could not be written on the ticket that requested it.");
                // The catch also returns true, so false comes only from the ticket-request check
                // above.
                return true;
            }
        }

        /// <summary>
        /// Why this diagnosis must not turn into a ticket, or null when it may.
        /// </summary>
        private string? WhyNoTicket(DeviceDiagnosticAnalysisInfo analysis)
        {
            // The technician is at the screen, looking at the finished diagnosis.
            if (analysis.TriggerSource != DiagnosticAnalysisTrigger.Automatic)
                return "a technician ran this diagnosis";

            // An analysis that is not Completed, or that lacks a result, is refused with its
            // status in the text, for example "the diagnosis ended Failed".
            if (analysis.Status != DiagnosticAnalysisStatus.Completed || analysis.Result == null)
                return "the diagnosis ended " + analysis.Status + ", not with a problem found";

            // The customer already accepted this problem on this device.
            if (this._windowsAgent.Value.GetDeviceSettings(analysis.DeviceId)?.AutoDiagnosisExcluded == true)
                return "the device is excluded as an accepted problem";

            // OrgItemId is passed even when it has no value; the deep-dive service decides
            // coverage for that case.
            if (!this._autoDeepDive.Value.IsServiceLevelCovered(analysis.OrgItemId))
                return "the organization's service level does not include automatic diagnosis";

            // This setting is only looked up when there is an org item; with none, this gate is
            // skipped.
            if (analysis.OrgItemId.HasValue && ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForDeviceDiagnosisDisabled(
                    this._organizations.Value.GetOrganizationAzureSecuritySettings(analysis.OrgItemId.Value)))
                return "the organization has device diagnosis tickets turned off";

            // The gates run in a fixed order and the first failing one supplies the logged reason;
            // null means every gate passed.
            return null;
        }
    }
}
