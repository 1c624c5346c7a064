using System.Text.Json;

using Json.Patch;
using Json.Pointer;

using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

/// <summary>
/// Service class for managing ticket versioning operations
/// </summary>
public class TicketVersionService : ITicketVersionService
{
    private readonly IAzureIndexConnector azureIndexConnector;
    private readonly ITaskManager taskManager;
    /// <summary>
    /// Byte budget for one history entry's patch list; larger patch sets are split over several
    /// entries.
    /// </summary>
    private const int MAX_FIELD_LENGTH = 32000;

    /// <summary>
    /// Initializes a new instance of the TicketVersionService class
    /// </summary>
    /// <param name="azureIndexConnector">Index connector</param>
    public TicketVersionService(IAzureIndexConnector azureIndexConnector, ITaskManager taskManager)
    {
        this.azureIndexConnector = azureIndexConnector;
        this.taskManager = taskManager;
    }

    /// <summary>
    /// Gets tickets with history from Azure index for a list of ticket IDs
    /// </summary>
    /// <param name="tickets">List of tickets with allready infromation</param>
    /// <returns>List of tickets with history from Azure index</returns>
    public async Task<List<TicketIndexWithHistory>> GetTicketWithHistory(List<TicketIndex> tickets, CancellationToken cancellationToken)
    {
        var result = new List<TicketIndexWithHistory>();

        foreach (var ticket in tickets)
        {
            // Tickets absent from the index are dropped, so the result can be shorter than the
            // input.
            var retrievedTicket = await azureIndexConnector.GetTicket<TicketIndexWithHistory>(ticket.Id, cancellationToken: cancellationToken);
            if (retrievedTicket != null)
            {
                result.Add(retrievedTicket);
            }
        }

        return result;
    }

    /// <summary>
    /// Adds history to list of tickets <see cref="TicketIndex"/>
    /// </summary>
    /// <returns>list of tickets <see cref="TicketIndexWithHistory"/> processed by the method</returns>
    public List<TicketIndexWithHistory> AddHistoryToTickets(List<TicketIndex> tickets, List<TicketIndexWithHistory> originalTickets)
    {
        var result = new List<TicketIndexWithHistory>();

        foreach (var ticket in tickets)
        {
            // Ids match case-insensitively; the first match wins.
            var originalTicket = originalTickets.Find(t => t.Id.EqualsCI(ticket.Id));
            TicketIndexWithHistory newTicket = ticket.ToTicketIndexWithHistory();

            // If ticket doesn't exist in original tickets, add a first history entry with an empty patch
            if (originalTicket == null)
            {
                newTicket.History.Add(new HistoryItemField
                {
                    Revision = 1,
                    Date = DateTimeOffset.UtcNow,
                    RevertPatch = []
                });
            }
            else
            {
                // New revisions are appended after the stored history, so revision numbers keep
                // counting from it.
                newTicket.History = originalTicket.History ?? [];

                var originalTicketWithoutHistory = originalTicket.ToTicketIndex();

                // Ticket CoreInfoEmbedding is a calculated field and we don't want it to affect history of ticket.
                taskManager.Write("Excluding calculated fields (CoreInfoEmbedding) from history patching");
                // Copying the new embedding onto the old ticket makes the two equal there, so no
                // patch operation is made for it.
                originalTicketWithoutHistory.CoreInfoEmbedding = ticket.CoreInfoEmbedding;

                // Get Revert patch for the ticket
                string[] revertPatch = GetRevertPatch(originalTicketWithoutHistory, ticket);

                if (revertPatch.Length == 0)
                {
                    taskManager.Write($"Ticket {ticket.Id} hasn't been changed so empty History patch will be added");
                }

                // Even an unchanged ticket gets one entry, because the splitter always yields at
                // least one chunk, empty if needed.
                foreach (var item in SplitWithMaxLength(ticket.Id, revertPatch, MAX_FIELD_LENGTH))
                {
                    // Add a new history entry
                    newTicket.History.Add(new HistoryItemField
                    {
                        Revision = newTicket.History.Count + 1,
                        Date = DateTimeOffset.UtcNow,
                        RevertPatch = item
                    });
                }

            }

            result.Add(newTicket);
        }
        return result;
    }

