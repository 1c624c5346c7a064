using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api.TypeHierarchy;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    // IConnectWiseController members: the customer (portal) ticket methods, the board type hierarchy
    // and a device's tickets; the work goes through ConnectWiseApiClient.
    public partial class ConnectWiseController
    {
        // Text that opens the note an escalation adds; a ticket with such a note reads as escalated.
        internal const string CustomerEscalationNotePrefix = "[Escalation]";

        public List<BoardTypeHierarchy> GetTicketTypes()
        {
            using var task = _taskManager.StartTask("CONNECT_WISE", "GET_TICKET_TYPES");
            try
            {
                var client = GetConnectWiseApiClient();
                var result = new List<BoardTypeHierarchy>();
                foreach (var board in client.GetBoards().Where(b => !b.IsProjectBoard))
                {
                    var associations = client.GetBoardTypeSubTypeItemAssociations(board.Id);
                    result.Add(BuildBoardTypeHierarchy(board.Id, board.Name, associations));
                }
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "GetTicketTypes error");
                throw;
            }
        }

        // Groups a board's type/subtype/item associations into type -> subtype -> items, keeping the
        // first-seen order and dropping blank or repeated names (case-insensitive).
        internal static BoardTypeHierarchy BuildBoardTypeHierarchy(int boardId, string boardName,
            IEnumerable<ConnectWiseApiBoardTypeSubTypeItemAssociations> associations)
        {
            var board = new BoardTypeHierarchy { Id = boardId, Name = boardName };
            foreach (var a in associations ?? Enumerable.Empty<ConnectWiseApiBoardTypeSubTypeItemAssociations>())
            {
                if (string.IsNullOrWhiteSpace(a.TypeName))
                    continue;
                var type = board.Types.FirstOrDefault(t => string.Equals(t.Name, a.TypeName, StringComparison.OrdinalIgnoreCase));
                if (type == null)
                    board.Types.Add(type = new TypeHierarchy { Name = a.TypeName });
                if (string.IsNullOrWhiteSpace(a.SubTypeName))
                    continue;
                var subType = type.SubTypes.FirstOrDefault(s => string.Equals(s.Name, a.SubTypeName, StringComparison.OrdinalIgnoreCase));
                if (subType == null)
                    type.SubTypes.Add(subType = new SubTypeHierarchy { Name = a.SubTypeName });
                if (!string.IsNullOrWhiteSpace(a.ItemName) &&
                    !subType.OperationTypes.Contains(a.ItemName, StringComparer.OrdinalIgnoreCase))
                    subType.OperationTypes.Add(a.ItemName);
            }
            return board;
        }

        public Task<List<DeviceTicketInfo>> GetDeviceTicketsAsync(int deviceId, bool refresh)
        {
            return GetAllDiagnosisTicketsAsync(deviceId, refresh);
        }

        public async Task<List<ConnectWiseApiUpcomingSchedule>> GetCustomerUpcomingSchedulesAsync(int companyId, int contactId, int take)
        {
            if (companyId <= 0 || contactId <= 0 || take <= 0)
                return new List<ConnectWiseApiUpcomingSchedule>();

            var client = GetConnectWiseApiClient();
            var ticketIds = (await client.GetTicketsByContactAsync(companyId, contactId))
                .Where(t => !t.IsClosed)
                .Select(t => t.Id)
                .ToList();
            if (ticketIds.Count == 0)
                return new List<ConnectWiseApiUpcomingSchedule>();

            return await client.GetUpcomingSchedulesForTicketsAsync(ticketIds, DateTimeOffset.UtcNow, take);
        }

        public async Task<ConnectWiseApiCustomerTicket> GetCustomerTicketAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            var client = GetConnectWiseApiClient();
            var ticket = await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);

            // Internal notes stay with the technicians; the customer sees the others.
            var notes = (await client.GetTicketNotes(ticketId, null))
                .Where(n => !n.MarkAsInternal)
                .ToList();

            return new ConnectWiseApiCustomerTicket
            {
                Ticket = ticket,
                Notes = notes,
                IsEscalated = notes.Any(n => n.Text != null &&
                    n.Text.StartsWith(CustomerEscalationNotePrefix, StringComparison.OrdinalIgnoreCase)),
                Schedules = await GetTicketScheduleEntries(ticketId),
            };
        }

        public Task<ConnectWiseApiCustomerTicketsMetadata> GetCustomerTicketsMetadataAsync()
        {
            return Task.FromResult(new ConnectWiseApiCustomerTicketsMetadata());
        }

        public async Task<int> CreateCustomerTicketAsync(
            int companyId, int contactId, string companyIdentifier, string contactEmail,
            string summary, string description, string board, CustomerTicketPriority priority)
        {
            if (companyId <= 0 || contactId <= 0 || string.IsNullOrWhiteSpace(companyIdentifier))
                throw new UnauthorizedAccessException("The ticket needs the customer's ConnectWise company and contact.");
            if (string.IsNullOrWhiteSpace(summary))
                throw new ArgumentException("A ticket needs a summary.", nameof(summary));

            var (severity, impact) = MapCustomerPriority(priority);
            return await GetConnectWiseApiClient().CreateTicketAsync(new ConnectWiseApiCreateTicketModel
            {
                CompanyIdentifier = companyIdentifier,
                Summary = summary.Trim(),
                InitialDescription = description,
                BoardName = string.IsNullOrWhiteSpace(board) ? null : board,
                ContactId = contactId,
                ContactEmailAddress = contactEmail,
                Severity = severity,
                Impact = impact,
            });
        }

        // Critical is the only level that raises both severity and impact to High.
        internal static (ConnectWiseApiTicketSeverity Severity, ConnectWiseApiTicketImpact Impact) MapCustomerPriority(CustomerTicketPriority priority)
        {
            return priority switch
            {
                CustomerTicketPriority.Low => (ConnectWiseApiTicketSeverity.Low, ConnectWiseApiTicketImpact.Low),
                CustomerTicketPriority.High => (ConnectWiseApiTicketSeverity.High, ConnectWiseApiTicketImpact.Medium),
                CustomerTicketPriority.Critical => (ConnectWiseApiTicketSeverity.High, ConnectWiseApiTicketImpact.High),
                _ => (ConnectWiseApiTicketSeverity.Medium, ConnectWiseApiTicketImpact.Medium),
            };
        }

        public async Task AddCustomerDiscussionNoteAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                throw new ArgumentException("A note needs text.", nameof(body));
            var client = GetConnectWiseApiClient();
            await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);
            await client.AddTicketNoteAsync(new ConnectWiseApiAddTicketNoteModel
            {
                TicketId = ticketId,
                Text = body,
                MarkAsDiscussion = true,
            });
        }

        public async Task CloseCustomerTicketAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail)
        {
            var client = GetConnectWiseApiClient();
            var ticket = await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);
            if (ticket.IsClosed)
                return;
            // The first status of the portal's "Closed" bucket; "Closed" when none is configured.
            var closedStatus = GetTicketTaxonomy().Closed?.FirstOrDefault() ?? "Closed";
            if (!client.UpdateTicketStatusToNamedStatus(ticketId, closedStatus))
                throw new InvalidOperationException($"Ticket {ticketId}: the board has no status '{closedStatus}'.");
        }

        public async Task ClearCustomerScheduleAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail)
        {
            var client = GetConnectWiseApiClient();
            await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);
            await client.RemoveUpcomingTicketScheduleEntriesAsync(ticketId);
        }

        public async Task EscalateCustomerTicketAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, string reason, string urgency)
        {
            var client = GetConnectWiseApiClient();
            await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);
            await AddEscalationNoteAsync(client, ticketId, reason, urgency);
        }

        public async Task EscalateTicketAsync(int ticketId, int? contactId, string reason, string urgency)
        {
            var client = GetConnectWiseApiClient();
            var ticket = await client.GetTicketAsync(ticketId);
            if (ticket == null)
                throw new KeyNotFoundException($"ConnectWise ticket {ticketId} was not found.");
            if (contactId.HasValue)
                client.UpdateTicketContact(ticketId, contactId);
            await AddEscalationNoteAsync(client, ticketId, reason, urgency);
        }

        internal static string FormatEscalationNote(string reason, string urgency)
        {
            var text = CustomerEscalationNotePrefix;
            if (!string.IsNullOrWhiteSpace(urgency))
                text += " Urgency: " + urgency.Trim() + ".";
            if (!string.IsNullOrWhiteSpace(reason))
                text += " " + reason.Trim();
            return text;
        }

        private static Task<int> AddEscalationNoteAsync(ConnectWiseApiClient client, int ticketId, string reason, string urgency)
        {
            return client.AddTicketNoteAsync(new ConnectWiseApiAddTicketNoteModel
            {
                TicketId = ticketId,
                Text = FormatEscalationNote(reason, urgency),
                MarkAsDiscussion = true,
            });
        }

        public async Task<int> UploadCustomerTicketAttachmentAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, byte[] data, string fileName, string contentType)
        {
            if (data == null || data.Length == 0)
                throw new ArgumentException("The attachment is empty.", nameof(data));
            var client = GetConnectWiseApiClient();
            await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);
            return await client.UploadDocument(ticketId, data, fileName, contentType);
        }

        public async Task<List<ConnectWiseApiDocumentInfo>> GetCustomerTicketDocumentsAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail)
        {
            var client = GetConnectWiseApiClient();
            await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);
            return await client.GetTicketDocumentsAsync(ticketId);
        }

        public async Task<ConnectWiseApiDocumentDownload> DownloadCustomerTicketAttachmentAsync(
            int ticketId, int companyId, int contactId, string companyIdentifier,
            string contactEmail, int docId)
        {
            var client = GetConnectWiseApiClient();
            await GetOwnedCustomerTicketAsync(client, ticketId, companyId, contactId, companyIdentifier, contactEmail);
            // Only a document listed on this ticket may be downloaded through it.
            var documents = await client.GetTicketDocumentsAsync(ticketId);
            if (documents == null || !documents.Any(d => d.Id == docId))
                throw new UnauthorizedAccessException($"Document {docId} does not belong to ticket {ticketId}.");
            return await client.GetDocumentDownloadAsync(docId);
        }

        // Reads a ticket for a portal customer and refuses it unless it is the customer's own.
        private static async Task<ConnectWiseApiTicket> GetOwnedCustomerTicketAsync(ConnectWiseApiClient client,
            int ticketId, int companyId, int contactId, string companyIdentifier, string contactEmail)
        {
            if (ticketId <= 0 || companyId <= 0 || contactId <= 0)
                throw new UnauthorizedAccessException($"Ticket {ticketId} is not available to this customer.");
            var ticket = await client.GetTicketAsync(ticketId);
            if (ticket == null || !IsCustomerTicket(ticket, companyIdentifier, contactEmail))
                throw new UnauthorizedAccessException($"Ticket {ticketId} is not available to this customer.");
            return ticket;
        }

        // A ticket is the customer's when it is in the customer's company and, when the customer
        // has an email, raised for that email (both compared case-insensitively). A blank company
        // identifier matches no ticket.
        internal static bool IsCustomerTicket(ConnectWiseApiTicket ticket, string companyIdentifier, string contactEmail)
        {
            if (ticket == null || string.IsNullOrWhiteSpace(companyIdentifier))
                return false;
            if (!string.Equals(ticket.CompanyIdentifier?.Trim(), companyIdentifier.Trim(), StringComparison.OrdinalIgnoreCase))
                return false;
            if (string.IsNullOrWhiteSpace(contactEmail))
                return true;
            return string.Equals(ticket.ContactEmailAddress?.Trim(), contactEmail.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
