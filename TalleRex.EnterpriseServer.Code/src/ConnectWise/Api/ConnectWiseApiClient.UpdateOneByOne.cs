using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public partial class ConnectWiseApiClient
{
	/// <summary>
	/// Writes the scalar fields of <paramref name="updateModel"/> first, then board, type, subtype, item, status and
	/// priority of <paramref name="ticketData"/> each in an update of its own, in that order. Every update overlays
	/// only the fields it carries, so a value ConnectWise refuses fails alone and the others are still applied; the
	/// failures are thrown at the end (one as itself, several together).
	/// </summary>
	private async Task UpdateTicketPropertiesOneByOne(ConnectWiseApiUpdateTicketModel updateModel, ConnectWiseApiUpdateTicketModel ticketData)
	{
		await UpdateTicketAsync(updateModel);

		var steps = new List<ConnectWiseApiUpdateTicketModel>();
		if (ticketData.BoardId.HasValue || !string.IsNullOrWhiteSpace(ticketData.BoardName))
			steps.Add(new ConnectWiseApiUpdateTicketModel { Id = ticketData.Id, BoardId = ticketData.BoardId, BoardName = ticketData.BoardName });
		if (!string.IsNullOrWhiteSpace(ticketData.TypeName))
			steps.Add(new ConnectWiseApiUpdateTicketModel { Id = ticketData.Id, TypeName = ticketData.TypeName });
		if (!string.IsNullOrWhiteSpace(ticketData.SubTypeName))
			steps.Add(new ConnectWiseApiUpdateTicketModel { Id = ticketData.Id, SubTypeName = ticketData.SubTypeName });
		if (!string.IsNullOrWhiteSpace(ticketData.ItemName))
			steps.Add(new ConnectWiseApiUpdateTicketModel { Id = ticketData.Id, ItemName = ticketData.ItemName });
		if (!string.IsNullOrWhiteSpace(ticketData.StatusName))
			steps.Add(new ConnectWiseApiUpdateTicketModel { Id = ticketData.Id, StatusName = ticketData.StatusName });
		if (!string.IsNullOrWhiteSpace(ticketData.PriorityName))
			steps.Add(new ConnectWiseApiUpdateTicketModel { Id = ticketData.Id, PriorityName = ticketData.PriorityName });

		var errors = new List<Exception>();
		foreach (var step in steps)
		{
			try
			{
				await UpdateTicketAsync(step);
			}
			catch (Exception ex)
			{
				_taskManager?.WriteWarning($"Ticket {ticketData.Id}: {ex.Message}");
				errors.Add(ex);
			}
		}

		if (errors.Count == 1)
			ExceptionDispatchInfo.Capture(errors[0]).Throw();
		if (errors.Count > 1)
			throw new AggregateException($"{errors.Count} properties of Ticket {ticketData.Id} could not be updated.", errors);
	}
}
