/*
 * Wraps a ConnectWise REST proxy to look up members, create, update and delete service tickets,
 * add notes, upload and download ticket documents, merge or link tickets and list opportunity
 * types. Most calls go through the generated proxy. Synchronous methods block on its async calls
 * with GetAwaiter().GetResult(). Ticket creation and update catch the proxy's mail-delivery
 * errors: creation searches for the ticket that may already exist and returns its id with a
 * warning, and update only logs a warning. Document listing and download skip the proxy and send
 * raw HTTP requests with Basic credentials built from the stored member keys, so they need the
 * constructor that supplies an IHttpClientFactory.
 */
using Azure;
using ConnectWiseProxy;
using ConnectWiseProxy.GeneratedProxy;
using ConnectWiseProxy.Model;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
	public partial class ConnectWiseApiClient
	{
		/// <summary>
		/// Summaries longer than this are cut by BuildTicket before posting, and the mail-error
		/// recovery searches with the cut text, so it matches what was sent.
		/// </summary>
		private const int TicketSummaryMaxLength = 100;
		private const int DefaultSlotGridMinutes = 15;
		/// <summary>
		/// In a custom format string "Z" is not a specifier and is copied literally, so a value
		/// formatted with this must already be in UTC.
		/// </summary>
		private const string DateTimeFormat = @"yyyy-MM-ddTHH:mm:ssZ";

		private const string InfoKeyLastUpdated = "lastUpdated";
		private const string InfoKeyDateEntered = "dateEntered";

		private readonly CynedexConnectWiseApi _connectwiseApi;
		private readonly string _clientId;
		private readonly MemberApiCredentials _memberCredentials;

		/// <summary>
		/// Board statuses cached per board id; a ConcurrentDictionary lets concurrent calls on one
		/// client read and fill it.
		/// </summary>
		private readonly ConcurrentDictionary<int, List<ConnectWiseApiBoardStatusInfo>> _boardStatusesCache = new ConcurrentDictionary<int, List<ConnectWiseApiBoardStatusInfo>>();
		/// <summary>
		/// Single statuses cached by the pair of board id and status id.
		/// </summary>
		private readonly ConcurrentDictionary<(int BoardId, int StatusId), ConnectWiseApiBoardStatusInfo> _boardStatusCache = new ConcurrentDictionary<(int, int), ConnectWiseApiBoardStatusInfo>();

		private readonly string _apiUrl;

		/// <summary>
		/// Stays null when the short constructor is used, which makes the two document methods
		/// throw InvalidOperationException.
		/// </summary>
		private readonly IHttpClientFactory _httpClientFactory;
		/// <summary>
		/// Also null with the short constructor; every use goes through ?. so warnings are silently
		/// dropped in that case.
		/// </summary>
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;

		public ConnectWiseApiClient(
			string apiUrl,
			string companyId,
			string publicKey,
			string privateKey,
			string clientId,
			Defer<IUserController> userController)
		{
			// Kept as a field because the document methods rebuild the Basic authorization header
			// from these three values.
			_memberCredentials = new MemberApiCredentials
			{
				CompanyId = companyId,
				PublicKey = publicKey,
				PrivateKey = privateKey
			};

			_connectwiseApi = new CynedexConnectWiseApi(apiUrl, _memberCredentials);
			_clientId = clientId;
			_apiUrl = apiUrl;
			_userController = userController;
		}

		public ConnectWiseApiClient(
			string apiUrl,
			string companyId,
			string publicKey,
			string privateKey,
			string clientId,
			IHttpClientFactory httpClientFactory,
			Defer<IUserController> userController,
			ITaskManager taskManager)
			: this(apiUrl, companyId, publicKey, privateKey, clientId, userController)
		{
			_httpClientFactory = httpClientFactory;
			_taskManager = taskManager;
			// Replaces the proxy built by the chained constructor with one that uses the injected
			// factory.
			_connectwiseApi = new CynedexConnectWiseApi(apiUrl, _memberCredentials, httpClientFactory);
			// Turns off the proxy's second attempt after a ConnectWise database error for clients
			// built this way.
			_connectwiseApi.SecondAttemptOnCwDbError = false;
		}

		public string GetSystemMemberIdentifierByEmail(string email)
		{
			// Matches the address against any of the four email fields; each copy is escaped with
			// DoubleQuoted so quotes in the input cannot end the string early.
			var condition = $"officeEmail=\"{ConnectWiseCondition.DoubleQuoted(email)}\" OR " +
							$"mobileEmail=\"{ConnectWiseCondition.DoubleQuoted(email)}\" OR " +
							$"homeEmail=\"{ConnectWiseCondition.DoubleQuoted(email)}\" OR " +
							$"primaryEmail=\"{ConnectWiseCondition.DoubleQuoted(email)}\"";

			var members = _connectwiseApi.GetSystemMembersAsync(
				condition, string.Empty, string.Empty, string.Empty, string.Empty,
				null, null, null, _clientId).GetAwaiter().GetResult();
			// Returns null when nothing matches; with several matches the identifier of the first
			// one returned wins.
			if (members == null || !members.Any())
				return null;

			return members.First().Identifier;
		}

		public Member GetSystemMemberByIdentifier(string identifier)
		{
			var condition = $"identifier=\"{ConnectWiseCondition.DoubleQuoted(identifier)}\"";
			var members = _connectwiseApi.GetSystemMembersAsync(
				condition, string.Empty, string.Empty, string.Empty, string.Empty,
				null, null, null, _clientId).GetAwaiter().GetResult();
			if (members == null || !members.Any())
				return null;

			// Only the first match is returned.
			return members.FirstOrDefault();
		}

		public int CreateTicket(ConnectWiseApiCreateTicketModel ticketData)
		{
			// Discards the status name the full overload reports.
			return CreateTicket(ticketData, out _);
		}

		private static Ticket BuildTicket(ConnectWiseApiCreateTicketModel ticketData)
		{
			var ticket = new Ticket
			{
				Summary = ticketData.Summary.Truncate(TicketSummaryMaxLength),
				InitialDescription = ticketData.InitialDescription,
				Company = new CompanyReference
				{
					Identifier = ticketData.CompanyIdentifier
				}
			};
			// Each optional field is set only when it has a value, so blank or whitespace names
			// and missing numbers leave the reference null instead of sending an empty name.
			if (!string.IsNullOrWhiteSpace(ticketData.BoardName))
				ticket.Board = new BoardReference { Name = ticketData.BoardName };
			if (!string.IsNullOrWhiteSpace(ticketData.TypeName))
				ticket.Type = new ServiceTypeReference { Name = ticketData.TypeName };
			if (!string.IsNullOrWhiteSpace(ticketData.SubTypeName))
				ticket.SubType = new ServiceSubTypeReference { Name = ticketData.SubTypeName };
			if (!string.IsNullOrWhiteSpace(ticketData.PriorityName))
				ticket.Priority = new PriorityReference { Name = ticketData.PriorityName };
			if (ticketData.BudgetHours.HasValue)
				ticket.BudgetHours = ticketData.BudgetHours.Value;
			if (ticketData.ContactId.HasValue)
				ticket.Contact = new ContactReference { Id = ticketData.ContactId.Value };
			if (!string.IsNullOrWhiteSpace(ticketData.ContactPhoneNumber))
				ticket.ContactPhoneNumber = ticketData.ContactPhoneNumber;
			if (!string.IsNullOrWhiteSpace(ticketData.ContactEmailAddress))
				ticket.ContactEmailAddress = ticketData.ContactEmailAddress;
			if (!string.IsNullOrWhiteSpace(ticketData.StatusName))
				ticket.Status = new ServiceStatusReference { Name = ticketData.StatusName };
			if (ticketData.Severity.HasValue)
				ticket.Severity = (TicketSeverity)ticketData.Severity.Value;
			if (!string.IsNullOrWhiteSpace(ticketData.ItemName))
				ticket.Item = new ServiceItemReference { Name = ticketData.ItemName };
			if (ticketData.DueDate.HasValue)
				ticket.RequiredDate = ticketData.DueDate.Value; // Map DueDate to CW RequiredDate field

			return ticket;
		}

		public int CreateTicket(ConnectWiseApiCreateTicketModel ticketData, out string statusName)
		{
			var ticket = BuildTicket(ticketData);

			// Try to create the ticket, but handle mail delivery errors gracefully
			try
			{
				// On success the status comes from the created ticket, which may be null, so
				// statusName can be null.
				var result = _connectwiseApi.PostServiceTicketsAsync(_clientId, ticket).GetAwaiter().GetResult();
				statusName = result.Status?.Name;
				return result.Id;
			}
			catch (Exception ex) when (ConnectWiseMailErrorHelper.IsConnectWiseMailError(ex))
			{
				// Ticket may have been created but email delivery failed
				// Try to find the ticket by summary using the search API (for recently created tickets)
				var foundTicket = FindRecentlyCreatedTicketBySummary(ticket.Summary, ticket.Company.Identifier);
				// A mail error can follow a successful insert, so the method looks for the ticket
				// before failing; if the search finds nothing, the original exception is rethrown
				// by the bare throw below.
				if (foundTicket != null)
				{
					statusName = foundTicket.Status?.Name;
					var warningMessage = ConnectWiseMailErrorHelper.GetWarningMessage(
						"created",
						$"#{foundTicket.Id} - {ticket.Summary}");
					_taskManager?.WriteWarning(warningMessage);
					return foundTicket.Id;
				}

				// Could not find the ticket - rethrow the original error
				throw;
			}
		}

		private Ticket FindRecentlyCreatedTicketBySummary(string summary, string companyIdentifier)
		{
			try
			{
				// Search for tickets created in the last 5 minutes with matching summary
				var escapedSummary = summary.Replace("'", "''");
				// Only tickets entered within the last five minutes qualify, so an older ticket
				// with the same summary and company is not mistaken for the new one.
				var cutoffTime = DateTime.UtcNow.AddMinutes(-5);
				// Example: a summary of Bob's PC becomes 'Bob''s PC', since doubling the single
				// quote keeps it inside the quoted condition value.
				var condition = $"summary = '{escapedSummary}' AND " +
							   $"company/identifier = '{ConnectWiseCondition.SingleQuoted(companyIdentifier)}' AND " +
							   $"dateEntered > [{cutoffTime.ToCwDate()}]";

				// Requests only id, summary, company and status, which is all the caller reads.
				var tickets = _connectwiseApi.GetServiceTicketsAsync(
					condition, string.Empty, string.Empty, string.Empty, "id,summary,company,status",
					1, 1, null, _clientId).GetAwaiter().GetResult();

				return tickets?.FirstOrDefault();
			}
			catch (Exception ex)
			{
				// Every failure is turned into a warning and null, so the caller rethrows the mail
				// error instead of a search error.
				_taskManager?.WriteWarning($"Failed to find recently created ticket by summary: {ex.Message}");
				return null;
			}
		}

		/// <summary>
		/// Same search as FindRecentlyCreatedTicketBySummary but awaited instead of blocking.
		/// </summary>
		private async Task<Ticket> FindRecentlyCreatedTicketBySummaryAsync(string summary, string companyIdentifier)
		{
			try
			{
				// Search for tickets created in the last 5 minutes with matching summary
				var escapedSummary = summary.Replace("'", "''");
				var cutoffTime = DateTime.UtcNow.AddMinutes(-5);
				var condition = $"summary = '{escapedSummary}' AND " +
							   $"company/identifier = '{ConnectWiseCondition.SingleQuoted(companyIdentifier)}' AND " +
							   $"dateEntered > [{cutoffTime.ToCwDate()}]";

				var tickets = await _connectwiseApi.GetServiceTicketsAsync(
					condition, string.Empty, string.Empty, string.Empty, "id,summary,company,status",
					1, 1, null, _clientId);

				return tickets?.FirstOrDefault();
			}
			catch (Exception ex)
			{
				_taskManager?.WriteWarning($"Failed to find recently created ticket by summary: {ex.Message}");
				return null;
			}
		}

		/// <summary>
		/// Async counterpart of CreateTicket; it does not report the status name.
		/// </summary>
		public async Task<int> CreateTicketAsync(ConnectWiseApiCreateTicketModel ticketData)
		{
			var ticket = BuildTicket(ticketData);

			// Try to create the ticket, but handle mail delivery errors gracefully
			try
			{
				var result = await _connectwiseApi.PostServiceTicketsAsync(_clientId, ticket);
				return result.Id;
			}
			catch (Exception ex) when (ConnectWiseMailErrorHelper.IsConnectWiseMailError(ex))
			{
				// Ticket may have been created but email delivery failed
				// Try to find the ticket by summary using the search API (for recently created tickets)
				var foundTicket = await FindRecentlyCreatedTicketBySummaryAsync(ticket.Summary, ticket.Company.Identifier);
				if (foundTicket != null)
				{
					var warningMessage = ConnectWiseMailErrorHelper.GetWarningMessage(
						"created",
						$"#{foundTicket.Id} - {ticket.Summary}");
					_taskManager?.WriteWarning(warningMessage);
					return foundTicket.Id;
				}

				// Could not find the ticket - rethrow the original error
				throw;
			}
		}

		/// <summary>
		/// Mail-delivery failures after an update are reduced to a warning; any other exception
		/// from the PUT propagates.
		/// </summary>
		private void UpdateTicketWithMailErrorHandling(int ticketId, Ticket ticket)
		{
			try
			{
				_connectwiseApi.PutServiceTicketsByIdAsync(ticketId, _clientId, ticket).GetAwaiter().GetResult();
			}
			catch (Exception ex) when (ConnectWiseMailErrorHelper.IsConnectWiseMailError(ex))
			{
				// Ticket may have been updated but email delivery failed
				var warningMessage = ConnectWiseMailErrorHelper.GetWarningMessage(
					"updated",
					$"#{ticketId}");
				_taskManager?.WriteWarning(warningMessage);
			}
		}

		private async Task UpdateTicketWithMailErrorHandlingAsync(int ticketId, Ticket ticket)
		{
			try
			{
				await _connectwiseApi.PutServiceTicketsByIdAsync(ticketId, _clientId, ticket);
			}
			catch (Exception ex) when (ConnectWiseMailErrorHelper.IsConnectWiseMailError(ex))
			{
				// Ticket may have been updated but email delivery failed
				var warningMessage = ConnectWiseMailErrorHelper.GetWarningMessage(
					"updated",
					$"#{ticketId}");
				_taskManager?.WriteWarning(warningMessage);
			}
		}

		public void DeleteTicket(int ticketId)
		{
			// Wait wraps any failure from the delete in an AggregateException instead of
			// rethrowing it directly.
			Task.Run(async () => await _connectwiseApi.DeleteServiceTicketsByIdAsync(ticketId, _clientId)).Wait();
		}

		public async Task<IList<ScheduleEntry>> RemoveUpcomingTicketScheduleEntriesAsync(int ticketId)
		{
			// Selects entries for this ticket whose start is after the current local time, then
			// deletes them one by one, blocking on each delete even inside this async method.
			var scheduleEntries = await GetScheduleEntriesAsync($"objectId = {ticketId} AND dateStart > [{DateTime.Now.ToCwDate()}]");
			foreach (var scheduleEntry in scheduleEntries)
			{
				_connectwiseApi.DeleteScheduleEntriesByIdAsync(scheduleEntry.Id, _clientId).GetAwaiter().GetResult();
			}

			// Returns the entries that were deleted, so the caller knows what was removed.
			return scheduleEntries;
		}

		public async Task<IList<ScheduleEntry>> GetTicketScheduleEntriesAsync(int ticketId)
		{
			return await GetScheduleEntriesAsync($"objectId = {ticketId}");
		}

		public ConnectWiseApiTicketStatus GetTicketStatus(int ticketId)
		{
			var ticket = GetTicketInternal(ticketId);
			// A null ticket from GetTicketInternal gives null instead of an exception.
			if (ticket == null)
				return null;

			return ConvertTicketStatus(ticket.Status);
		}

		public int AddTicketNote(ConnectWiseApiAddTicketNoteModel note)
		{
			// A note with no flag set would fall in no category, so it defaults to a discussion
			// note; this also changes the caller's model object.
			if (!note.MarkAsDiscussion && !note.MarkAsInternal && !note.MarkAsResolution)
				note.MarkAsDiscussion = true;

			var newNote = new ServiceNote
			{
				Text = note.Text,
				DetailDescriptionFlag = note.MarkAsDiscussion,
				ResolutionFlag = note.MarkAsResolution,
				InternalFlag = note.MarkAsInternal,
				InternalAnalysisFlag = note.MarkAsInternal,
				ProcessNotifications = note.EmailContact ? true : null,
			};

			var addedNote = _connectwiseApi.PostServiceTicketsByParentIdNotesAsync(note.TicketId, _clientId, newNote)
				.GetAwaiter().GetResult();

			return addedNote.Id;
		}

		public async Task<int> AddTicketNoteAsync(ConnectWiseApiAddTicketNoteModel note)
		{
			if (!note.MarkAsDiscussion && !note.MarkAsInternal && !note.MarkAsResolution)
				note.MarkAsDiscussion = true;

			// Unlike the synchronous version, this one also links the note to a contact when
			// ContactId has a value.
			var newNote = new ServiceNote
			{

				Text = note.Text,
				DetailDescriptionFlag = note.MarkAsDiscussion,
				ResolutionFlag = note.MarkAsResolution,
				InternalFlag = note.MarkAsInternal,
				InternalAnalysisFlag = note.MarkAsInternal,
				Contact = note.ContactId.HasValue ? new ContactReference
				{
					Id = note.ContactId.Value
				} : null,
				ProcessNotifications = note.EmailContact ? true : null,
			};

			var addedNote = await _connectwiseApi.PostServiceTicketsByParentIdNotesAsync(note.TicketId, _clientId, newNote);

			return addedNote.Id;
		}

		public async Task<int> UploadDocument(int ticketId, byte[] document, string fileName, string contentType)
		{
			// The byte array is wrapped in a stream and attached to the ticket as record type
			// "Ticket" with the file name reused as the title.
			var attachment = new FileParameter(new MemoryStream(document), fileName, contentType);
			var uploadResult = await _connectwiseApi.PostSystemDocumentsAsync(
				_clientId, attachment, ticketId,
				"Ticket",
				fileName,
				string.Empty,
				true,
				false,
				false
			);

			return uploadResult.Id;
		}

		public async Task<ConnectWiseApiDocumentDownload> GetDocumentDownloadAsync(int docId)
		{
			if (_httpClientFactory == null)
				throw new InvalidOperationException("HttpClientFactory is not initialized. Use the full constructor of ConnectWiseApiClient.");

			using var httpClient = _httpClientFactory.CreateClient();
			// Basic credentials are "companyId+publicKey:privateKey" encoded as UTF-8 and then
			// Base64, added to a client that is disposed when the method ends.
			httpClient.DefaultRequestHeaders.Add(
				"Authorization", 
			  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_memberCredentials.CompanyId}+{_memberCredentials.PublicKey}:{_memberCredentials.PrivateKey}"))
			);
			httpClient.DefaultRequestHeaders.Add("clientId",_clientId);
			var response = await httpClient.GetAsync($"{_apiUrl}/system/documents/{docId}/download");
			// Throws HttpRequestException for any non-success status, so callers never get an
			// error body as file bytes.
			response.EnsureSuccessStatusCode();
			var bytes = await response.Content.ReadAsByteArrayAsync();
			var contentType = response.Content.Headers.ContentType?.MediaType ?? "application/octet-stream";
			// Prefers the RFC 5987 file name, then the plain one, then a generated name; for docId
			// 42 with no Content-Disposition header the result is "attachment-42". Surrounding
			// quotes are trimmed from whichever is used.
			var fileName = (response.Content.Headers.ContentDisposition?.FileNameStar ??
			                response.Content.Headers.ContentDisposition?.FileName ?? $"attachment-{docId}").Trim('"');

			return new ConnectWiseApiDocumentDownload
			{
				Bytes = bytes,
				ContentType = contentType,
				FileName = fileName
			};
		}

		/// <summary>
		/// Get list of documents attached to a ticket (by record id). Uses REST API.
		/// </summary>
		/// <param name="ticketId">The ticket whose document metadata should be fetched.</param>
		/// <returns>List of document metadata for the ticket.</returns>
		public async Task<List<ConnectWiseApiDocumentInfo>> GetTicketDocumentsAsync(int ticketId)
		{
			if (_httpClientFactory == null)
				throw new InvalidOperationException("HttpClientFactory is not initialized. Use the full constructor of ConnectWiseApiClient.");

			using var httpClient = _httpClientFactory.CreateClient();
			httpClient.DefaultRequestHeaders.Add(
				"Authorization",
				"Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_memberCredentials.CompanyId}+{_memberCredentials.PublicKey}:{_memberCredentials.PrivateKey}"))
			);
			httpClient.DefaultRequestHeaders.Add("clientId", _clientId);

			// Query documents by record type and id
			var url = $"{_apiUrl}/system/documents?recordType=Ticket&recordId={ticketId}&fields=id%2CfileName%2Clength&pageSize=50";
			var response = await httpClient.GetAsync(url);
			response.EnsureSuccessStatusCode();
			var json = await response.Content.ReadAsStringAsync();
			var docs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ConnectWiseApiDocumentInfo>>(json);
			// A JSON body of null deserializes to null, which becomes an empty list.
			return docs ?? new List<ConnectWiseApiDocumentInfo>();
		}

		/// <summary>
		/// Merge two tickets in ConnectWise. The primary ticket remains active and the secondary ticket
		/// is merged into it with the board's closed status.
		/// </summary>
		/// <param name="primaryTicketId">The ticket ID to keep active</param>
		/// <param name="secondaryTicketId">The ticket ID to merge into the primary (will be closed)</param>
		public async Task MergeTickets(int primaryTicketId, int secondaryTicketId)
		{
			//Get the ticket board so we know the right closed status.
			var primaryTicket = GetTicket(primaryTicketId);

			//Get the closed status for the board.
			var closedStatus = GetBoardStatuses(primaryTicket.Board.Id)
				.FirstOrDefault(b => b.ClosedStatus);

			//Post the merge request to ConnectWise's merge endpoint.
			await _connectwiseApi.PostServiceTicketsByParentIdMergeAsync(primaryTicketId, _clientId, new TicketMerge
			{
				MergeTicketIds = new[] { secondaryTicketId },
				Status = new ServiceStatusReference { Id = closedStatus.Id }
			});
		}

		/// <summary>
		/// Create a parent-child relationship between two tickets in ConnectWise.
		/// </summary>
		/// <param name="parentTicketId">The ticket ID to be the parent</param>
		/// <param name="childTicketId">The ticket ID to be the child</param>
		public async Task CreateParentChildRelationship(int parentTicketId, int childTicketId)
		{
			// POST the child ticket as a bundle to the parent's endpoint using the generated proxy method.
			await _connectwiseApi.PostServiceTicketsByParentIdAttachChildrenAsync(parentTicketId, _clientId, new TicketBundle
			{
				ChildTicketIds = new[] { childTicketId }
			});
		}

		public async Task<List<string>> GetOpportunityTypes()
		{
			// Only active types are requested, with 1000 passed as the proxy's page-size argument.
			var types = await _connectwiseApi.GetSalesOpportunitiesTypesAsync("inactiveFlag = false", string.Empty, string.Empty, string.Empty, string.Empty, null, 1000, null, _clientId);

			// Return trimmed, non-empty, distinct and sorted type names for UI consumption.
			return (types ?? new List<OpportunityType>())
				.Select(t => t.Description?.Trim())
				.Where(name => !string.IsNullOrEmpty(name))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
				.ToList();
		}
	}
}
