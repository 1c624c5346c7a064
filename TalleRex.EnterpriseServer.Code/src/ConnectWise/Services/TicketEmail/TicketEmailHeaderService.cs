using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail
{
	/// <summary>
	/// <see cref="ITicketEmailHeaderService"/> implementation, separated from its ConnectWise and
	/// Data Provider dependencies behind <see cref="ITicketEmailSource"/> and unit-testable on
	/// that ground.
	/// </summary>
	public class TicketEmailHeaderService : ITicketEmailHeaderService
	{
		private ITicketEmailSource source;
		private ITaskManager taskManager;

		/// <summary>
		/// Largest single attachment that is downloaded and parsed. ConnectWise reports the size of
		/// each document, so an oversized one is noted and skipped rather than fetched.
		/// </summary>
		public const long MaxFileBytes = 5 * 1024 * 1024;

		/// <summary>
		/// No more than this many message files of one ticket are read.
		/// </summary>
		public const int MaxFiles = 5;

		/// <summary>
		/// Number of documents that one listing of a ticket's documents returns at most.
		/// </summary>
		public const int ListedDocumentsPageSize = 50;

		public TicketEmailHeaderService(ITicketEmailSource source, ITaskManager taskManager)
		{
			this.source = source;
			this.taskManager = taskManager;
		}

		public async Task<TicketEmailHeaders> GetTicketEmailHeadersAsync(int itemId, int ticketId)
		{
			if (ticketId <= 0)
			{
				throw new ArgumentOutOfRangeException("ticketId");
			}

			// Throws when the ticket is another organization's, before anything is downloaded.
			await AssertTicketBelongsToOrganizationAsync(itemId, ticketId);

			TicketEmailHeaders result = new TicketEmailHeaders
			{
				TicketId = ticketId,
				OrgItemId = itemId,
			};

			IReadOnlyList<TicketDocument> documents;
			// A listing failure is logged and turned into a note, so the caller still gets a
			// result carrying the ticket and organization identifiers.
			try
			{
				documents = await source.ListDocumentsAsync(ticketId);
			}
			catch (Exception ex)
			{
				taskManager.WriteError(ex, $"Can't list the documents of ConnectWise ticket {ticketId}.");
				result.Notes.Add("The ticket's attachments could not be listed from ConnectWise.");
				return result;
			}

			List<TicketDocument> messageFiles = documents
				.Where(d => TicketEmailHeaderParser.IsMessageFile(d.FileName, out _))
				.ToList();

			// A listing as long as the page size may have been cut short, so a full page is taken
			// as a sign that more documents exist. For example, exactly 50 documents also sets
			// this, even when there are none beyond them.
			bool possiblyMore = documents.Count >= ListedDocumentsPageSize;
			if (possiblyMore)
			{
				result.Notes.Add(
					$"The ticket has at least {ListedDocumentsPageSize} documents and " +
					$"only the first {ListedDocumentsPageSize} were listed, so a message " +
					"file may not be among them.");
			}

			if (messageFiles.Count == 0)
			{
				result.Notes.Add(
					possiblyMore
						? "No .eml or .msg attachment was found among the listed documents."
						: "The ticket has no .eml or .msg attachment.");
				return result;
			}

			foreach (TicketDocument document in messageFiles.Take(MaxFiles))
			{
				// A document without a file name is still named in notes, by its identifier.
				string fileName = document.FileName ?? $"document-{document.Id}";

				// Sizes are shown in whole megabytes by integer division. A 7.9 MB file reads as
				// "7 MB", and the limit reads as "5 MB".
				if (document.Length > MaxFileBytes)
				{
					result.Notes.Add(
						$"'{fileName}' is {document.Length / (1024 * 1024)} MB and was skipped " +
						$"(limit {MaxFileBytes / (1024 * 1024)} MB).");
					continue;
				}

				byte[] content;
				try
				{
					content = await source.DownloadDocumentAsync(document.Id);
				}
				catch (Exception ex)
				{
					taskManager.WriteError(ex, $"Can't download document {document.Id} of ConnectWise ticket {ticketId}.");
					result.Notes.Add($"'{fileName}' could not be downloaded from ConnectWise.");
					continue;
				}

				// The listed size is checked again on the downloaded bytes, because the reported
				// length and the actual content can differ.
				if (content.Length > MaxFileBytes)
				{
					result.Notes.Add($"'{fileName}' was larger than {MaxFileBytes / (1024 * 1024)} MB and was skipped.");
					continue;
				}

				// Called again only to recover the file type. Every document here already passed
				// the same check in the filter above, so the result is ignored.
				TicketEmailHeaderParser.IsMessageFile(fileName, out string fileType);
				result.Messages.AddRange(TicketEmailHeaderParser.Parse(content, fileType, document.Id, fileName, result.Notes));
			}

			// The note counts every message file, including those beyond the cap that were never
			// read.
			if (messageFiles.Count > MaxFiles)
			{
				result.Notes.Add($"The ticket has {messageFiles.Count} message files; the first {MaxFiles} were read.");
			}

			return result;
		}

		/// <summary>
		/// A ticket belongs to an organization when it is filed against the company that the
		/// organization is billed as. The ticket identifiers listed by the panel are only as
		/// trustworthy as the panel itself.
		/// </summary>
		private async Task AssertTicketBelongsToOrganizationAsync(int itemId, int ticketId)
		{
			// A blank company identifier would otherwise match a ticket whose company is also
			// blank, so it is refused outright.
			string organizationCompany = source.GetOrganizationCompanyIdentifier(itemId);
			if (string.IsNullOrWhiteSpace(organizationCompany))
			{
				throw new UnauthorizedAccessException(
					"The organization has no ConnectWise company, so none of its tickets can be read.");
			}

			string ticketCompany = await source.GetTicketCompanyIdentifierAsync(ticketId);
			// The comparison ignores case and surrounding spaces. A ticket that cannot be found
			// yields a null company and is refused like a mismatch.
			if (!string.Equals(ticketCompany?.Trim(), organizationCompany.Trim(), StringComparison.OrdinalIgnoreCase))
			{
				throw new UnauthorizedAccessException("The ticket does not belong to this organization.");
			}
		}
	}
}
