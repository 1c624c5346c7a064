/*
 * Turns a user's problem report from a device into a helpdesk ticket and a diagnostics request,
 * and returns the text the user is shown. ReportAsync trims and caps the description, then answers
 * a repeat report from the same device inside RepeatWindow with the earlier ticket. Otherwise it
 * checks that the device belongs to the organization and asks the ticketing controller to open a
 * ticket or add to an open one, using the summary, description and repeat-note builders below. It
 * records the ticket in the static LastReports map, requests diagnostics and posts their outcome
 * as an internal note. Validation failures, a missing ticket and any exception all end in a
 * Refused result that carries only a message.
 */
using System.Collections.Concurrent;

using Microsoft.Extensions.Logging;

using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

public class DeviceProblemReportService : IDeviceProblemReportService
{
    /// <summary>
    /// A longer description is cut to this many characters rather than refused; for example, 5000
    /// characters after trimming keep the first 4000.
    /// </summary>
    public const int MaxDescriptionLength = 4000;

    /// <summary>
    /// Example: a report that opens a ticket at 10:00 makes a second report at 10:07 (7 minutes
    /// old, under 10) return the same ticket, while one at 10:12 goes through as a new report.
    /// </summary>
    public static readonly TimeSpan RepeatWindow = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Static, so every instance in the process shares it; it lives only in memory. An entry is
    /// written only once a ticket id exists, and the next such report overwrites it.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, (DateTime ReportedAtUtc, int TicketId)> LastReports =
        new ConcurrentDictionary<Guid, (DateTime ReportedAtUtc, int TicketId)>();

    private readonly Defer<IWindowsAgentController> _windowsAgent;
    private readonly Defer<IConnectWiseController> _connectWise;
    private readonly ITicketDeviceDiagnosticsService _diagnostics;
    private readonly ITaskManager _taskManager;

    public DeviceProblemReportService(
        Defer<IWindowsAgentController> windowsAgent,
        Defer<IConnectWiseController> connectWise,
        ITicketDeviceDiagnosticsService diagnostics,
        ITaskManager taskManager)
    {
        _windowsAgent = windowsAgent;
        _connectWise = connectWise;
        _diagnostics = diagnostics;
        _taskManager = taskManager;
    }

