/*
 * Computes embedding vectors for ticket index entries and stores them back in the Azure index.
 * VectorizeTicket joins ten ticket text fields, strips images and Markdown links, and asks the
 * embedding service for a vector, reducing the text first when the service reports its threshold
 * exceeded. VectorizeTickets runs this for a batch in parallel and keeps each ticket's previous
 * vector on failure. ReVectorizeTicket and VectorizeCoreContextualContentOfLatestTickets load
 * tickets from the index, vectorize them and save them back.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public class TicketVectorizeService : ITicketVectorizeService
{
    private readonly IEmbeddingService _embeddingService;
    private readonly ITaskManager _taskManager;
    private readonly IAzureIndexConnector _azureIndexConnector;

    public TicketVectorizeService(IEmbeddingService embeddingService, ITaskManager taskManager, IAzureIndexConnector azureIndexConnector)
    {
        _embeddingService = embeddingService;
        _taskManager = taskManager;
        _azureIndexConnector = azureIndexConnector;
    }

    public async Task VectorizeTickets(List<TicketIndex> tickets)
    {
        // Up to five tickets are processed at once, and each task changes only its own
        // TicketIndex. A failure is logged per ticket without rethrowing or stopping the rest of
        // the batch.
        await Parallel.ForEachAsync(tickets, new ParallelOptions { MaxDegreeOfParallelism = 5 }, async (item, _) =>
        {
            // snapshot the existing embedding and vectorized-flag, so a failure during rebuild restores them
            // instead of wiping the indexed vector
            var existingEmbedding = item.CoreInfoEmbedding;
            var existingVectorizedFlag = item.IsDocumentVectorized;
            try
            {
                await VectorizeTicket(item);
            }
            catch (Exception ex)
            {
                item.CoreInfoEmbedding = existingEmbedding;
                item.IsDocumentVectorized = existingVectorizedFlag;
                _taskManager.WriteError(ex, "Unexpected Exception on vectorizing the ticket " + item.Id + ", keeping existing embedding.");
            }
        });
    }
    
    public async Task ReVectorizeTicket(string ticketId)
    {
        // Unlike VectorizeTickets, an exception here propagates and nothing is saved;
        // CancellationToken.None makes both calls non-cancellable.
        var ticket = await _azureIndexConnector.GetTicket<TicketIndex>(ticketId, CancellationToken.None);
           
        await VectorizeTicket(ticket);
        await _azureIndexConnector.AddOrUpdateTickets([ticket], CancellationToken.None);
    }
    
    public async Task VectorizeTicket(TicketIndex item)
    {
        // Null fields join as empty strings. If every field is empty, the text is just nine "\n\n"
        // separators, IsNullOrWhiteSpace is true, and the existing embedding and flag are left
        // untouched.
        var bigContent = item.Summary;
        bigContent = bigContent + "\n\n" + item.InitialDescription;
        bigContent = bigContent + "\n\n" + item.Resolution;
        bigContent = bigContent + "\n\n" + item.InitialResolution;
        bigContent = bigContent + "\n\n" + item.PublicNotesText;
        bigContent = bigContent + "\n\n" + item.InternalNotesText;
        bigContent = bigContent + "\n\n" + item.TimesText;
        bigContent = bigContent + "\n\n" + item.TimesInternalText;
        bigContent = bigContent + "\n\n" + item.TasksText;
        bigContent = bigContent + "\n\n" + item.SchedulesText;
        
        if (!string.IsNullOrWhiteSpace(bigContent))
        {
            var cleanedContextualContent = bigContent
                .RemoveImages()
                .RemoveMarkdownLinks();
            
            // Over the threshold, the output of BuildPartialContent is embedded in place of the
            // full cleaned text.
            if (_embeddingService.CheckIfThresholdExceeded(cleanedContextualContent))
            {
                _taskManager.Write("Vectorizing Ticket, Building Vector content " + item.Id);
                var partialContent = _embeddingService.BuildPartialContent(cleanedContextualContent);
                _taskManager.Write("Vectorizing Ticket, Building Vector content finished " + item.Id);

                _taskManager.Write("Vectorizing Ticket, calling embedding endpoint for ticket " + item.Id);
                item.CoreInfoEmbedding = await _embeddingService.GenerateEmbeddings(partialContent);
                item.IsDocumentVectorized = true;
                _taskManager.Write("Vectorizing Ticket, embedding endpoint responded for ticket " + item.Id);
            }
            else
            {
                item.CoreInfoEmbedding = await _embeddingService.GenerateEmbeddings(cleanedContextualContent);
                item.IsDocumentVectorized = true;
            }
        }
    }

    public async Task VectorizeCoreContextualContentOfLatestTickets()
    {
        var latestTickets = await _azureIndexConnector.GetLatestTickets(100, new CancellationToken());
        
        await VectorizeTickets(latestTickets);
        
        var count = latestTickets.Count;
        // Tickets are saved in pages of ten: 95 tickets give Ceiling(9.5) = 10 pages, the last
        // holding 5. Tickets whose vectorizing failed are saved too, with their restored previous
        // embedding.
        var totalPages = (int)Math.Ceiling(count / 10d);
        
        for (var page = 0; page < totalPages; ++page)
        {
            var paginatedResult = latestTickets.Skip(page * 10).Take(10).ToList();
            
            await _azureIndexConnector.AddOrUpdateTickets(paginatedResult, new CancellationToken());
        }
    }
}
