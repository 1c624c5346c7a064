/*
 * Serves diagnostic bundles and their analyses to callers, and renders the diagnosis and
 * bundle-link blocks used in notification e-mails. Most public methods follow the same sequence.
 * They load the bundle or analysis under the optional orgItemId scope and return null, false or an
 * empty result when it is missing. They then load the device and run the organisation check
 * against the device's organisation. Only then do they call the bundle or analysis service, scoped
 * to orgItemId or, when absent, the device's own organisation. Analyses and deletions run inside a
 * task-manager task that records parameters and errors and is disposed in a finally block.
 * Artifact reads widen the allow list with the evidence the latest analysis cited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController
    {
        
        #region "Diagnostic analysis"

        /// <summary>
        /// Renders a diagnosis as a plain-text or HTML block for the notification e-mails, or an
        /// empty string when there is no analysis.
        /// </summary>
        private static string BuildDiagnosisBlock(
            DeviceDiagnosticAnalysisInfo analysis, bool isHtml)
        {
            // A null analysis yields an empty block, so the result can be appended to an e-mail
            // body without a null check.
            if (analysis == null)
            {
                return string.Empty;
            }

            // Causes is null whenever Result is null, so wasEvaluated is true only for a Completed
            // analysis that names at least one cause.
            var causes = analysis.Result?.Causes;
            var wasEvaluated = analysis.Status == DiagnosticAnalysisStatus.Completed
                && causes != null && causes.Count > 0;

            // A non-null verdict is a one-paragraph outcome that replaces the detailed rendering.
            // The default arm covers Completed and any status not listed. It yields null only when
            // wasEvaluated is true, so a null verdict guarantees that Result and causes are
            // non-null in the code below. A Completed analysis with zero causes gets the "finished
            // without naming a cause" sentence instead.
            string verdict = analysis.Status switch
            {
                DiagnosticAnalysisStatus.Pending =>
                    "The analysis of this bundle is still running. It will appear on the device's "
                    + "Diagnostics tab when it finishes.",
                DiagnosticAnalysisStatus.Failed =>
                    "The analysis could not be run: " + (analysis.FailureReason ?? "unknown reason")
                    + ". This says nothing about the machine.",
                DiagnosticAnalysisStatus.Rejected =>
                    "An answer was produced and discarded, because it cited evidence that is not "
                    + "in this bundle. Nothing is being reported rather than something unchecked.",
                DiagnosticAnalysisStatus.Healthy =>
                    "No problem found. "
                    + (string.IsNullOrEmpty(analysis.Result?.Summary)
                        ? "The evidence in this bundle shows a healthy machine."
                        : analysis.Result.Summary),
                DiagnosticAnalysisStatus.InsufficientEvidence =>
                    "The evidence in this bundle does not support a conclusion"
                    + (string.IsNullOrEmpty(analysis.Result?.InsufficientEvidenceReason)
                        ? "."
                        : ": " + analysis.Result.InsufficientEvidenceReason),
                _ => wasEvaluated ? null : "The analysis finished without naming a cause."
            };

            // The plain-text form uses CRLF line endings and indents each cause's detail lines by
            // three spaces.
            if (!isHtml)
            {
                var text = "\r\n\r\nDiagnosis\r\n---------\r\n";
                // The verdict ends the block: no summary, causes, questions or model footer follow
                // it.
                if (verdict != null)
                {
                    return text + verdict + "\r\n";
                }

                // Result cannot be null here, because reaching this line means the verdict was
                // null, which requires causes taken from a non-null Result.
                if (!string.IsNullOrEmpty(analysis.Result.Summary))
                {
                    text += analysis.Result.Summary + "\r\n";
                }
                // Each cause opens with its rank, title, confidence and component kind. For
                // example, rank 2 with confidence 75 starts the line "2. " and contains "(75%
                // confidence, ".
                foreach (var cause in causes)
                {
                    text += "\r\n" + cause.Rank + ". " + cause.Title
                        + " (" + cause.Confidence + "% confidence, " + cause.ComponentKind + ")\r\n";
                    if (!string.IsNullOrEmpty(cause.Explanation))
                    {
                        text += "   " + cause.Explanation + "\r\n";
                    }
                    if (!string.IsNullOrEmpty(cause.Remediation))
                    {
                        text += "   Suggested: " + cause.Remediation + "\r\n";
                    }
                    // Triage returns null when the cause has neither a recognised impact nor a
                    // recognised urgency, and then the line is left out.
                    var triage = Triage(cause);
                    if (triage != null)
                    {
                        text += "   " + triage + "\r\n";
                    }
                    if (cause.ConfirmSteps != null && cause.ConfirmSteps.Count > 0)
                    {
                        // The first step only.
                        text += "   Confirm first: " + cause.ConfirmSteps[0] + "\r\n";
                    }
                    // The escalation condition is the last line of a cause; the blank line between
                    // causes comes from the leading CRLF of the next rank line.
                    if (!string.IsNullOrEmpty(cause.EscalateWhen))
                    {
                        text += "   Escalate when: " + cause.EscalateWhen + "\r\n";
                    }

                }

                // The questions follow all the causes as a single dashed list, and the heading is
                // printed only when there is at least one question.
                var ask = analysis.Result.QuestionsForUser;
                if (ask != null && ask.Count > 0)
                {
                    text += "\r\nAsk the user:\r\n";
                    foreach (var question in ask)
                    {
                        text += "   - " + question + "\r\n";
                    }
                }

                // The footer names the model that produced the answer and points to the
                // Diagnostics tab for the evidence.
                return text + "\r\nProduced by " + analysis.ModelName
                    + " from this bundle's digest. It is a suggestion, not a verdict - the evidence"
                    + " behind each cause is on the Diagnostics tab.\r\n";
            }

            // The HTML form passes each free-text value (verdict, summary, title, explanation,
            // remediation, triage, steps, questions, model name) through WebUtility.HtmlEncode.
            var html = "<hr /><h3>Diagnosis</h3>";
            if (verdict != null)
            {
                // The verdict is encoded because it can carry FailureReason, Summary or
                // InsufficientEvidenceReason text taken from the analysis.
                return html + "<p>" + global::System.Net.WebUtility.HtmlEncode(verdict) + "</p>";
            }

            if (!string.IsNullOrEmpty(analysis.Result.Summary))
            {
                html += "<p>" + global::System.Net.WebUtility.HtmlEncode(analysis.Result.Summary) + "</p>";
            }
            // In HTML the numbering comes from the ordered list's position, so cause.Rank is not
            // printed.
            html += "<ol>";
            foreach (var cause in causes)
            {
                // The dash is written as the literal &mdash; entity, outside the encoded title.
                html += "<li><strong>" + global::System.Net.WebUtility.HtmlEncode(cause.Title) + "</strong>"
                    + " &mdash; " + cause.Confidence + "% confidence, " + cause.ComponentKind;
                if (!string.IsNullOrEmpty(cause.Explanation))
                {
                    html += "<br />" + global::System.Net.WebUtility.HtmlEncode(cause.Explanation);
                }
                if (!string.IsNullOrEmpty(cause.Remediation))
                {
                    html += "<br /><em>Suggested:</em> " + global::System.Net.WebUtility.HtmlEncode(cause.Remediation);
                }
                var triage = Triage(cause);
                if (triage != null)
                {
                    html += "<br /><em>" + global::System.Net.WebUtility.HtmlEncode(triage) + "</em>";
                }
                if (cause.ConfirmSteps != null && cause.ConfirmSteps.Count > 0)
                {
                    html += "<br /><em>Confirm first:</em> "
                        + global::System.Net.WebUtility.HtmlEncode(cause.ConfirmSteps[0]);
                }
                if (!string.IsNullOrEmpty(cause.EscalateWhen))
                {
                    html += "<br /><em>Escalate when:</em> "
                        + global::System.Net.WebUtility.HtmlEncode(cause.EscalateWhen);
                }

                html += "</li>";
            }
            html += "</ol>";

            // Questions become an unordered list under a bold heading, only when at least one
            // exists.
            var askHtml = analysis.Result.QuestionsForUser;
            if (askHtml != null && askHtml.Count > 0)
            {
                html += "<p><strong>Ask the user:</strong></p><ul>";
                foreach (var question in askHtml)
                {
                    html += "<li>" + global::System.Net.WebUtility.HtmlEncode(question) + "</li>";
                }
                html += "</ul>";
            }

            // The footer wording matches the plain-text footer, set in small type.
            html += "<p><small>Produced by " + global::System.Net.WebUtility.HtmlEncode(analysis.ModelName)
                + " from this bundle's digest. It is a suggestion, not a verdict - the evidence behind"
                + " each cause is on the Diagnostics tab.</small></p>";
            return html;
        }

        /// <summary>
        /// Renders the technician-triage framing of a cause - whether it is affecting the user, and
        /// how urgently it wants a look - or <c>null</c> when neither is set.
        /// </summary>
        private static string Triage(DiagnosisCause cause)
        {
            // Unset or unrecognised impact values map to null, which drops that half of the triage
            // line.
            string affecting = cause.Impact switch
            {
                DiagnosisImpact.AffectsUser => "Affecting the user",
                DiagnosisImpact.Risk => "Risk",
                DiagnosisImpact.Hygiene => "Housekeeping",
                _ => null
            };

            // Urgency is mapped the same way, with null for values outside Now, Soon and Monitor.
            string urgency = cause.Urgency switch
            {
                DiagnosisUrgency.Now => "act now",
                DiagnosisUrgency.Soon => "act soon",
                DiagnosisUrgency.Monitor => "monitor",
                _ => null
            };

            // Both halves missing yields null, and both renderers then skip the triage line.
            if (affecting is null && urgency is null)
            {
                return null;
            }

            // Urgency alone is capitalised so it reads as a sentence start: "monitor" becomes
            // "Monitor", using the range operator for the remainder.
            if (affecting is null)
            {
                return char.ToUpperInvariant(urgency[0]) + urgency[1..];
            }

            // Risk with Soon gives "Risk - act soon". Risk alone gives "Risk".
            return urgency is null ? affecting : affecting + " - " + urgency;
        }

        /// <summary>
        /// Renders the download link, its expiry and the link to the Diagnostics tab for the
        /// notification e-mails, or the reason no download link could be created.
        /// </summary>
        
        private static string BuildBundleLinksBlock(DiagnosticBundleReadyNotice notice, bool isHtml)
        {
            // The "u" format prints the value as yyyy-MM-dd HH:mm:ssZ without converting it, so
            // LinkExpiresAtUtc must already be in UTC for the Z suffix to hold.
            var expiry = notice.LinkExpiresAtUtc.ToString(
                "u", global::System.Globalization.CultureInfo.InvariantCulture);

            if (!isHtml)
            {
                var text = "\r\n";
                // Without a download URL, the reason the link could not be made is shown instead,
                // and the Diagnostics tab is named as the fallback.
                if (notice.DownloadUrl != null)
                {
                    text += "\r\nDownload the diagnostic bundle: " + notice.DownloadUrl
                        + "\r\nThis link expires " + expiry + ".";
                }
                else
                {
                    text += "\r\nThe bundle was collected, but no download link could be created: "
                        + notice.DownloadUnavailableReason + "\r\nIt can still be downloaded from"
                        + " the Diagnostics tab.";
                }

                // The Diagnostics tab link is added only when a page URL was supplied.
                if (!string.IsNullOrEmpty(notice.DiagnosticsPageUrl))
                {
                    text += "\r\nOpen the device's Diagnostics tab: " + notice.DiagnosticsPageUrl;
                }

                // A partial bundle gets a closing warning that lists its failed collectors, since
                // any conclusion rests on incomplete evidence.
                if (notice.IsPartial)
                {
                    text += "\r\n\r\nThis bundle is incomplete, so anything concluded from it "
                        + "rests on less than the whole picture: " + notice.FailedCollectors;
                }

                return text;
            }

            // The HTML form mirrors the text form: the download link or the reason, then the tab
            // link, then the partial-bundle warning.
            var html = "<hr />";
            if (notice.DownloadUrl != null)
            {
                html += "<p><a href=\""
                    + notice.DownloadUrl
                    + "\">Download the diagnostic bundle</a><br />This link expires "
                    + expiry + ".";

                html += "</p>";
            }
            else
            {
                html += "<p>The bundle was collected, but no download link could be created: "
                    + notice.DownloadUnavailableReason + "<br />It can still be downloaded from the"
                    + " Diagnostics tab.</p>";
            }

            if (!string.IsNullOrEmpty(notice.DiagnosticsPageUrl))
            {
                html += "<p><a href=\"" + notice.DiagnosticsPageUrl
                    + "\">Open the device's Diagnostics tab</a></p>";
            }

            // FailedCollectors is HTML-encoded in the incomplete-bundle paragraph.
            if (notice.IsPartial)
            {
                html += "<p><strong>This bundle is incomplete</strong>, so anything concluded from"
                    + " it rests on less than the whole picture: "
                    + global::System.Net.WebUtility.HtmlEncode(notice.FailedCollectors) + "</p>";
            }

            return html;
        }

        
        /// <summary>
        /// The bundle is identified by device and bundle GUIDs, and the call passes straight
        /// through to the bundle service with the reason.
        /// </summary>
        public async Task AbandonDiagnosticBundleUpload(
            Guid deviceGuid, Guid bundleGuid, string reason)
        {
            await _deviceDiagnosticBundleService.Value.AbandonUploadAsync(
                deviceGuid, bundleGuid, reason);
        }

        
        /// <summary>
        /// Progress reports are keyed by the device GUID and forwarded unchanged.
        /// </summary>
        public async Task ReportDiagnosticBundleProgress(
            Guid deviceGuid, DiagnosticBundleProgressRequest request)
        {
            await _deviceDiagnosticBundleService.Value.ReportProgressAsync(deviceGuid, request);
        }

        
        public async Task<DeviceDiagnosticBundleInfo[]> GetDeviceDiagnosticBundles(
            int deviceId, int? orgItemId = null)
        {
            // The organisation gate runs before anything looks at the device's bundles.
            var device = GetDeviceLite(deviceId);
            // The access check uses the device's own organisation, whatever orgItemId the caller
            // passed.
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // The listing is scoped to orgItemId when given, otherwise to the device's
            // organisation.
            return await _deviceDiagnosticBundleService.Value.GetBundlesAsync(
                device.Id, orgItemId ?? device.ItemId);
        }

        
        public async Task<DeviceDiagnosticBundleInfo> GetDeviceDiagnosticBundle(
            int bundleId, int? orgItemId = null)
        {
            // A bundle not found under the given scope returns null before any device lookup or
            // access check.
            var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(
                bundleId, orgItemId);
            if (bundle == null)
            {
                return null;
            }

            var device = GetDeviceLite(bundle.DeviceId);
            // The bundle is returned only after the organisation check for its device has run.
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            return bundle;
        }

        
        public DeviceAutoDeepDivePolicy GetDeviceAutoDeepDivePolicy(int deviceId)
        {
            var device = GetDeviceLite(deviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // The effective policy is looked up by device id once the organisation check has run.
            return _deviceAutoDeepDiveService.Value.GetEffectivePolicy(deviceId);
        }

        
        public async Task<string> GetDeviceDiagnosticBundleDigest(
            int bundleId, int? orgItemId = null)
        {
            var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(
                bundleId, orgItemId);
            if (bundle == null)
            {
                return null;
            }

            var device = GetDeviceLite(bundle.DeviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // The digest read is scoped the same way as the bundle lookup, falling back to the
            // device's organisation.
            return await _deviceDiagnosticBundleService.Value.GetBundleDigestAsync(
                bundleId, orgItemId ?? device.ItemId);
        }

        /// <summary>
        /// Reads the tickets raised from a device through the ConnectWise controller, after the
        /// organisation gate. A read that fails is logged and yields an empty list, so the
        /// diagnosis stays available.
        /// </summary>
        public async Task<List<DeviceTicketInfo>> GetDeviceTickets(int deviceId, bool refresh = false)
        {
            var device = GetDeviceLite(deviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            try
            {
                // The refresh flag is passed through to the ConnectWise controller unchanged.
                return await _connectWiseController.Value.GetDeviceTicketsAsync(deviceId, refresh);
            }
            catch (Exception ex)
            {
                // The tickets are context, not the analysis - the page empties its list.
                global::TalleRex.Base.Log.Log.WriteError($"Could not read the tickets of device {deviceId}", ex);
                return new List<DeviceTicketInfo>();
            }
        }

        /// <summary>
        /// Finds the devices whose bundles show a diagnostic signature over the last days, limited
        /// to the organisations the caller can see.
        /// </summary>
        public async Task<DiagnosticSignatureFleet> GetDiagnosticSignatureFleet(
            string signature, int days, int? orgItemId = null)
        {
            // Days is clamped to the range 1 to 30, with 14 as the default for zero or negative
            // input. For example, 45 becomes 30, -3 becomes 14, and 7 stays 7.
            days = days <= 0 ? 14 : Math.Min(days, 30);
            // A blank signature returns an empty fleet carrying only Days, before any access check
            // or query runs.
            if (string.IsNullOrWhiteSpace(signature))
            {
                return new DiagnosticSignatureFleet { Days = days };
            }

            // With an organisation given, access to that organisation is checked; otherwise the
            // general access check runs.
            if (orgItemId.HasValue)
            {
                _securityContext.CheckAccess(orgItemId.Value);
            }
            else
            {
                _securityContext.CheckAccess();
            }

            // The trimmed signature is queried across the chosen days. The resulting devices, the
            // administrator flag and the per-organisation predicate then go to
            // DiagnosisFleetScope.Build, which assembles the fleet.
            var devices = await _deviceDiagnosticBundleService.Value.GetSignatureFleetDevicesAsync(
                signature.Trim(), days);

            return DiagnosisFleetScope.Build(
                signature.Trim(), days, devices, orgItemId,
                _securityContext.IsAdministrator, CanSeeOrganization);
        }

        /// <summary>
        /// Converts the access check into a yes or no answer: any exception from CheckAccess counts
        /// as no access to that organisation.
        /// </summary>
        private bool CanSeeOrganization(int orgItemId)
        {
            try
            {
                _securityContext.CheckAccess(orgItemId);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a bundle's own ticket, so the analysis is run on the customer's words as well as
        /// the machine's.
        ///
        /// <para>A ticket that cannot be read never stops the diagnosis: the failure is recorded as
        /// a warning and the typed complaint stands alone.</para>
        /// </summary>
        private async Task<string> ComplaintWithTicketAsync(
            string complaint, int? ticketId, int orgItemId)
        {
            // A null, zero or negative ticket id returns the complaint unchanged, since the is-not
            // pattern is true for null.
            if (ticketId is not > 0)
            {
                return complaint;
            }

            // Recorded before the read so a failed read is still attributable to the ticket.
            _taskManager.WriteParameter("TicketId", ticketId.Value);

            try
            {
                // The ticket text is read through the organisation passed in, which is the
                // device's organisation when called from AnalyseDiagnosticBundle.
                var ticket = await _connectWiseController.Value
                    .GetOrganizationTicketTextAsync(orgItemId, ticketId.Value);

                // An unavailable ticket records its reason as a task warning and leaves the typed
                // complaint as the only input.
                if (!ticket.IsAvailable)
                {
                    _taskManager.WriteWarning(
                        $"ConnectWise ticket #{ticketId.Value} was not read: {ticket.Unavailable}. "
                        + "The diagnosis uses the typed complaint only.");
                    return complaint;
                }

                // DiagnosisComplaint.Compose combines the typed complaint with the ticket id,
                // summary and description into the text the analysis receives.
                return DiagnosisComplaint.Compose(
                    complaint, ticketId.Value, ticket.Summary, ticket.Description);
            }
            catch (Exception ex)
            {
                // An exception during the read degrades the same way as an unavailable ticket,
                // logged as a warning with the exception attached.
                _taskManager.WriteWarning(
                    ex,
                    $"Reading ConnectWise ticket #{ticketId.Value} failed. The diagnosis uses the "
                    + "typed complaint only.");
                return complaint;
            }
        }

        
        public async Task<DeviceDiagnosticAnalysisInfo> AnalyseDiagnosticBundle(
            int bundleId, string complaint, int? orgItemId = null, int? ticketId = null)
        {
            // The bundle is looked up under the caller's scope first; a missing bundle returns
            // null without starting a task.
            var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(bundleId, orgItemId);
            if (bundle == null)
            {
                return null;
            }

            var device = GetDeviceLite(bundle.DeviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // The task is keyed by the bundle's device id, so the diagnosis appears among that
            // device's task records.
            var task = _taskManager.StartTask(
                "WINDOWS_AGENT", "DIAGNOSE_BUNDLE", bundle.DeviceId);

            try
            {
                // Declared outside the inner try so the finally block can audit whatever was
                // produced; it stays null when analysis fails.
                DeviceDiagnosticAnalysisInfo analysis = null;
                try
                {
                    // Only a positive ticket id composes the complaint and records the ticket on
                    // the bundle. RecordTicketAsync still runs when the ticket text could not be
                    // read, because ComplaintWithTicketAsync swallows those failures.
                    if (ticketId is > 0)
                    {
                        complaint = await ComplaintWithTicketAsync(complaint, ticketId, device.ItemId);
                        await _deviceDiagnosticBundleService.Value.RecordTicketAsync(bundleId, ticketId.Value);
                    }

                    // The analysis runs for the current user with the default cancellation token,
                    // scoped to orgItemId or the device's organisation.
                    analysis = await _deviceDiagnosticAnalysisService.Value.AnalyseAsync(
                        bundleId, orgItemId ?? device.ItemId, _securityContext.User.UserId,
                        complaint, default);

                    return analysis;
                }
                catch (Exception ex)
                {
                    // The failure is written to the task and then rethrown, so the caller still
                    // sees the exception.
                    _taskManager.WriteError(
                        ex, $"Analysing diagnostic bundle {bundleId} failed.");
                    throw;
                }
                finally
                {
                    // The audit is written on success and on failure, tagged with the source
                    // "PANEL" and the possibly null analysis.
                    WriteDiagnosisAudit(bundleId, "PANEL", analysis);
                }
            }
            finally
            {
                // The task is disposed only after the audit in the inner finally has run.
                task?.Dispose();
            }
        }
        
        public async Task<bool> DeleteDiagnosticBundleAnalysis(int analysisId, int? orgItemId = null)
        {
            // The task starts before the lookup and is keyed by the analysis id, so even a missing
            // analysis leaves a task record.
            var task = _taskManager.StartTask("WINDOWS_AGENT", "DELETE_DIAGNOSIS", analysisId);
            try
            {
                var analysis = await _deviceDiagnosticAnalysisService.Value.GetAsync(
                    analysisId, orgItemId);
                // A missing analysis returns false rather than throwing.
                if (analysis == null)
                {
                    return false;
                }

                var device = GetDeviceLite(analysis.DeviceId);
                _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

                // Which bundle and device, and which model this answer came from.

                _taskManager.WriteParameter("BundleId", analysis.BundleId);
                _taskManager.WriteParameter("DeviceId", analysis.DeviceId);
                _taskManager.WriteParameter("ModelName", analysis.ModelName);

                // Deletion is scoped to orgItemId when given, otherwise to the device's
                // organisation.
                return await _deviceDiagnosticAnalysisService.Value.DeleteAsync(
                    analysisId, orgItemId ?? device.ItemId);
            }
            catch (Exception ex)
            {
                // The error is written to the task without a message and rethrown.
                _taskManager.WriteError(ex);
                throw;
            }
            finally
            {
                task?.Dispose();
            }
        }
        
        public async Task<bool> DeleteDeviceDiagnosticBundle(int bundleId, int? orgItemId = null)
        {
            // As with analysis deletion, the task opens before the lookup, keyed by the bundle id.
            var task = _taskManager.StartTask("WINDOWS_AGENT", "DELETE_DIAGNOSTIC_BUNDLE", bundleId);
            try
            {
                var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(
                    bundleId, orgItemId);
                if (bundle == null)
                {
                    return false;
                }

                var device = GetDeviceLite(bundle.DeviceId);
                // The organisation check runs before any parameter is written, so a refused caller
                // records none of the bundle's details.
                _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

                // Which device and which bundle, and the profile, request time and size of what
                // is being dropped.

                _taskManager.WriteParameter("DeviceId", bundle.DeviceId);
                _taskManager.WriteParameter("BundleGuid", bundle.BundleGuid);
                _taskManager.WriteParameter("Profile", bundle.Profile);
                _taskManager.WriteParameter("RequestedAtUtc", bundle.RequestedAtUtc);
                _taskManager.WriteParameter("SizeBytes", bundle.SizeBytes);

                // The service's boolean result is returned as is.
                return await _deviceDiagnosticBundleService.Value.DeleteAsync(
                    bundleId, orgItemId ?? device.ItemId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
            finally
            {
                task?.Dispose();
            }
        }

        
        public async Task<DeviceDiagnosticAnalysisInfo[]> GetDiagnosticBundleAnalyses(
            int bundleId, int? orgItemId = null)
        {
            var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(bundleId, orgItemId);
            if (bundle == null)
            {
                // A missing bundle yields an empty array here, not null.
                return Array.Empty<DeviceDiagnosticAnalysisInfo>();
            }

            var device = GetDeviceLite(bundle.DeviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // All analyses of the bundle are returned, scoped like the other reads.
            return await _deviceDiagnosticAnalysisService.Value.GetForBundleAsync(
                bundleId, orgItemId ?? device.ItemId);
        }

        
        public async Task<DeviceDiagnosticAnalysisInfo> GetLatestDiagnosticBundleAnalysis(
            int bundleId, int? orgItemId = null)
        {
            var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(bundleId, orgItemId);
            if (bundle == null)
            {
                return null;
            }

            var device = GetDeviceLite(bundle.DeviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // Only the most recent analysis is returned, chosen by the analysis service.
            return await _deviceDiagnosticAnalysisService.Value.GetLatestForBundleAsync(
                bundleId, orgItemId ?? device.ItemId);
        }

        
        public async Task<DeviceDiagnosticTimelineInfo> GetLatestDiagnosticBundleTimeline(
            int bundleId, int? orgItemId = null)
        {
            var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(
                bundleId, orgItemId);
            if (bundle == null)
            {
                return null;
            }

            var device = GetDeviceLite(bundle.DeviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // The timeline comes from the latest analysis of the bundle, through the analysis
            // service.
            return await _deviceDiagnosticAnalysisService.Value.GetLatestTimelineForBundleAsync(
                bundleId, orgItemId ?? device.ItemId);
        }

        
        public async Task<DiagnosticBundleArtifact> GetDiagnosticBundleArtifact(
            int bundleId, string path, int? orgItemId = null)
        {
            var bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(bundleId, orgItemId);
            if (bundle == null)
            {
                // A missing bundle is reported as an artifact result with Found set to false and a
                // reason, not as null.
                return new DiagnosticBundleArtifact { Found = false, Path = path, RejectionReason = "Bundle not found." };
            }

            var device = GetDeviceLite(bundle.DeviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // The same scope is used both for the allow list and for the read, so both see the
            // same analyses.
            var scopedOrgItemId = orgItemId ?? device.ItemId;

            // The files the latest analysis cited are allowed in addition to the bundle's own.

            var additional = await BuildAdditionalArtifactAllowListAsync(
                bundleId, scopedOrgItemId);

            // The bundle service decides whether the path may be read, using the bundle's own
            // files plus the extra pairs.
            return await _deviceDiagnosticBundleService.Value.ReadArtifactAsync(
                bundleId, path, scopedOrgItemId, additional);
        }

        /// <summary>
        /// Every (collector, artifact) pair the latest analysis of the bundle cites, in its causes
        /// and in its health evidence.
        /// </summary>
        
        private async Task<IEnumerable<(string Collector, string Artifact)>> BuildAdditionalArtifactAllowListAsync(
            int bundleId, int? orgItemId)
        {
            // Only the latest analysis contributes; citations from earlier analyses do not widen
            // the list.
            var latest = await _deviceDiagnosticAnalysisService.Value.GetLatestForBundleAsync(
                bundleId, orgItemId);
            // No analysis, or one without a result, adds nothing to the allow list.
            if (latest?.Result == null)
            {
                return Array.Empty<(string, string)>();
            }

            var pairs = new List<(string Collector, string Artifact)>();

            // Every evidence item of every cause is added as a (collector, artifact) pair, and
            // duplicates are kept.
            foreach (var cause in latest.Result.Causes)
            {
                foreach (var evidence in cause.Evidence)
                {
                    pairs.Add((evidence.Collector, evidence.Artifact));
                }
            }

            // Evidence cited for a healthy finding is allowed as well, so a Healthy answer's
            // sources can be opened too.
            foreach (var evidence in latest.Result.HealthEvidence)
            {
                pairs.Add((evidence.Collector, evidence.Artifact));
            }

            return pairs;
        }

        #endregion
    }
}