    public async Task<DeviceProblemReportResult> ReportAsync(Guid deviceGuid, int orgItemId, string? reporterEmail, string description)
    {
        // The tracked task is disposed by the using declaration on every return path, including
        // refusals and the catch block.
        using var task = _taskManager.StartTask(TaskCategoryConstants.WINDOWS_AGENT, TaskNameConstants.DEVICE_PROBLEM_REPORT, deviceGuid);

        try
        {
            // A null description stays null here and is refused by the next check, like an empty
            // or whitespace-only one.
            description = description?.Trim();
            if (string.IsNullOrEmpty(description))
            {
                return Refused("Please describe the problem before sending it.");
            }
            if (description.Length > MaxDescriptionLength)
            {
                // The cut happens after trimming, so the kept text may end in whitespace from the
                // middle of the original.
                description = description.Substring(0, MaxDescriptionLength);
            }

            // This check runs before the device lookup, so a repeat within the window creates
            // nothing and requests no diagnostics; it reports TicketCreated with the earlier
            // ticket id.
            if (LastReports.TryGetValue(deviceGuid, out var last) && DateTime.UtcNow - last.ReportedAtUtc < RepeatWindow)
            {
                return new DeviceProblemReportResult
                {
                    TicketCreated = true,
                    TicketId = last.TicketId,
                    Message = $"You already reported a problem a few minutes ago (ticket #{last.TicketId}). " +
                              $"Our helpdesk is looking into it; " +
                              $"if you need to add details, reply to the ticket email or use Get Help.",
                };
            }

            // Re-checked against the organization: the org id in the request is never trusted on its own.
            var device = _windowsAgent.Value.GetDeviceLiteForOrg(deviceGuid, orgItemId);
            // A null result means the device is not found for this organization; nothing is
            // created.
            if (device == null)
            {
                return Refused("This computer is not registered with your organization, so the report could not be sent. Please use Get Help.");
            }

            // The same wording the ticket-diagnostics notes use, so a technician sees the machine by the name they know it by.
            var deviceName = string.IsNullOrWhiteSpace(device.FriendlyName) ? device.Name : device.FriendlyName;
            // A blank email becomes null, which drops the "by ..." part from the ticket texts and
            // passes no contact email.
            var trimmedReporterEmail = string.IsNullOrWhiteSpace(reporterEmail) ? null : reporterEmail.Trim();

            // If the organization already has an open ticket for this computer, the report is added to that
            // ticket instead of opening another.
            var (ticketId, addedToOpenTicket, createOutcome) = await _connectWise.Value.CreateDeviceProblemTicketAsync(
                orgItemId,
                device.Id,
                TicketSummary(deviceName, description),
                TicketDescription(deviceName, trimmedReporterEmail, description),
                RepeatNote(deviceName, trimmedReporterEmail, description),
                contactEmail: trimmedReporterEmail);

            // Without a ticket id the outcome is only logged as a warning; LastReports is left
            // alone, so the user can try again at once.
            if (!ticketId.HasValue)
            {
                _taskManager.WriteWarning($"Device problem report from {deviceName} was not turned into a ticket: {createOutcome}.");
                return Refused("Your report could not be sent to the helpdesk right now. Please use Get Help to contact us.");
            }

            // Recorded before diagnostics are requested, so the repeat window applies even if the
            // diagnostics request fails or throws afterwards.
            LastReports[deviceGuid] = (DateTime.UtcNow, ticketId.Value);

            // Diagnostics are requested on the device for the new ticket; the ticket stays open either way.
            var startResult = await _diagnostics.RequestOnDeviceAsync(
                ticketId.Value,
                device.Id,
                orgItemId,
                deviceName,
                TicketDiagnosticsLevel.Standard,
                requestedBy: "the user's report from the Autopilot agent",
                complaint: description);

            // The note is added only when the diagnostics result has a message. Failing to add it
            // is logged, and the report still counts as a success.
            if (!string.IsNullOrWhiteSpace(startResult.Message))
            {
                try
                {
                    _connectWise.Value.AddInternalNote(ticketId.Value, startResult.Message);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"The diagnostics note could not be added to ticket #{ticketId}.");
                }
            }

            // Any outcome other than Requested counts as not requested and selects the reply that
            // warns a technician may ask for details.
            var diagnosticsRequested = startResult.Outcome == TicketDeviceDiagnosticsOutcome.Requested;
            // addedToOpenTicket comes from the ticketing controller and decides whether the reply
            // names an existing ticket or a newly opened one.
            var replyText = addedToOpenTicket
                ? $"You already have an open ticket for this computer: #{ticketId}. No new ticket was opened; your report was " +
                  $"added to that one. Once it is closed you can open a new one from here."
                : $"Thank you. Ticket #{ticketId} was opened for our helpdesk.";
            return new DeviceProblemReportResult
            {
                TicketCreated = true,
                TicketId = ticketId,
                DiagnosticsRequested = diagnosticsRequested,
                Message = diagnosticsRequested
                    ? $"{replyText} Diagnostics are being collected from this computer so they can see what is wrong. " +
                      $"You can keep working; we will contact you."
                    : $"{replyText} Diagnostics could not be collected from this computer automatically, so a technician may ask you for more details."
            };
        }
        catch (Exception ex)
        {
            // This also catches exceptions thrown after the ticket was recorded; the user then
            // gets the refusal, while the repeat window will answer their next report with that
            // ticket.
            _taskManager.WriteError(ex, $"The device problem report from device {deviceGuid} failed.");
            return Refused("Your report could not be sent to the helpdesk right now. Please use Get Help to contact us.");
        }
    }

    /// <summary>
    /// Uses only the first line of the description. Example: a first line of 75 characters keeps
    /// its first 57 characters, with trailing spaces trimmed, plus "...", so the summary part is
    /// never more than 60 characters.
    /// </summary>
    internal static string TicketSummary(string deviceName, string description)
    {
        var firstLine = description.Split('\n')[0].Trim();
        const int maxLength = 60;
        if (firstLine.Length > maxLength)
        {
            firstLine = firstLine.Substring(0, maxLength - 3).TrimEnd() + "...";
        }
        return $"Device problem reported on {deviceName}: {firstLine}";
    }

    /// <summary>
    /// Body of a newly opened ticket; a null reporter ends the first sentence after the device
    /// name.
    /// </summary>
    internal static string TicketDescription(string deviceName, string? reporter, string description)
    {
        var sb = new global::System.Text.StringBuilder();
        sb.AppendLine($"Reported from the Autopilot agent on {deviceName}" + (reporter == null ? "." : $" by {reporter}."));
        sb.AppendLine();
        sb.AppendLine("What the user says:");
        sb.AppendLine(description);
        sb.AppendLine();
        sb.Append("Diagnostics are requested from the device; the diagnosis will be added to this ticket when it is ready.");
        return sb.ToString();
    }

    // The internal note on an already-open ticket reads as a repeat report, not as a new ticket's description.
    internal static string RepeatNote(string deviceName, string? reporter, string description)
    {
        var sb = new global::System.Text.StringBuilder();
        sb.AppendLine($"Reported again from the Autopilot agent on {deviceName}" + (reporter == null ? "." : $" by {reporter}."));
        sb.AppendLine();
        sb.AppendLine("What the user says:");
        sb.AppendLine(description);
        sb.AppendLine();
        sb.Append("Fresh diagnostics are requested from the device; the diagnosis will be added to this ticket when it is ready.");
        return sb.ToString();
    }

    /// <summary>
    /// Sets only Message; every other result property keeps its default.
    /// </summary>
    private static DeviceProblemReportResult Refused(string message) => new DeviceProblemReportResult { Message = message };
}
