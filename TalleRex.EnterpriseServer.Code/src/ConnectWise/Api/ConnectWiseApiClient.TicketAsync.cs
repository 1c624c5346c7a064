/*
 * Reads and updates ConnectWise service tickets through the generated proxy. Reading loads the raw
 * ticket, converts it to the application's ticket model, and copies severity across only when
 * asked; not-found and forbidden responses become a null result. Updating is read-modify-write: it
 * loads the current ticket, refuses to continue if the ticket is merged into a parent, overwrites
 * only the fields the caller supplied, fixes the start and due dates if they conflict, and sends
 * the whole ticket back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Exceptions;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        #region Tickets

        /// <summary>
        /// Returns null instead of throwing when ConnectWise answers 404 or 403, so a missing
        /// ticket and one hidden from this API member look the same to callers. Any other API error
        /// is rethrown.
        /// </summary>
        public async Task<ConnectWiseApiTicket?> GetTicketAsync(int ticketId, bool includeInfoProperties = false)
        {
            try
            {
                var ticket = await GetTicketInternalAsync(ticketId);
                var ticketConverted = ConvertTicket(ticket);
                if (includeInfoProperties)
                {
                    // Severity is copied onto the converted ticket only when includeInfoProperties
                    // is true. The cast only works if both enums hold matching numeric values.
                    ticketConverted.Severity = ticket.Severity != null
                        ? (ConnectWiseApiTicketSeverity?)ticket.Severity
                        : null;
                }

                return ticketConverted;
            }
            catch (ApiException ex) when (ex.StatusCode == 404 || ex.StatusCode == 403)
            {
                return null;
            }
        }

        public async Task UpdateTicketAsync(ConnectWiseApiUpdateTicketModel ticketData)
        {
            // The full current ticket is loaded first so that the update sends every field back,
            // with unchanged values kept as they were.
            var existedTicket = await _connectwiseApi.GetServiceTicketsByIdAsync(ticketData.Id,
                clientId: _clientId);
            
            // A ticket merged into a parent is locked, so this stops before any field is changed.
            if (existedTicket.MergedParentTicket is not null)
            {
                throw new MergedTicketException($"Can't change Ticket {ticketData.Id} because this ticket in Merged with parent ticket and locked. " +
                                                 $"Please fix Parent Ticket.");
            }

            if (!string.IsNullOrEmpty(ticketData.Summary))
            {
                // Null or empty input means "leave unchanged", so a caller cannot clear the
                // summary here. A longer summary is cut to TicketSummaryMaxLength.
                existedTicket.Summary = ticketData.Summary.Truncate(TicketSummaryMaxLength);
            }

            if (ticketData.DueDate.HasValue)
            {
                existedTicket.RequiredDate = ticketData.DueDate.Value;
            }

            if (!string.IsNullOrEmpty(ticketData.ContactEmailAddress))
            {
                existedTicket.ContactEmailAddress = ticketData.ContactEmailAddress;
            }

            if (ticketData.Severity.HasValue)
            {
                existedTicket.Severity = (TicketSeverity?)ticketData.Severity.Value;
            }

            if (ticketData.Impact.HasValue)
            {
                existedTicket.Impact = (TicketImpact?)ticketData.Impact.Value;
            }

            if (ticketData.BoardId.HasValue)
            {
                existedTicket.Board = new BoardReference
                {
                    Id = ticketData.BoardId,
                };
            }

            if (!string.IsNullOrWhiteSpace(ticketData.BoardName))
            {
                // This check comes after the BoardId check, so when both are given the board
                // chosen by name replaces the one chosen by id.
                existedTicket.Board = new BoardReference
                {
                    Name = ticketData.BoardName,
                };
            }

            if (!string.IsNullOrWhiteSpace(ticketData.TypeName))
            {
                existedTicket.Type = new ServiceTypeReference
                {
                    Name = ticketData.TypeName,
                };
            }

            if (!string.IsNullOrWhiteSpace(ticketData.SubTypeName))
            {
                existedTicket.SubType = new ServiceSubTypeReference
                {
                    Name = ticketData.SubTypeName,
                };
            }

            if (!string.IsNullOrWhiteSpace(ticketData.ItemName))
            {
                // Passing the literal text "null" clears the item. Any other non-blank text
                // selects an item by name.
                existedTicket.Item = ticketData.ItemName switch
                {
                    "null" => null,
                    _ => new ServiceItemReference
                    {
                        Name = ticketData.ItemName,
                    },
                };
            }

            if (!string.IsNullOrWhiteSpace(ticketData.StatusName))
            {
                existedTicket.Status = new ServiceStatusReference
                {
                    Name = ticketData.StatusName,
                };
            }

            if (ticketData.BudgetHours.HasValue) existedTicket.BudgetHours = ticketData.BudgetHours;

            if (!string.IsNullOrWhiteSpace(ticketData.OwnerIdentifier))
            {
                // The owner must be an active system member with exactly this identifier. The
                // reference is built with both the member's identifier and id.
                var connectwiseMember = (await GetSystemMembers()).FirstOrDefault(x => x.IsInactive != true &&
                        x.Identifier == ticketData.OwnerIdentifier) ??
                    throw new InvalidOperationException(
                        $"Can't set the owner of Ticket {ticketData.Id}: Member '{ticketData.OwnerIdentifier}' isn't an active ConnectWise member");
                existedTicket.Owner = new MemberReference
                {
                    Identifier = connectwiseMember.Identifier,
                    Id = connectwiseMember.Id
                };
            }
            
            if (!string.IsNullOrWhiteSpace(ticketData.PriorityName))
            {
                var priorities = await _connectwiseApi.GetServicePrioritiesAsync(clientId: _clientId);
                // SingleOrDefault also throws if two priorities share the name. Only the priority
                // id is sent.
                var priority = priorities.SingleOrDefault(x => x.Name == ticketData.PriorityName)
                               ?? throw new ArgumentException($"Can't find Priority '{ticketData.PriorityName}' in the list of available priorities");
                
                existedTicket.Priority = new PriorityReference
                {
                  Id  = priority.Id
                };
            }

            if (!string.IsNullOrWhiteSpace(ticketData.CompanyIdentifier))
            {
                existedTicket.Company = new CompanyReference
                {
                    Identifier = ticketData.CompanyIdentifier
                };
            }
            
            // Workaround: EstimatedStartDate must be earlier then RequiredDate...
            if(existedTicket.EstimatedStartDate != DateTimeOffset.MinValue && existedTicket.RequiredDate != DateTimeOffset.MinValue && existedTicket.EstimatedStartDate > existedTicket.RequiredDate)
            {
                // Resetting the start date to MinValue leaves the due date the caller supplied
                // unchanged.
                existedTicket.EstimatedStartDate = DateTimeOffset.MinValue;
            }

            // Sends the ticket using the id read from ConnectWise, not the id supplied by the
            // caller.
            await UpdateTicketWithMailErrorHandlingAsync(existedTicket.Id, existedTicket);
        }

        #endregion
    }
}