    /// <summary>
    /// Gets a patch between two versions of a ticket to revert changes from the target ticket to the original ticket
    /// </summary>
    /// <returns>Patch document</returns>
    private static string[] GetRevertPatch(TicketIndex originalTicket, TicketIndex targetTicket)
    {
        // The patch goes from the new ticket to the old one, so applying it to the current version
        // restores the previous one.
        var ticketPatch = targetTicket.CreatePatch(originalTicket);

        // Fields to exclude from patches
        var excludes = new[] { "InternalNotesText", "PlanNotesText", "PublicNotesText", "SchedulesText", "TasksText", "TimesInternalText", "TimesText" };

        // Operations are filtered by their first path segment, so any change under the aggregated
        // Text fields is left out.
        return [.. ticketPatch.Operations
            .Where(o => !excludes.Contains(o.Path.FirstOrDefault()))
            .Select(o => JsonSerializer.Serialize(o).RemoveImages())];
    }

    /// <summary>
    /// Splits a collection of strings into chunks where the UTF-8 size of each chunk does not exceed maxBytes.
    /// Note: Empty strings contribute zero UTF-8 bytes and are treated as part of the current chunk.
    /// </summary>
    private IEnumerable<string[]> SplitWithMaxLength(string ticketId, string[] items, int maxBytes)
    {
        var currentChunk = new List<string>();

        for (var i = 0; i < items.Length + 1; i++)
        {
            // The extra iteration past the end flushes the last chunk.
            if (i == items.Length)
            {
                // Log the rare case when we still have an element in the current chunk that is too big
                if (currentChunk.GetUtf8ByteCount("") > maxBytes)
                {
                    taskManager.WriteWarning($"Last RevertPatch ticket {ticketId} length {currentChunk.GetUtf8ByteCount("")} exceeded the limit {maxBytes} bytes. Items in chunk {currentChunk.Count}, current ind {i}");

                    if(currentChunk.Count == 1)
                    {
                        // Possraby we have an entyre record in 1 item, so we need to erase this item
                        taskManager.WriteWarning($"Last RevertPatch ticket {ticketId}: {currentChunk[0]}");

                        if (currentChunk.GetUtf8ByteCount("") > maxBytes)
                        {
                            taskManager.WriteWarning($"Erase last chunk (count {currentChunk.Count}) length {currentChunk.GetUtf8ByteCount("")} because it's too big, we have to lose it from Patch History");
                            // A single oversized operation is dropped, and an empty chunk is
                            // returned in its place.
                            currentChunk = [];
                        }
                    }
                }

                yield return [.. currentChunk];
                break;
            }

            // A chunk is closed before adding an item that would push it over maxBytes; a lone
            // item larger than the limit is still added to a fresh chunk.
            if(i < items.Length && currentChunk.Count > 0 && currentChunk.GetUtf8ByteCount(items[i]) > maxBytes)
            {
                // Log the case when we still have an element in the current chunk that is too big
                taskManager.WriteWarning($"RevertPatch ticket {ticketId} length {currentChunk.GetUtf8ByteCount("")} close to limit {maxBytes} bytes. Items in chunk {currentChunk.Count}, current ind {i}, with the next item {currentChunk.GetUtf8ByteCount(items[i])} bytes");

                if (currentChunk.Count == 1)
                {
                    // Possraby we have an entyre record in 1 item, so we need to erase this item
                    taskManager.WriteWarning($"RevertPatch ticket {ticketId}: {currentChunk[0]}");

                    if (currentChunk.GetUtf8ByteCount("") > maxBytes)
                    {
                        taskManager.WriteWarning($"Erase chunk (count {currentChunk.Count}) length {currentChunk.GetUtf8ByteCount("")} because it's too big, we have to lose it from Patch History");
                        currentChunk = [];
                    }

                }

                yield return [.. currentChunk];
                // The item at i still joins the new chunk below.
                currentChunk = [];
            }
            
            currentChunk.Add(items[i]);
        }

    }
}
