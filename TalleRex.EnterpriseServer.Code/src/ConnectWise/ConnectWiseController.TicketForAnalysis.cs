/*
 * Decides, for one device analysis, whether to add a note to the device's tracked ConnectWise
 * ticket or open a new ticket, and records the result in the DeviceDiagnosisTickets table. Policy
 * and company checks come first. The tracked row's live status is then refreshed from the API, and
 * DiagnosisTicketText.Decide picks the action. The chosen branch either appends a note with
 * evidence or creates a ticket, stores its id and then attaches evidence. The whole run is wrapped
 * in a task-manager background task keyed by device id.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : IConnectWiseController
    {
        public async Task<DeviceDiagnosisTicketOutcome> AppendOrCreateTicketForAnalysisAsync(DeviceDiagnosisTicketRequest request)
        {
            // The task is disposed in the finally block, so it ends on every return and on every
            // exception.
            RunningBackgroundTask bg = _taskManager.StartTask("CONNECT_WISE", "DEVICE_DIAGNOSIS_TICKET",
                request.DeviceId.ToString(CultureInfo.InvariantCulture));

            try
            {
                _taskManager.WriteParameter("AnalysisId", request.AnalysisId);

                ConnectWisePolicySettingsModel settings = _connectWisePolicy.Value.GetSettings();
                // These guards return before any API call or database access, so a misconfigured
                // policy touches nothing.
                if (! _connectWisePolicy.Value.VerifyConnectWiseSettings(settings)) return Skip("ConnectWise is not configured");
                if (! settings.TicketDeviceDiagnosisEnabled) return Skip("device diagnosis tickets are not enabled in the ConnectWise policy");
                if (! request.OrgItemId.HasValue) return Skip("the device has no organization");

                CustomerCwCompanyRef? company = await GetCustomerCompanyForOrgAsync(request.OrgItemId.Value);

                if (company is null) return Skip("the organization has no linked ConnectWise company");

                ConnectWiseApiClient api = GetConnectWiseApiClient();
                await using var context = _dbContextFactory.Create();

                // Only unclosed rows with a nonzero FirstAnalysisId count as the device's tracked
                // ticket; if several match, FirstOrDefaultAsync takes one.
                DeviceDiagnosisTicketsEntity? open = await context.DeviceDiagnosisTickets.FirstOrDefaultAsync(t =>
                    t.DeviceId == request.DeviceId && ! t.IsTicketClosed && t.FirstAnalysisId != 0);

                DiagnosisTicketLiveState? live = null;
                if (open is not null)
                {
                    // The refreshed status name and check time are only tracked changes here; they
                    // persist only when a later branch calls SaveChangesAsync.
                    ConnectWiseTicketLookup lookup = await api.LookupTicketAsync(open.TicketId);

                    live = LiveStateOf(lookup);
                    open.LastStatusName = StatusNameOf(lookup);
                    open.LastStatusCheckedUtc = DateTime.UtcNow;
                }

                // live stays null when there is no tracked row, so Decide sees (false, null) in
                // that case.
                DiagnosisTicketAction action = DiagnosisTicketText.Decide(open is not null, live);

                if (action == DiagnosisTicketAction.Skip)
                {
                    // Saving here keeps the status refresh even though no note or ticket is
                    // written.
                    await context.SaveChangesAsync();

                    _taskManager.WriteWarning(
                        $"Ticket #{open!.TicketId} is not accessible to the ConnectWise API member (403). " +
                        "Nothing was appended and no new ticket was opened; check the member's board permissions.");

                    return new DeviceDiagnosisTicketOutcome(DiagnosisTicketAction.Skip, open.TicketId,
                        $"Ticket #{open.TicketId} not accessible (403); left as is");
                }

                if (action == DiagnosisTicketAction.Append)
                {
                    // The note covers the span since the last append, or since creation when
                    // nothing has been appended yet.
                    string text = await request.BuildAppendNoteAsync(open!.LastAnalysisId, open.LastAppendedUtc ?? open.CreatedUtc);

                    // The policy chooses whether appended text goes in as an internal note or a
                    // discussion note.
                    if (settings.TicketDeviceDiagnosisAppendAsInternalNote)
                    {
                        await AddInternalNoteAsync(open.TicketId, text);
                    }
                    else
                    {
                        await AddDiscussionNoteAsync(open.TicketId, text, null);
                    }

                    // The bundle is attached on append only if the policy allows it; ticket
                    // creation always passes true.
                    EvidenceOutcome appendEvidence = await AttachEvidenceAsync(api, open.TicketId, request,
                        settings.TicketDeviceDiagnosisAttachBundleOnAppend, settings.TicketDeviceDiagnosisMaxAttachmentMb);

                    // These fields are written after the note and attachments, so if either
                    // throws, nothing is saved, including the status refresh.
                    open.LastAnalysisId = request.AnalysisId;
                    open.LastAppendedUtc = DateTime.UtcNow;
                    // The outcome text passes through Truncate with 400, the same limit used for
                    // new rows.
                    open.AttachmentOutcome = Truncate(appendEvidence.Outcome, 400);
                    await context.SaveChangesAsync();

                    _taskManager.Write($"Appended to ticket #{open.TicketId}. {appendEvidence.Outcome}");

                    return new DeviceDiagnosisTicketOutcome(DiagnosisTicketAction.Append, open.TicketId,
                        $"Appended to ticket #{open.TicketId}");
                }

                if (action == DiagnosisTicketAction.CloseAndCreate)
                {
                    // The old row is only marked closed in memory; the SaveChangesAsync call that
                    // inserts the new row also saves this close.
                    open!.IsTicketClosed = true;
                    open.ClosedUtc = DateTime.UtcNow;
                    _taskManager.Write(
                        $"Ticket #{open.TicketId} is {(live == DiagnosisTicketLiveState.NotFound ? "no longer in ConnectWise" : "closed")}; opening a new one.");
                }

                // Unset board, type, subtype and priority names become empty strings, and
                // PriorityFor maps the urgency to one of the three configured priority names.
                ConnectWiseApiCreateTicketModel ticket = new()
                {
                    CompanyIdentifier = company.Identifier,
                    Summary = request.Summary,
                    InitialDescription = request.Description,
                    BoardName = settings.TicketDeviceDiagnosisBoardName ?? string.Empty,
                    TypeName = settings.TicketDeviceDiagnosisTypeName ?? string.Empty,
                    SubTypeName = settings.TicketDeviceDiagnosisSubTypeName ?? string.Empty,
                    PriorityName = DiagnosisTicketText.PriorityFor(request.Urgency,
                        settings.TicketDeviceDiagnosisPriorityNow, settings.TicketDeviceDiagnosisPrioritySoon,
                        settings.TicketDeviceDiagnosisPriorityMonitor) ?? string.Empty,
                    BudgetHours = settings.TicketDeviceDiagnosisBudgetHours,
                };

                // The ticket exists in ConnectWise before any local row records it.
                int ticketId = await CreateTicketAsync(ticket);

                DeviceDiagnosisTicketsEntity recorded = new()
                {
                    TicketId = ticketId,
                    DeviceId = request.DeviceId,
                    OrgItemId = request.OrgItemId,
                    Summary = Truncate(request.Summary, 200),
                    FirstAnalysisId = request.AnalysisId,
                    LastAnalysisId = request.AnalysisId,
                    CreatedUtc = DateTime.UtcNow,
                    LastStatusName = "New",
                    LastStatusCheckedUtc = DateTime.UtcNow,
                };

                context.DeviceDiagnosisTickets.Add(recorded);

                // If this save fails, the remote ticket is left untracked, so the error names the
                // ticket, company and device before rethrowing.
                try
                {
                    await context.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex,
                        $"Ticket #{ticketId} was created in ConnectWise for company '{company.Identifier}' " +
                        $"but could not be recorded for device {request.DeviceId}. Link or close it by hand.");
                    throw;
                }

                // Evidence is attached only after the row is saved, so an attachment failure still
                // leaves the new ticket tracked.
                EvidenceOutcome createEvidence = await AttachEvidenceAsync(api, ticketId, request, true,
                    settings.TicketDeviceDiagnosisMaxAttachmentMb);

                // A second save stores the document ids and outcome on the already inserted row.
                recorded.ReportDocumentId = createEvidence.ReportDocumentId;
                recorded.BundleDocumentId = createEvidence.BundleDocumentId;
                recorded.AttachmentOutcome = Truncate(createEvidence.Outcome, 400);
                await context.SaveChangesAsync();

                _taskManager.Write($"Ticket #{ticketId} created for company '{company.Identifier}', priority '{ticket.PriorityName}'. {createEvidence.Outcome}");

                // The decided action is returned unchanged, so a close-and-create is reported
                // distinctly from a plain create.
                return new DeviceDiagnosisTicketOutcome(action, ticketId, $"Ticket #{ticketId} created");
            }
            finally
            {
                // Ends the background task started at the top of the method.
                bg.Dispose();
            }
        }
    }
}
