/*
 * Immutable result of a ticket raise-or-update, holding the action taken, the ticket id and a
 * message. Each is nullable and fixed once the constructor sets it.
 */
using System;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

/// <summary>
/// Result of <see cref="IDeviceDiagnosisService.RaiseOrUpdateTicketAsync"/>.
/// </summary>
public sealed class DeviceDiagnosisTicketOutcome
{
	public DeviceDiagnosisTicketOutcome(DiagnosisTicketAction? action, int? ticketId, string? message)
	{
		Action = action;
		TicketId = ticketId;
		Message = message;
	}

	public DiagnosisTicketAction? Action { get; }

	public int? TicketId { get; }

	public string? Message { get; }
}
