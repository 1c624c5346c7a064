using System;
using System.Collections.Generic;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esBotService : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Create a ticket from an esBot request.
        /// This will find the company based off contact email and match in the current service template configurations settings.
        /// If contact represents a new customer to the current service template settings CYNEDEX is using then the ticket will be assigned new lead.
        /// Else if contact name exists on ticket; it will be created under existing contact.
        /// Else will be assigned to company default.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CreateTicketAsync(string contactFirstName, string contactLastName, string contactEmail, string subject, string description)
        {
            // The anonymous object's property names become the request's field names, so renaming
            // a parameter here changes what the service receives, even if the C# still compiles.
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esBotService/CreateTicket"), new { contactFirstName, contactLastName, contactEmail, subject, description });
            // On failure the response's own exception is thrown, and Data is read only after a
            // success, so callers never get a default 0 as if it were a ticket number.
            if (!response.IsSuccess)
                throw response.GetException();

            // The ticket number assigned by the service, as sent back in the response body.
            return response.Data;
        }

        /// <summary>
        /// Request an excel report of all active service ticket templates from esBot system cache.
        /// </summary>
        public byte[] GetAllSeriveTicketTemplatesExcelReport()
        {
            // RunSync blocks the calling thread until the POST completes, so this wrapper gives
            // the same result as the async overload but holds the caller meanwhile. Both overloads
            // must keep the same endpoint string, including its spelling, or they will reach
            // different routes.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esBotService/GetAllSeriveTicketTemplatesExcelReport"), new { }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Request an excel report of all active service ticket templates from esBot system cache.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> GetAllSeriveTicketTemplatesExcelReportAsync()
        {
            // An empty anonymous object is still sent as the body, so the request always has a
            // payload even though this report takes no inputs.
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esBotService/GetAllSeriveTicketTemplatesExcelReport"), new { });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Request an excel report of all company team configs from esBot system cache.
        /// </summary>
        public byte[] GetCompanyTeamsExcelReport()
        {
            // Blocks on the same request the async overload sends, with an empty body.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esBotService/GetCompanyTeamsExcelReport"), new { }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Request an excel report of all company team configs from esBot system cache.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> GetCompanyTeamsExcelReportAsync()
        {
            // An empty body is sent because the report is selected by the route alone.
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esBotService/GetCompanyTeamsExcelReport"), new { });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Upload in an excel report of all company team configs to esBot system cache.
        /// </summary>
        public bool SetCompanyTeamsExcelReport(byte[] excelReport)
        {
            // The raw byte array is posted as the whole body rather than wrapped in a named field.
            // The sync and async overloads must keep the same body shape.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esBotService/SetCompanyTeamsExcelReport"), excelReport));

            // A failed upload throws here, so a false return means the service answered
            // successfully but reported the sheet as not applied.
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Upload in an excel report of all company team configs to esBot system cache.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SetCompanyTeamsExcelReportAsync(byte[] excelReport)
        {
            // The byte array alone is the request body, with no field name around it.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esBotService/SetCompanyTeamsExcelReport"), excelReport);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Returns an array of allowed statuses based off the current board configuration tied to a service ticket id.
        /// </summary>
        public string[] GetTicketAllowedStatuses(int ticketId)
        {
            // The bare ticketId is posted as the body, not an object with a ticketId field. The
            // same holds for the other single-value calls in this class.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esBotService/GetTicketAllowedStatuses"), ticketId));

            if (!response.IsSuccess)
                throw response.GetException();

            // The statuses come back as the service lists them. This client does not filter or
            // reorder them.
            return response.Data;
        }

        /// <summary>
        /// Returns an array of allowed statuses based off the current board configuration tied to a service ticket id.
        /// </summary>
        public async System.Threading.Tasks.Task<string[]> GetTicketAllowedStatusesAsync(int ticketId)
        {
            var response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esBotService/GetTicketAllowedStatuses"), ticketId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Update service ticket priority.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newPriority">Determined priority level matching configurations in board.</param>
        /// <param name="newSeverity">Optional; set new severity for ticket.</param>
        /// <param name="newImpact">Optional; set new impact for ticket.</param>
        public void UpdateTicketPriority(int ticketId, string newPriority, ConnectWiseApiTicketSeverity? newSeverity, ConnectWiseApiTicketImpact? newImpact)
        {
            // The nullable severity and impact are sent even when null. Whether a null leaves the
            // ticket's value unchanged is decided by the service, not here.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketPriority"), new { ticketId, newPriority, newSeverity, newImpact }));

            // The non-generic send returns no data, so the only outcome the caller sees is
            // success, or this exception.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket priority.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newPriority">Determined priority level matching configurations in board.</param>
        /// <param name="newSeverity">Optional; set new severity for ticket.</param>
        /// <param name="newImpact">Optional; set new impact for ticket.</param>
        public async System.Threading.Tasks.Task UpdateTicketPriorityAsync(int ticketId, string newPriority, ConnectWiseApiTicketSeverity? newSeverity, ConnectWiseApiTicketImpact? newImpact)
        {
            // Same payload as the sync overload, and null severity or impact values are still
            // sent.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketPriority"), new { ticketId, newPriority, newSeverity, newImpact });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket summary.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newSummary">New ticket summary.</param>
        public void UpdateTicketSummary(int ticketId, string newSummary)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketSummary"), new { ticketId, newSummary }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket summary.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newSummary">New ticket summary.</param>
        public async System.Threading.Tasks.Task UpdateTicketSummaryAsync(int ticketId, string newSummary)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketSummary"), new { ticketId, newSummary });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Add duration between two UTC timestamps to service ticket.
        /// Member will be clocked in and out of ticket.
        /// </summary>
        public int AddTimeEntry(string memberIdentifier, int ticketId, string workType, DateTimeOffset timeStart, DateTimeOffset timeEnd, string? notes = null)
        {
            // Both timestamps are sent as DateTimeOffset values, so their offsets travel with
            // them. The summary asks for UTC values, but this client does not convert them. The
            // notes field is sent even when it is null.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esBotService/AddTimeEntry"), new { memberIdentifier, ticketId, workType, timeStart, timeEnd, notes }));

            if (!response.IsSuccess)
                throw response.GetException();

            // The value the service returns for the new time entry.
            return response.Data;
        }

        /// <summary>
        /// Add duration between two UTC timestamps to service ticket.
        /// Member will be clocked in and out of ticket.
        /// </summary>
        public async System.Threading.Tasks.Task<int> AddTimeEntryAsync(string memberIdentifier, int ticketId, string workType, DateTimeOffset timeStart, DateTimeOffset timeEnd, string? notes = null)
        {
            // Keep the field names and order in step with the sync overload, since both post to
            // the same route.
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esBotService/AddTimeEntry"), new { memberIdentifier, ticketId, workType, timeStart, timeEnd, notes });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Delete ticket task by id.
        /// If the task was in progress then timer will complete.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="taskId">Task identifier to delete.</param>
        public void DeleteTicketTask(int ticketId, int taskId)
        {
            // Both ids are sent together so the service can check that the task belongs to that
            // ticket.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/DeleteTicketTask"), new { ticketId, taskId }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Delete ticket task by id.
        /// If the task was in progress then timer will complete.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="taskId">Task identifier to delete.</param>
        public async System.Threading.Tasks.Task DeleteTicketTaskAsync(int ticketId, int taskId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/DeleteTicketTask"), new { ticketId, taskId });

            if (!response.IsSuccess)
                throw response.GetException();
        }


        /// <summary>
        /// Remove all tasks from service ticket.
        /// If there is a task that was in progress then timer will complete.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        public void RemoveTicketTasks(int ticketId)
        {
            // Only the ticket id is posted, as a bare value, because every task on the ticket is
            // removed.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/RemoveTicketTasks"), ticketId));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Remove all tasks from service ticket.
        /// If there is a task that was in progress then timer will complete.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        public async System.Threading.Tasks.Task RemoveTicketTasksAsync(int ticketId)
        {
            // The bare ticketId is the whole request body.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/RemoveTicketTasks"), ticketId);

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket type, sub-type, or item.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newType">Type that matches configurations in ticket board.</param>
        /// <param name="newSubType">Sub-type that matches configurations in ticket board.</param>
        /// <param name="newItem">Support item that matches configurations in ticket board.</param>
        public void UpdateTicketType(int ticketId, string newType, string newSubType, string newItem)
        {
            // All three values are always sent together. A subtype or item that does not exist
            // under the new type is left to the service to handle.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketType"), new { ticketId, newType, newSubType, newItem }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket type, sub-type, or item.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newType">Type that matches configurations in ticket board.</param>
        /// <param name="newSubType">Sub-type that matches configurations in ticket board.</param>
        /// <param name="newItem">Support item that matches configurations in ticket board.</param>
        public async System.Threading.Tasks.Task UpdateTicketTypeAsync(int ticketId, string newType, string newSubType, string newItem)
        {
            // Same three-field payload as the sync overload.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketType"), new { ticketId, newType, newSubType, newItem });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket status.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newStatus">Status that matches configurations in ticket board.</param>
        public void UpdateTicketStatus(int ticketId, string newStatus)
        {
            // The status string should be one of the values returned by GetTicketAllowedStatuses
            // for this ticket's board.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketStatus"), new { ticketId, newStatus }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket status.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="newStatus">Status that matches configurations in ticket board.</param>
        public async System.Threading.Tasks.Task UpdateTicketStatusAsync(int ticketId, string newStatus)
        {
            // The status is sent as text and is not checked against the allowed list here.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketStatus"), new { ticketId, newStatus });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket owner by member identifier.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="ownerIdentifier">Owner identifier.</param>
        public void UpdateTicketOwner(int ticketId, string ownerIdentifier)
        {
            // The owner is sent as a member identifier string, not a numeric id.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketOwner"), new { ticketId, ownerIdentifier }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket owner by member identifier.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="ownerIdentifier">Owner identifier.</param>
        public async System.Threading.Tasks.Task UpdateTicketOwnerAsync(int ticketId, string ownerIdentifier)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketOwner"), new { ticketId, ownerIdentifier });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket board.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="boardId">Board identifier.</param>
        public void UpdateTicketBoard(int ticketId, int boardId)
        {
            // Both ids are ints. No board configuration is checked on the client side.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketBoard"), new { ticketId, boardId }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket board.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="boardId">Board identifier.</param>
        public async System.Threading.Tasks.Task UpdateTicketBoardAsync(int ticketId, int boardId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketBoard"), new { ticketId, boardId });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket contact back to company default contact.
        /// </summary>
        /// <param name="companyIdentifier">Company identifier.</param>
        /// <param name="ticketId">Service ticket number identifier.</param>
        public void UpdateTicketContactToCompanyDefault(int ticketId, string companyIdentifier)
        {
            // Company default contact is resolved by the service from companyIdentifier, which is
            // sent beside the ticket id.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketContactToCompanyDefault"), new { ticketId, companyIdentifier }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket contact back to company default contact.
        /// </summary>
        /// <param name="companyIdentifier">Company identifier.</param>
        /// <param name="ticketId">Service ticket number identifier.</param>
        public async System.Threading.Tasks.Task UpdateTicketContactToCompanyDefaultAsync(int ticketId, string companyIdentifier)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketContactToCompanyDefault"), new { ticketId, companyIdentifier });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket contact by contact email.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="contactEmail">Contact email.</param>
        public void UpdateTicketContact(int ticketId, string contactEmail)
        {
            // The contact is chosen by email. Lookup and matching happen in the service.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketContact"), new { ticketId, contactEmail }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket contact by contact email.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="contactEmail">Contact email.</param>
        public async System.Threading.Tasks.Task UpdateTicketContactAsync(int ticketId, string contactEmail)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketContact"), new { ticketId, contactEmail });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Get company by website address.
        /// </summary>
        /// <param name="domain">Website domain.</param>
        public string GetCompanyByDomain(string domain)
        {
            // The domain is posted as a bare string body, not as a named field.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/GetCompanyByDomain"), domain));

            if (!response.IsSuccess)
                throw response.GetException();

            // The returned company string is passed through as received. It may be null if the
            // service sends none.
            return response.Data;
        }

        /// <summary>
        /// Get company by website address.
        /// </summary>
        /// <param name="domain">Website domain.</param>
        public async System.Threading.Tasks.Task<string> GetCompanyByDomainAsync(string domain)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/GetCompanyByDomain"), domain);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Update service ticket by company identifier.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="companyIdentifier">Company identifier.</param>
        public void UpdateTicketCompany(int ticketId, string companyIdentifier)
        {
            // The company is sent as an identifier string, the same kind of value
            // GetCompanyByDomain returns.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketCompany"), new { ticketId, companyIdentifier }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket by company identifier.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="companyIdentifier">Company identifier.</param>
        public async System.Threading.Tasks.Task UpdateTicketCompanyAsync(int ticketId, string companyIdentifier)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketCompany"), new { ticketId, companyIdentifier });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket budget.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="budgetHours">Budget in hours; not minutes.</param>
        public void UpdateTicketBudget(int ticketId, double budgetHours)
        {
            // The budget is in hours as a double, so 1.5 means 90 minutes and 0.25 means 15
            // minutes.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketBudget"), new { ticketId, budgetHours }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket budget.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="budgetHours">Budget in hours; not minutes.</param>
        public async System.Threading.Tasks.Task UpdateTicketBudgetAsync(int ticketId, double budgetHours)
        {
            // Hours, not minutes. For example, sending 2 sets a two-hour budget.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/UpdateTicketBudget"), new { ticketId, budgetHours });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket by adding new to the end of the existing internal note.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="internalNote">New internal note to add.</param>
        public void AddTicketInternalNote(int ticketId, string internalNote)
        {
            // The note is appended by the service rather than replacing the existing internal
            // note.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/AddTicketInternalNote"), new { ticketId, internalNote }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket by adding new to the end of the existing internal note.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="internalNote">New internal note to add.</param>
        public async System.Threading.Tasks.Task AddTicketInternalNoteAsync(int ticketId, string internalNote)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/AddTicketInternalNote"), new { ticketId, internalNote });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket by adding new to the end of the existing discussion note.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="discussionNote">New discussion note to add.</param>
        public void AddTicketDiscussionNote(int ticketId, string discussionNote)
        {
            // Appends to the discussion note. This route sends no email; the AndEmailContact
            // variant does.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/AddTicketDiscussionNote"), new { ticketId, discussionNote }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket by adding new to the end of the existing discussion note.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="discussionNote">New discussion note to add.</param>
        public async System.Threading.Tasks.Task AddTicketDiscussionNoteAsync(int ticketId, string discussionNote)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/AddTicketDiscussionNote"), new { ticketId, discussionNote });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket by adding new to the end of the existing discussion note.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="discussionNote">New discussion note to add.</param>
        public void AddTicketDiscussionNoteAndEmailContact(int ticketId, string discussionNote)
        {
            // The same payload as AddTicketDiscussionNote, but posted to a separate route, so that
            // the service also emails the ticket contact.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/AddTicketDiscussionNoteAndEmailContact"), new { ticketId, discussionNote }));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Update service ticket by adding new to the end of the existing discussion note.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        /// <param name="discussionNote">New discussion note to add.</param>
        public async System.Threading.Tasks.Task AddTicketDiscussionNoteAndEmailContactAsync(int ticketId, string discussionNote)
        {
            // Only the route differs from the plain discussion-note call, so choosing the wrong
            // method decides whether the contact is emailed.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esBotService/AddTicketDiscussionNoteAndEmailContact"), new { ticketId, discussionNote });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Retrieves all activities for a ticket and returns as an enumerable
        /// collection of audit entries.
        /// </summary>
        /// <param name="ticketId">Service ticket number identifier.</param>
        public IEnumerable<ConnectWiseApiTicketAuditEntry> GetTicketAuditTrail(int ticketId)
        {
            // Blocks until the full audit trail has been received. The ticketId is sent as a bare
            // body.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<IEnumerable<ConnectWiseApiTicketAuditEntry>, object>(EnviromentHelper.GetUri("esBotService/GetTicketAuditTrail"), ticketId));

            if (!response.IsSuccess)
                throw response.GetException();

            // The sequence is the deserialized response data, returned as received.
            return response.Data;
        }
    }
}
