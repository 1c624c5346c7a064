using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake
{
	/// <summary>
	/// Default <see cref="ISocEmailTicketIntakeService"/>: queues the open SOC-board tickets that are
	/// not linked to an incident or risk to the security queue, deciding with
	/// <see cref="SocEmailTicketIntakeDecider"/> against the <see cref="ISocEmailTicketIntakeLookups"/>
	/// snapshot.
	/// </summary>
	public class SocEmailTicketIntakeService : ISocEmailTicketIntakeService
	{
		/// <summary>
		/// How long, in minutes, the message for a recently created ticket is delayed; a ticket counts
		/// as recently created when it was entered less than this many minutes ago.
		/// </summary>
		private const int NewTicketMinutesDelay = 7;

		internal const int BusBatchSize = 100;

		private readonly ISocEmailTicketIntakeLookups _lookups;
		private readonly IAzureBusConnector _azureBusConnector;
		private readonly ITaskManager _taskManager;

		/// <summary>Ticket ids already logged as skipped, so that a skipped ticket is not logged on every poll.</summary>
		private readonly HashSet<string> _loggedTickets;

		public SocEmailTicketIntakeService(
			ISocEmailTicketIntakeLookups lookups,
			IAzureBusConnector azureBusConnector,
			ITaskManager taskManager)
		{
			_lookups = lookups;
			_azureBusConnector = azureBusConnector;
			_taskManager = taskManager;
			_loggedTickets = new HashSet<string>();
		}

		/// <inheritdoc />
		public async Task<int> SendMessagesAsync(
			IReadOnlyCollection<TicketIndex> tickets,
			CancellationToken cancellationToken)
		{
			// Checked outside the try so that a null argument throws to the caller instead of
			// being logged and turned into 0.
			ArgumentNullException.ThrowIfNull(tickets);

			try
			{
				return await SendMessagesInternalAsync(tickets, cancellationToken);
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown so that it is not logged as an intake failure or
				// reported as 0 sent.
				throw;
			}
			catch (Exception exc)
			{
				// The intake poll must keep going; the eligible messages are retried on the next poll.
				_taskManager.WriteError(exc, "SOC email ticket intake failed; the tickets are retried on the next poll.");

				return 0;
			}
		}

		private async Task<int> SendMessagesInternalAsync(
			IReadOnlyCollection<TicketIndex> tickets,
			CancellationToken cancellationToken)
		{
			// An empty batch returns before the policy or board lookups are queried.
			if (tickets.Count == 0)
			{
				return 0;
			}

			var policyEnabled = _lookups.IsSocPipelineEnabled();
			// When the policy is disabled, the board names are not fetched and PreCheck gets an
			// empty list.
			var socBoards = policyEnabled ? _lookups.GetSocBoardNames() : Array.Empty<string>();

			// Tickets whose Id is not an integer are dropped here, so the int.Parse calls below
			// cannot throw on them.
			var candidates = tickets
				.Where(t => TryGetTicketId(t, out _))
				.Where(t => SocEmailTicketIntakeDecider.PreCheck(
								policyEnabled: policyEnabled,
								closed: IsClosed(t),
								boardName: t.Board?.Name,
								socBoards: socBoards) == null)
				.ToList();
			if (candidates.Count == 0)
			{
				return 0;
			}

			// One round trip for the whole batch instead of one lookup per ticket.
			var somOnlyTicketIds = candidates
				.Select(t => int.Parse(t.Id))
				.ToList();
			// Only tickets that pass PreCheck are looked up, and the result is reused for every
			// ticket in the loop.
			var linkedTicketIds = _lookups.GetIncidentOrRiskLinkedTicketIds(somOnlyTicketIds);

			var messages = new List<TicketBusMessage>();
			foreach (var ticket in candidates)
			{
				cancellationToken.ThrowIfCancellationRequested();

				var ticketId = int.Parse(ticket.Id);
				// The link check is a lookup in the set already loaded; organization resolution
				// may query the lookups per ticket.
				var decision = SocEmailTicketIntakeDecider.Decide(
					policyEnabled: policyEnabled,
					closed: IsClosed(ticket),
					boardName: ticket.Board?.Name,
					socBoards: socBoards,
					hasIncidentOrRiskLink: () => linkedTicketIds.Contains(ticketId),
					resolveOrganization: () => ResolveOrganization(ticket),
					out var orgItemId);
				// Every non-eligible ticket is skipped, but LogSkippedOnce only logs organization
				// failures.
				if (decision != SocEmailTicketIntakeDecision.Send)
				{
					LogSkippedOnce(ticket, decision);

					continue;
				}

				messages.Add(BuildMessage(ticket, orgItemId));
			}

			if (messages.Count == 0)
			{
				return 0;
			}

			_taskManager.Write($"SOC email ticket intake: sending {messages.Count} ticket(s) to the security queue ({string.Join(", ", messages.Select(m => m.TicketId))}).");

			var sent = 0;
			// Batches of BusBatchSize; for example, 250 messages go out as 100, 100 and 50.
			foreach (var batch in messages.Chunk(BusBatchSize))
			{
				cancellationToken.ThrowIfCancellationRequested();

				try
				{
					await _azureBusConnector.SendMessages(QueueType.Security, batch, cancellationToken);
					sent += batch.Length;
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception exc)
				{
					// Batches already sent are not resent. If the second of three batches fails
					// for 250 messages, this logs 150 remaining and returns 100.
					_taskManager.WriteError(
						exc,
						$"SOC email ticket intake: the security queue refused a batch; {messages.Count - sent} ticket(s) are retried on the next poll ({string.Join(", ", messages.Skip(sent).Select(m => m.TicketId))}).");

					return sent;
				}
			}

			return sent;
		}

		/// <inheritdoc />
		public async Task<SocEmailTicketIntakeDecision> SendTicketAsync(
			TicketIndex ticket,
			CancellationToken cancellationToken)
		{
			ArgumentNullException.ThrowIfNull(ticket);

			// A non-numeric ticket id is reported as NoOrganization.
			if (!TryGetTicketId(ticket, out var ticketId))
			{
				return SocEmailTicketIntakeDecision.NoOrganization;
			}

			// Unlike the poll path, no board names are passed, so the handoff is decided without a
			// board check.
			var decision = SocEmailTicketIntakeDecider.DecideForHandoff(
				policyEnabled: _lookups.IsSocPipelineEnabled(),
				closed: IsClosed(ticket),
				hasIncidentOrRiskLink: () => _lookups
											.GetIncidentOrRiskLinkedTicketIds(new[] { ticketId })
											.Contains(ticketId),
				resolveOrganization: () => ResolveOrganization(ticket),
				out var orgItemId);
			if (decision != SocEmailTicketIntakeDecision.Send)
			{
				LogSkippedOnce(ticket, decision);

				return decision;
			}

			_taskManager.Write($"SOC email ticket intake: Scheduling Group handed ticket {ticket.Id} to the SOC processor.");

			// A send failure is not caught here and propagates to the caller.
			await _azureBusConnector.SendMessages(
				QueueType.Security,
				new[] { BuildMessage(ticket, orgItemId, otherwiseDelayMinutes: HandoffMinutesDelay) },
				cancellationToken);

			return decision;
		}

		/// <summary>
		/// The delay, in minutes, of the message for a ticket handed over to the SOC processor.
		/// </summary>
		private const int HandoffMinutesDelay = 1;

		/// <summary>
		/// otherwiseDelayMinutes is null on the poll path, so only recently created tickets are
		/// delayed there.
		/// </summary>
		private static TicketBusMessage BuildMessage(TicketIndex ticket, int orgItemId, int? otherwiseDelayMinutes = null)
		{
			var botData = new SecurityBusMessageData
			{
				TicketId = ticket.Id,
				RiskyId = ticket.Id,
				RiskyType = RiskyType.EmailTicket,
				OrgItemId = orgItemId.ToString()
			};

			return new TicketBusMessage
			{
				TicketId = ticket.Id,
				MessageData = JsonConvert.SerializeObject(botData),
				DelayMinutes = CreatedRecently(ticket) ? NewTicketMinutesDelay : otherwiseDelayMinutes
			};
		}

		/// <summary>
		/// Resolves the ticket's organization from its company identifier and the requester's
		/// contact email address. See <see cref="CompanyOrganizationRule"/>.
		/// </summary>
		private OrganizationResolution ResolveOrganization(TicketIndex ticket)
		{
			// A whitespace-only identifier trims to empty and resolves to None without a lookup.
			var companyIdentifier = ticket.Company?.Identifier?.Trim();
			if (string.IsNullOrEmpty(companyIdentifier))
			{
				return OrganizationResolution.None;
			}

			var candidates = _lookups.GetOrganizationCandidates(companyIdentifier);

			return CompanyOrganizationRule.Resolve(candidates, ticket.ContactEmailAddress);
		}

		/// <summary>
		/// Logs why a SOC-board ticket is not routed, once per ticket per service instance, so that
		/// tickets that can never be routed do not flood the log on every poll.
		/// Only tickets with no or an ambiguous organization are logged.
		/// </summary>
		private void LogSkippedOnce(TicketIndex ticket, SocEmailTicketIntakeDecision decision)
		{
			if (decision is not (SocEmailTicketIntakeDecision.NoOrganization
							  or SocEmailTicketIntakeDecision.AmbiguousOrganization))
			{
				return;
			}

			// Add returns false for an id already logged. The set is never cleared, so it grows
			// for the life of the instance.
			if (!_loggedTickets.Add(ticket.Id))
			{
				return;
			}

			_taskManager.WriteWarning(
				decision == SocEmailTicketIntakeDecision.AmbiguousOrganization
					? $"SOC email ticket intake: ticket {ticket.Id} (company '{ticket.Company?.Identifier}') maps to several organizations and the requester does not identify one; not sent to the SOC pipeline."
					: $"SOC email ticket intake: ticket {ticket.Id} (company '{ticket.Company?.Identifier}') has no TalleRex organization; not sent to the SOC pipeline.");
		}

		private static bool IsClosed(TicketIndex ticket)
		{
			// A missing ClosedFlag counts as open.
			return ticket.ClosedFlag.GetValueOrDefault();
		}

		private static bool CreatedRecently(TicketIndex ticket)
		{
			// A ticket with no entered date counts as not recent, so it gets no 7-minute delay.
			return !string.IsNullOrWhiteSpace(ticket.DateEntered)
				&& ticket.CreatedLessThanXMinutesAgo(NewTicketMinutesDelay);
		}

		private static bool TryGetTicketId(TicketIndex ticket, out int ticketId)
		{
			return int.TryParse(ticket.Id, out ticketId);
		}
	}
}
