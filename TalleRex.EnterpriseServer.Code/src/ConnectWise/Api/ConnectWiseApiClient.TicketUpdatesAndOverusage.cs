/*
 * Updates ConnectWise service tickets and their first note, and gathers ticket lists for overusage
 * reports and per-resource workload counts. The update paths load the current ticket, overlay the
 * non-blank fields from the model and send the whole ticket back. The skip-missed variant hands
 * the work to a property-by-property updater instead. The synchronous methods block on the async
 * generated proxy through Task.Run(...).Result or .Wait(). The counting method runs six queries at
 * once, turns schedule entries into tickets, and groups every list by resource.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Users;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public partial class ConnectWiseApiClient
{
    public void UpdateTicket(ConnectWiseApiUpdateTicketModel ticketData)
    {
        // The existing ticket is loaded first, so fields the model does not touch keep their
        // current values in the full update sent at the end.
        var ticket = GetTicketInternal(ticketData.Id);

        ticket.Summary = ticketData.Summary.Truncate(TicketSummaryMaxLength);
        // A null DueDate does not keep the existing date; it is replaced with
        // DateTimeOffset.MinValue.
        ticket.RequiredDate = ticketData.DueDate ?? DateTimeOffset.MinValue;
        // The email is always overwritten, even with a blank value, but the contact is only
        // relinked when a non-blank email matches a contact. With no match, the old contact
        // reference stays.
        ticket.ContactEmailAddress = ticketData.ContactEmailAddress;
        if (!string.IsNullOrWhiteSpace(ticketData.ContactEmailAddress))
        {
            // The company identifier is null when the ticket has no company.
            var contact = GetContactByEmail(ticketData.ContactEmailAddress, ticket.Company?.Identifier);
            if (contact != null)
            {
                ticket.Contact = new ContactReference
                {
                    Id = contact.Id,
                };
            }
        }

        if (ticketData.Severity.HasValue)
        {
            // The cast assumes the model's numeric severity lines up with the TicketSeverity enum
            // values.
            ticket.Severity = (TicketSeverity)ticketData.Severity.Value;
        }

        // Board, type, subtype and status are set by name only when given; a blank name leaves the
        // existing reference unchanged.
        if (!string.IsNullOrWhiteSpace(ticketData.BoardName))
        {
            ticket.Board = new BoardReference
            {
                Name = ticketData.BoardName
            };
        }

        if (!string.IsNullOrWhiteSpace(ticketData.TypeName))
        {
            ticket.Type = new ServiceTypeReference
            {
                Name = ticketData.TypeName
            };
        }

        if (!string.IsNullOrWhiteSpace(ticketData.SubTypeName))
        {
            ticket.SubType = new ServiceSubTypeReference
            {
                Name = ticketData.SubTypeName
            };
        }

        // Unlike the other reference fields, Item is always assigned.
        ticket.Item = string.IsNullOrWhiteSpace(ticketData.ItemName)
        ? null // null or empty string values resets the data in ConnectWise API
        : new ServiceItemReference { Name = ticketData.ItemName };

        if (!string.IsNullOrWhiteSpace(ticketData.StatusName))
        {
            ticket.Status = new ServiceStatusReference
            {
                Name = ticketData.StatusName
            };
        }

        if (!string.IsNullOrWhiteSpace(ticketData.PriorityName))
        {
            // All priorities are fetched on every call and matched by name, ignoring case. If
            // nothing matches, an ArgumentException is thrown and the ticket is not sent. If two
            // priorities share the name, SingleOrDefault throws instead.
            var allPriorities = Task.Run(async () => await _connectwiseApi.GetServicePrioritiesAsync(fields: string.Empty, clientID: _clientId)).Result;
            ticket.Priority = new PriorityReference
            {
                Id = (allPriorities.SingleOrDefault(p => p.Name.Equals(ticketData.PriorityName, StringComparison.CurrentCultureIgnoreCase)) ?? throw new ArgumentException($"Can't find Priority '{ticketData.PriorityName}' in the list of available priorities")).Id
            };
        }
        UpdateTicketWithMailErrorHandling(ticket.Id, ticket);
    }

    /// <summary>
    /// Updates ticket.
    /// There are some issues when updating transaction in ConnectWise.
    /// When call ConnectWise with some incorrect data (e.g. board, type, status don't exist)
    /// ConnectWise changes some parameters and link wrong (types vs subtypes vs items).
    /// This method updates each property one by one, so all incorrect data will lead to error only
    /// and all other updates will be applied.
    /// </summary>
    public async Task UpdateTicketSkipMissedProperties(ConnectWiseApiUpdateTicketModel ticketData)
    {
        // Only these plain fields are copied here. The named references (board, type, status and
        // the rest) reach the updater through the original ticketData passed as the second
        // argument.
        var updateModel = new ConnectWiseApiUpdateTicketModel
        {
            Id = ticketData.Id,
            Summary = ticketData.Summary?.Truncate(TicketSummaryMaxLength),
            ContactEmailAddress = ticketData.ContactEmailAddress,
            Severity = ticketData.Severity,
            DueDate = ticketData.DueDate,
        };
        await UpdateTicketPropertiesOneByOne(
            updateModel,
            ticketData);
    }

    public string GetTicketInitialDescription(int ticketId)
    {
        // Ordering by dateCreated ascending with a page size of 1 returns only the oldest note,
        // which is treated as the initial description. The result is null when the ticket has no
        // notes.
        var ticketInitialNote = Task.Run(async () => await _connectwiseApi.GetServiceTicketsByParentIdNotesAsync(
            ticketId,
            fields: string.Empty,
            conditions: string.Empty,
            childConditions: string.Empty,
            orderBy: "dateCreated asc",
            clientID: _clientId,
            page: 1,
            pageSize: 1
            ))
            .Result
            .FirstOrDefault();
        return ticketInitialNote?.Text;
    }

    public void UpdateTicketInitialDescription(int ticketId, string initialDescription)
    {
        var noteToUpdate = Task.Run(async () => await _connectwiseApi.GetServiceTicketsByParentIdNotesAsync(
            ticketId,
            fields: string.Empty,
            conditions: string.Empty,
            childConditions: string.Empty,
            orderBy: "dateCreated asc",
            clientID: _clientId,
            page: 1,
            pageSize: 1
            ))
            .Result
            .FirstOrDefault();
        // The oldest note is edited in place when one exists; otherwise a new note is created to
        // hold the description.
        if (noteToUpdate != null)
        {
            noteToUpdate.Text = initialDescription;
            // The fetched note object is sent back with only Text changed, so its other fields and
            // flags are kept.
            Task.Run(async () => await _connectwiseApi.PutServiceTicketsByParentIdNotesByIdAsync(noteToUpdate.Id, ticketId, _clientId, noteToUpdate)).Wait();
        }
        else
        {
            // The new note is flagged as the detail description, and is neither internal nor a
            // resolution.
            Task.Run(async () => await _connectwiseApi.PostServiceTicketsByParentIdNotesAsync(
                ticketId,
                _clientId,
                new ServiceNote
                {
                    Text = initialDescription,
                    DetailDescriptionFlag = true,
                    ResolutionFlag = false,
                    InternalFlag = false
                }))
                .Wait();
        }
    }

    public async Task<IList<Ticket>> GetOverusageMailboxesTickets(string companyId, string summaryFilter)
    {
        var policy = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
        // The board name comes from the ConnectWise policy settings, so the report board can be
        // changed without code edits.
        return await GetOverusageTickets(companyId, summaryFilter, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_BOARD_NAME]);
    }

    public async Task<IList<Ticket>> GetOverusageTickets(string companyId, string summaryFilter, string boardName)
    {
        // The field list limits what ConnectWise returns for each ticket to what the overusage
        // report needs.
        var tickets = await GetTicketsAsync(
            GetConditionForOverusageTickets(companyId, summaryFilter, boardName),
            $"id,summary,company,board,status,dateResolved,closedDate,closedFlag,contactEmailAddress,_info");

        return tickets;
    }

    public async Task<ConnectWiseTicketsCount> GetEmployeeTicketCountsAsync(DateTimeOffset dateFrom, DateTimeOffset dateTo)
    {
        var policy = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);

        // Open tickets must have resources and an entry date strictly between the two bounds, so a
        // ticket entered exactly at dateFrom is left out.
        var ticketsTask = GetTicketsAsync($"{GetConditionForOpenTickets(policy)} AND resources != null AND dateEntered > [{dateFrom.ToCwDate()}] AND dateEntered < [{dateTo.ToCwDate()}]",
            $"id,summary,company,status,board,resources,dateEntered,_info");
        var projectTicketsTask = GetProjectTicketsAsync($"{GetConditionForOpenProjectTicketsAllBoards(policy)} AND resources != null AND _info/dateEntered > [{dateFrom.ToCwDate()}] AND _info/dateEntered < [{dateTo.ToCwDate()}]",
            $"id,summary,company,status,board,resources,_info");
        // Resolved tickets use a half-open range, so with dateFrom = Jan 1 and dateTo = Feb 1, a
        // ticket closed at Jan 1 00:00 counts and one closed at Feb 1 00:00 does not.
        var ticketsResolvedTask = GetTicketsAsync($"{GetConditionForAllTickets(policy)} AND closedDate >= [{dateFrom.ToCwDate()}] AND closedDate < [{dateTo.ToCwDate()}]",
            $"id,mergedParentTicket,resources,closedDate,board");
        var projectTicketsResolvedTask = GetProjectTicketsAsync($"closedDate >= [{dateFrom.ToCwDate()}] AND closedDate < [{dateTo.ToCwDate()}]",
            $"id,resources,closedDate,board");
        // Both schedule windows are based on the local DateTime.Now, not on dateFrom and dateTo.
        // The first covers now up to two days ahead, and the second has no upper bound.
        var scheduled48hTask = GetScheduleEntriesAsync($"dateStart >= [{DateTime.Now.ToCwDate()}] AND dateStart < [{DateTime.Now.AddDays(2).ToCwDate()}]");
        var scheduledOver48hTask = GetScheduleEntriesAsync($"dateStart >= [{DateTime.Now.AddDays(2).ToCwDate()}]");

        // Awaiting all six queries together lets them run concurrently. The awaits that follow
        // only collect results that are already complete.
        await Task.WhenAll(new Task[] {
            ticketsTask, projectTicketsTask, ticketsResolvedTask, projectTicketsResolvedTask,
            scheduled48hTask, scheduledOver48hTask});

        var tickets = await ticketsTask;
        var projectTickets = await projectTicketsTask;
        var resolved = await ticketsResolvedTask;
        var projectTicketsResolved = await projectTicketsResolvedTask;
        var scheduled48h = await scheduled48hTask;
        var scheduledOver48h = await scheduledOver48hTask;

        // Schedule entries without an ObjectId cannot be linked to a ticket and are dropped.
        var scheduled48hObjectIds = scheduled48h
            .Where(x => x.ObjectId.HasValue)
            .Select(x => x.ObjectId.Value)
            .ToList();
        var scheduledOver48hObjectIds = scheduledOver48h
            .Where(x => x.ObjectId.HasValue)
            .Select(x => x.ObjectId.Value)
            .ToList();

        // Resolving schedule entries into tickets needs the IDs above, so these lookups run after
        // the batch, one after the other.
        var ticketsScheduled48h = await GetTicketListByIdsAsync(scheduled48hObjectIds, "id,resources,board,status", policy);
        var ticketsScheduledOver48h = await GetTicketListByIdsAsync(scheduledOver48hObjectIds, "id,resources,board,status", policy);

        // Project tickets are converted and merged into the service ticket lists, so the Opened
        // and Resolved counts include both kinds.
        tickets.AddRange(projectTickets.ToList(t => t.ToTicket()));
        resolved.AddRange(projectTicketsResolved.ToList(t => t.ToTicket()));

        try
        {
            return new ConnectWiseTicketsCount
            {
                Opened = GroupTicketsByResource(tickets),
                Scheduled48h = GroupTicketsByResource(ticketsScheduled48h),
                ScheduledOver48h = GroupTicketsByResource(ticketsScheduledOver48h),
                Resolved = GroupTicketsByResource(resolved.Where(t => t.MergedParentTicket == null).ToList())
            };
        }
        catch (Exception ex)
        {
            // Logging is skipped when there is no task manager, and the bare throw rethrows the
            // exception with its original stack trace.
            _taskManager?.WriteError(ex, "Error occurred while processing ticket counts");
            throw;
        }
    }
}
