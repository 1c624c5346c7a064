/*
 * Imports ConnectWise service tickets into an Azure Search index. ImportTickets gets its batch
 * either ticket by ticket from explicit ids or page by page by last-updated date. It can close
 * child tickets whose parent is closed, and it carries index-only fields over from the
 * already-indexed version or from the alternative index. It then fills notes, tasks, times,
 * schedules and merged children from ConnectWise and scores SLA for each ticket. After
 * vectorizing, it writes the tickets with history, re-checks newly added ids after a delay, and
 * may send Service Bus messages. Sub-load failures go into _ticketErrors, which lives for the
 * whole instance and is read by GetTicketErrors.
 */
using System.Globalization;
using TalleRex.Base.Common;

using ConnectWiseProxy.GeneratedProxy;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Mapper;


namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

public class AzureIndexTicketImporter : IAzureIndexTicketImporter
{
    /// <summary>
    /// Milliseconds to wait after an index write before asking TicketExists, used both before the
    /// first check and after the single rewrite attempt.
    /// </summary>
    private const int AzureSearchRequiredDelay = 1 * 1000; // 1 seconds
    /// <summary>
    /// Attempt count and delay handed to Utils.RepeatingRunAttemptsAsync for every page request in
    /// GetTicketsWithDifferentLastUpdateDate.
    /// </summary>
    private const int MaxAttempts = 3;
    private const int RetryDelay = 30000;
    /// <summary>
    /// Page size for every notes, tasks, time, schedule and merged-child request; those requests
    /// only ever ask for page 1, so at most 1000 items of each kind are read per ticket.
    /// </summary>
    public const int MaxPageSize = 1000;

    private readonly ITaskManager _taskManager;
    private readonly IApiService _apiService;
    private readonly ISlaService _slaService;
    private readonly IAzureIndexConnector _azureIndexConnector;
    private readonly IAzureBusConnector _azureBusConnector;
    private readonly ITicketVersionService _ticketVersionService;
    private readonly IConnectWiseController _connectWiseController;
    private readonly ITicketVectorizeService _ticketVectorizeService;
    private readonly ISocEmailTicketIntakeService _socEmailTicketIntake;


    /// <summary>
    /// Keyed by numeric ticket id, one newline-joined string per ticket, written by AddTicketError
    /// and formatted by GetTicketErrors. It is created once in the constructor and nothing here
    /// clears it, so entries from earlier ImportTickets calls on the same instance remain.
    /// </summary>
    private readonly Dictionary<int, string> _ticketErrors;

    public AzureIndexTicketImporter(IApiService apiService, ISlaService slaService, IAzureIndexConnector azureIndexConnector, IAzureBusConnector azureBusConnector, ITaskManager taskManager, ITicketVersionService ticketVersionService, IConnectWiseController connectWiseController, ITicketVectorizeService ticketVectorizeService, ISocEmailTicketIntakeService socEmailTicketIntake)
    {
        _apiService = apiService;
        _slaService = slaService;
        _azureIndexConnector = azureIndexConnector;
        _azureBusConnector = azureBusConnector;
        _taskManager = taskManager;
        _ticketVersionService = ticketVersionService;
        _connectWiseController = connectWiseController;
        _ticketVectorizeService = ticketVectorizeService;
        _socEmailTicketIntake = socEmailTicketIntake;

        _ticketErrors = new Dictionary<int, string>();
    }

    /// <summary>
    /// Straight pass-through; a null startDate is forwarded unchanged to the connector.
    /// </summary>
    public async Task<List<TicketLastUpdate>> GetAzureOpenedTicketIds(CancellationToken cancellationToken, string? startDate = null)
    {
        return await _azureIndexConnector.GetOpenedTicketIds(cancellationToken, startDate);
    }

    /// <summary>
    /// Builds a one-id batch for the Primary queue with bus messages on, no alt index, no child
    /// closing and no page size. Because TicketIds is set, ImportTickets takes the by-id path.
    /// CancellationToken.None means this import cannot be cancelled. Any exception is logged and
    /// turned into a null result, so callers see either null or a result object.
    /// </summary>
    public async Task<ImportTicketResult> ImportTicket(int ticketId, bool? skipAfterHours, BackgroundTask topTask)
    {
        try
        {
            var importTicketsParameters = new ImportTicketsParameters
            {
                TicketIds = new List<string> { ticketId.ToString() },

                ReSyncOpenTickets = false,
                UseAltIndex = false,
                CloseChildTickets = false,
                Queue = QueueType.Primary,
                LastUpdatedDate = null,
                TopTask = topTask,
                TicketsImported = 0,
                TicketsPageSize = null,
                CancellationToken = CancellationToken.None,
                SendBusMessage = true,
                SkipAfterHours = skipAfterHours,
            };

            return await ImportTickets(importTicketsParameters);
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, $"Error on adding ticket to azure index:'{ticketId}'.");
            return null;
        }
    }

    /// <summary>
    /// Same one-id batch as ImportTicket but for the Security queue with SendBusMessage false, so
    /// ImportTickets sends neither Service Bus messages nor SOC intake messages for it.
    /// </summary>
    public async Task<ImportTicketResult> ImportSocTicket(int ticketId, bool? skipAfterHours, BackgroundTask topTask)
    {
        try
        {
            var importTicketsParameters = new ImportTicketsParameters
            {
                TicketIds = new List<string> { ticketId.ToString() },

                ReSyncOpenTickets = false,
                UseAltIndex = false,
                CloseChildTickets = false,
                Queue = QueueType.Security,
                LastUpdatedDate = null,
                TopTask = topTask,
                TicketsImported = 0,
                TicketsPageSize = null,
                CancellationToken = CancellationToken.None,
                SendBusMessage = false,
                SkipAfterHours = skipAfterHours,
            };

            return await ImportTickets(importTicketsParameters);
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, $"Error on adding ticket to azure index:'{ticketId}'.");
            return null;
        }
    }

    /// <summary>
    /// Main pipeline: load, optionally close children, read indexed versions, copy and fill each
    /// ticket, vectorize, write with history, verify new ids, then send messages. A FillTicket or
    /// SendBusMessages exception propagates out of here, and only the first stops the batch before
    /// anything is written to the index.
    /// </summary>
    public async Task<ImportTicketResult> ImportTickets(ImportTicketsParameters importParams)
    {
        ArgumentNullException.ThrowIfNull(importParams);

        // For by-id imports TicketsPageSize is null, so the count in this message is empty.
        _taskManager.Write($"Getting up to {importParams.TicketsPageSize} tickets from Connect Wise. " + JsonConvert.SerializeObject(importParams));

        // A non-null TicketIds list selects per-id loading, even if it is empty. A null list
        // selects date paging, which throws when LastUpdatedDate or TicketsPageSize is null.
        var tickets = importParams.TicketIds == null
            ? await GetTicketsWithDifferentLastUpdateDate(importParams)
            : await GetTicketsByIds(importParams);

        _taskManager.Write($"{tickets.Count} tickets were loaded");

        // Nothing loaded: return the empty list without touching the index or sending messages;
        // RetryRequired stays at its default.
        if (tickets.Count == 0)
        {
            _taskManager.Write("Exit from ImportTickets");

            return new ImportTicketResult
            {
                Tickets = tickets
            };
        }

        // May remove tickets from this same list, which is why the count is checked again below.
        await CloseTicketIfParentIsClosed(tickets, importParams.CloseChildTickets);

        // Only reached when every loaded ticket was a child just closed here; this result carries
        // RetryRequired and does not assign Tickets.
        if (tickets.Count == 0)
        {
            _taskManager.Write("All tickets are closed because of parent, the import retry is required");

            return new ImportTicketResult
            {
                RetryRequired = true
            };
        }

        _taskManager.Write($"Getting History Versions of {tickets.Count} Tickets");
        // Gets the versions already in the index. Ids missing from this list are exactly the ones
        // GetAltOriginalTickets looks up next.
        var originalTickets = await _ticketVersionService.GetTicketWithHistory(tickets, importParams.CancellationToken);

        var altOriginalTickets = await GetAltOriginalTickets(tickets, originalTickets, importParams.UseAltIndex, importParams.CancellationToken);

        // Per-ticket work is sequential. Each ticket gets index-only fields copied, is filled from
        // ConnectWise, then is SLA-scored. The interruption message reads TicketsImported, which
        // this loop does not change.
        foreach (TicketIndex ticket in tickets)
        {
            _taskManager.InterruptionPoint($"{importParams.TicketsImported} of {tickets.Count} tickets successfully imported before break");
            _taskManager.Write($"Ticket #{ticket.Id}, Created {ticket.DateEntered}, Updated {ticket.LastUpdated}, Status {ticket.Status?.Name}, ClosedFlag {ticket.ClosedFlag}");
            // This must run before FillTicket. FillTicket keeps a TelrivanSkipAfterHours value
            // copied here in preference to the parameter.
            CopyIndexFields(ticket, originalTickets, altOriginalTickets);

            await FillTicket(ticket, importParams);

            await _slaService.SlaScoring(ticket);
        }


        // Runs after every ticket is filled, so it sees the built note, task, time and schedule
        // texts together with the CoreInfoEmbedding and IsDocumentVectorized values copied from
        // the indexed versions.
        _taskManager.Write($"Vectorizing Tickets, {tickets.Count} tickets.");
        await _ticketVectorizeService.VectorizeTickets(tickets);
        
        _taskManager.Write($"Adding history version revision to {tickets.Count} tickets.");
        // Alt-index tickets are usable as history sources because TicketIndexWithAltInfo is
        // assignable to TicketIndexWithHistory, as the ?? in CopyIndexFields relies on. Union
        // removes duplicates using the element type's equality.
        List<TicketIndexWithHistory> ticketsWithHistory = _ticketVersionService.AddHistoryToTickets(tickets, originalTickets.Union(altOriginalTickets).ToList());
        _taskManager.Write($"Adding\\Updating {ticketsWithHistory.Count} tickets with History to Azure Search Index.");
        // The ids returned here are treated as newly added and are the only ones re-checked below.
        List<string> newTicketIds = await _azureIndexConnector.AddOrUpdateTickets(ticketsWithHistory, importParams.CancellationToken);


        // Alt metadata is written as a separate update, and only when the alt index was requested
        // and at least one alt ticket was found.
        if (importParams.UseAltIndex && altOriginalTickets.Any())
        {
            _taskManager.Write($"Adding\\Updating {altOriginalTickets.Count} tickets Metadata to Azure Search Index from Alternative Index.");
            List<TicketAltInfo>? altInfo = altOriginalTickets.ToList(EsMapper.ToTicketAltInfo);
            await _azureIndexConnector.AddOrUpdateTickets(altInfo, importParams.CancellationToken);
        }


        // Verification pass: wait, check each new id, rewrite a missing ticket once, wait again,
        // and log an error if it is still absent. It does not throw, so the import still reports
        // success.
        if (newTicketIds.Count > 0)
        {
            _taskManager.Write("Making sure " + String.Join(", ", newTicketIds.Order()) + " tickets added correctly to Azure Index.");

            // need to wait because azure returns 200 but doesn't update index
            await Task.Delay(AzureSearchRequiredDelay, importParams.CancellationToken);

            foreach (string id in newTicketIds)
            {
                if (!await _azureIndexConnector.TicketExists(id, importParams.CancellationToken))
                {
                    _taskManager.WriteWarning("Ticket " + id + " wasn't added, trying again");
                    var ticket = ticketsWithHistory.FirstOrDefault(t => t.Id == id);
                    await _azureIndexConnector.AddOrUpdateTickets(new List<TicketIndexWithHistory> { ticket }, importParams.CancellationToken);
                    await Task.Delay(AzureSearchRequiredDelay, importParams.CancellationToken);
                    if (await _azureIndexConnector.TicketExists(id, importParams.CancellationToken))
                    {
                        _taskManager.Write("Ticket " + id + " successfully added by the second attempt.");
                    }
                    else
                    {
                        _taskManager.WriteError("Ticket " + id + " can't be added to Azure Index: " + JsonConvert.SerializeObject(ticket));
                    }
                }
            }
        }

        // The SOC intake step runs only for date-paged runs on the Primary queue that are not
        // open-ticket resyncs. Imports by id and resync runs never reach it.
        if (importParams.SendBusMessage)
        {
            _taskManager.Write($"Sending Azure Bus messages ({tickets.Count})");
            await SendBusMessages(tickets, importParams);

            if (importParams.TicketIds == null && importParams.Queue == QueueType.Primary && !importParams.ReSyncOpenTickets)
            {
                await _socEmailTicketIntake.SendMessagesAsync(tickets, importParams.CancellationToken);
            }
        }
        else
        {
            _taskManager.Write("Skip sending Azure Bus Message");
        }

        return new ImportTicketResult
        {
            Tickets = tickets
        };
    }

    /// <summary>
    /// Takes the indexed version's values for fields ConnectWise does not supply. The history
    /// version wins over the alt-index one. When neither exists, as for a first import, the ticket
    /// keeps its own values. A null SkillScores becomes an empty array.
    /// </summary>
    private void CopyIndexFields(TicketIndex ticket, List<TicketIndexWithHistory> originalTickets, List<TicketIndexWithAltInfo> altOriginalTickets)
    {

        TicketIndexWithHistory? originalTicket = originalTickets.FirstOrDefault(o => o.Id == ticket.Id) ?? altOriginalTickets.FirstOrDefault(o => o.Id == ticket.Id);
        if (originalTicket == null) return;

        _taskManager.Write("Copy Fields that CW doesn't have and only Azure Index have (PlanTemplateName) for Ticket #" + ticket.Id + ".");
        ticket.PlanTemplateName = originalTicket.PlanTemplateName;
        ticket.TelrivanSkipAfterHours = originalTicket.TelrivanSkipAfterHours;
        ticket.CoreInfoEmbedding = originalTicket.CoreInfoEmbedding;
        ticket.IsDocumentVectorized = originalTicket.IsDocumentVectorized;
        ticket.SkillScores = originalTicket.SkillScores ?? new SkillScoreIndex[] { };
    }
    /// <summary>
    /// Candidates are tickets whose status is not exactly "Closed" and whose ParentTicketId is
    /// above 0; a null parent id compares false and is skipped. The candidates are copied to a
    /// separate list so removing from tickets does not disturb this loop. Each parent's status is
    /// read one at a time.
    /// </summary>
    private async Task CloseTicketIfParentIsClosed(List<TicketIndex> tickets, bool closeChildTickets)
    {
        if (!closeChildTickets) return;

        var childTickets = tickets
            .Where(t => t.Status?.Name != "Closed" && t.ParentTicketId > 0)
            .ToList();

        foreach (TicketIndex ticket in childTickets)
        {
            try
            {
                // The null-forgiving access is covered by the ParentTicketId > 0 filter above,
                // which excludes nulls.
                var parentStatus = _connectWiseController.GetTicketStatus(ticket.ParentTicketId!.Value);
                // The comparison is exact and case-sensitive, so a parent in any other status
                // leaves the child in the batch.
                if (parentStatus?.Name != "Closed") continue;

                _taskManager.WriteWarning($"Closing Child Ticket {ticket.Id} because Parent Ticket {ticket.ParentTicketId} is closed");
                // The status change happens in ConnectWise before the ticket is dropped. The
                // dropped ticket is not indexed or messaged in this run.
                await _connectWiseController.UpdateTicketStatus(Convert.ToInt32(ticket.Id), "Closed");
                // Single throws if the id appears more than once in the batch. The catch then
                // logs, and the ticket stays in the list although its ConnectWise status was
                // already changed.
                tickets.Remove(tickets.Single(t => t.Id == ticket.Id));
            }
            catch (Exception)
            {
                _taskManager.WriteError($"Can't close Child Ticket {ticket?.Id} if Parent Ticket {ticket?.ParentTicketId} is closed");
            }
        }
    }

    /// <summary>
    /// Fetches, one request per id, only those batch ids that have no indexed history version. Ids
    /// absent from the alt index are skipped. Example: batch 5, 6 and 7 with history for 5 leads to
    /// alt lookups for 6 and 7 only. Without useAltIndex it returns an empty list and makes no
    /// requests.
    /// </summary>
    public async Task<List<TicketIndexWithAltInfo>> GetAltOriginalTickets(List<TicketIndex> tickets,
        List<TicketIndexWithHistory> originalTickets, bool useAltIndex, CancellationToken cancellationToken)
    {
        var altOriginalTickets = new List<TicketIndexWithAltInfo>();
        if (!useAltIndex) return altOriginalTickets;

        var missingTicketIds = tickets.Select(t => t.Id)
            .Except(originalTickets.Select(t => t.Id))
            .ToArray();

        _taskManager.Write($"Getting Tickets from Alternative Index for {missingTicketIds.Length} Tickets");

        foreach (string id in missingTicketIds)
        {
            var altTicket = await _azureIndexConnector.GetAltTicket<TicketIndexWithAltInfo>(id, cancellationToken);
            if (altTicket != null)
                altOriginalTickets.Add(altTicket);
        }

        return altOriginalTickets;
    }

    /// <summary>
    /// The three counts are awaited one after another, not in parallel.
    /// </summary>
    public async Task<ImportTicketProgress> GetImportTicketProgress(CancellationToken cancellationToken)
    {
        return new ImportTicketProgress
        {
            AzureIndexCount = await _azureIndexConnector.GetAzureIndexTicketsCount(cancellationToken),
            AzureIndexLastUpdateDate = await _azureIndexConnector.TryGetLastIndexedTicketLastUpdatedUtcAsync(cancellationToken),
            ConnectWiseCount = await GetConnectWiseTicketsCount(cancellationToken)
        };
    }

    /// <summary>
    /// Example: one entry for ticket 42 yields the header, a blank line, " - Ticket #42:", the
    /// stored message lines, and the Audit Log footer. With no entries the result is an empty
    /// string.
    /// </summary>
    public string GetTicketErrors()
    {
        var ticketErrorList = _ticketErrors.Select(t => $" - Ticket #{t.Key}:\r\n{t.Value}").ToList();
        return !ticketErrorList.Any() ? string.Empty : "One or more tickets had minor issues:\r\n\r\n" + string.Join("\r\n\r\n", ticketErrorList) + "\r\n\r\nSee Audit Log for the details.";
    }

    /// <summary>
    /// Issues one ConnectWise request per id and keeps order. Any exception for an id, including
    /// the duplicate case, is logged and that id is skipped, so the result can be shorter than
    /// TicketIds. The interruption call dereferences TopTask, so TopTask must be set on this path.
    /// </summary>
    private async Task<List<TicketIndex>> GetTicketsByIds(ImportTicketsParameters importTicketsParameters)
    {
        ArgumentNullException.ThrowIfNull(importTicketsParameters.TicketIds);

        var allTicketsIndex = new List<TicketIndex>();
        _taskManager.Write($"Getting {importTicketsParameters.TicketIds.Count} tickets from ConnectWise Api...");

        foreach (string ticketId in importTicketsParameters.TicketIds)
        {
            try
            {
                _taskManager.InterruptionPoint(importTicketsParameters.TopTask.Guid, $"Getting Ticket from Connect Wise was stopped on {allTicketsIndex.Count} of {importTicketsParameters.TicketIds.Count}");
                var tickets = await _apiService.GetClient().GetServiceTicketsCalculateSlaAsync(
                    conditions: "Id = " + ticketId,
                    clientId: _apiService.GetClientId()
                );

                switch (tickets.Count)
                {
                    // No match means the ticket is gone from ConnectWise, so it is also deleted
                    // from the index and left out of the batch.
                    case 0:
                        _taskManager.WriteWarning("Ticket " + ticketId + " has already been removed from ConnectWise. Or merged with connect wise bug. Removing the Ticket from Azure Search.");
                        await _azureIndexConnector.RemoveTicket(ticketId, importTicketsParameters.CancellationToken);
                        break;
                    case 1:
                        allTicketsIndex.Add(tickets.Single().ToTicketIndex());
                        break;
                    default:
                        throw new InvalidOperationException("2 or more tickets in result " + string.Join<int>(',', tickets.Select(t => t.Id)));
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, "Unexpected Exception on Ticket " + ticketId + ", skipping it.");
            }
        }

        return allTicketsIndex;
    }

    /// <summary>
    /// Pages through tickets updated after LastUpdatedDate, as well as tickets with no LastUpdated
    /// or one over 100 years old. It keeps fetching only while a full page ends on a ticket whose
    /// LastUpdated equals LastUpdatedDate.
    /// </summary>
    private async Task<List<TicketIndex>> GetTicketsWithDifferentLastUpdateDate(ImportTicketsParameters importTicketsParameters)
    {
        ArgumentNullException.ThrowIfNull(importTicketsParameters.LastUpdatedDate);
        ArgumentNullException.ThrowIfNull(importTicketsParameters.TicketsPageSize);

        string stopDateFilter = string.Empty;
        if (importTicketsParameters.SyncTicketsStopDate.HasValue)
        {
            // The "u" format writes a universal sortable date such as 2020-01-02 03:04:05Z, which
            // is inside the brackets of the condition string.
            stopDateFilter = $" and _info/LastUpdated < [{importTicketsParameters.SyncTicketsStopDate:u}]";
        }

        var allTicketsIndex = new List<TicketIndex>();
        int currentPage = 1;
        // A resync limits the query to tickets that ConnectWise marks as not closed.
        string reSyncCondition = importTicketsParameters.ReSyncOpenTickets ? " and ClosedFlag = False" : "";
        // Computed once from local DateTime.Now, so every page of this run uses the same cut-off.
        var emptyFilter = $"_info/LastUpdated = null or _info/LastUpdated < [{DateTime.Now.AddYears(-100):u}]";

        _taskManager.Write($"[{nameof(GetTicketsWithDifferentLastUpdateDate)}] Starting ticket retrieval with LastUpdatedDate: {importTicketsParameters.LastUpdatedDate:u}, PageSize: {importTicketsParameters.TicketsPageSize}");

        while (true)
        {
            _taskManager.Write($"[{nameof(GetTicketsWithDifferentLastUpdateDate)}] Fetching page {currentPage} of tickets...");
            int attemptNumber = 0;
             // Each page request goes through the retry helper. The attempt counter lives outside
             // the lambda so later attempts can be logged, and it is reset for each page.
             var tickets = (await Utils.RepeatingRunAttemptsAsync(MaxAttempts, RetryDelay, async () =>
             {
                 attemptNumber++;
                 if (attemptNumber > 1)
                     _taskManager.Write($"[{nameof(GetTicketsWithDifferentLastUpdateDate)}] Attempt {attemptNumber} of {MaxAttempts} for page {currentPage}");
                 return await _apiService.GetClient().GetServiceTicketsCalculateSlaAsync(
                  $"(_info/LastUpdated > [{importTicketsParameters.LastUpdatedDate:u}] or {emptyFilter})" + stopDateFilter + reSyncCondition,
                  "",
                  "",
                  "_info/LastUpdated",
                  "",
                  currentPage,
                  importTicketsParameters.TicketsPageSize,
                  null,
                  _apiService.GetClientId(),
                  importTicketsParameters.CancellationToken);
             }, true)).ToList(EsMapper.ToTicketIndex);
            allTicketsIndex.AddRange(tickets);
            _taskManager.Write($"[{nameof(GetTicketsWithDifferentLastUpdateDate)}] Page {currentPage} processed: {tickets.Count} tickets retrieved. Total accumulated: {allTicketsIndex.Count} tickets");

            // A short page ends the loop. Example: page size 100 and 37 tickets on page 3 returns
            // everything gathered so far.
            if (tickets.Count < importTicketsParameters.TicketsPageSize)
            {
                _taskManager.Write($"[{nameof(GetTicketsWithDifferentLastUpdateDate)}] Completed retrieval: Last page had {tickets.Count} tickets (less than page size {importTicketsParameters.TicketsPageSize}). Total tickets retrieved: {allTicketsIndex.Count}");
                return allTicketsIndex;
            }

            // On a full page the loop continues only when the last ticket's LastUpdated equals the
            // parameter date. Example: page size 100, 100 tickets, last one updated one second
            // later than LastUpdatedDate, so retrieval stops after this page.
            DateTimeOffset lastTicketUpdateOffset = tickets.Last().LastUpdated.ToDateTime();
            if (lastTicketUpdateOffset != importTicketsParameters.LastUpdatedDate)
            {
                _taskManager.Write($"[{nameof(GetTicketsWithDifferentLastUpdateDate)}] Completed retrieval: Last ticket's LastUpdated date ({tickets.Last().LastUpdated.ToDateTime():u}) differs from parameter date ({importTicketsParameters.LastUpdatedDate:u}). Total tickets retrieved: {allTicketsIndex.Count}");
                return allTicketsIndex;
            }

            currentPage++;
        }
    }

    /// <summary>
    /// Runs the fill steps in a fixed order. FillNotes must precede FillTimes because notes set
    /// Resolution and times append to it. Each step records its own ConnectWise request failures
    /// and returns, so what reaches the catch here is mostly a bad id, cancellation, or a failure
    /// after the requests. That is logged and rethrown, which stops the whole ImportTickets batch.
    /// </summary>
    private async Task FillTicket(TicketIndex ticket, ImportTicketsParameters importTicketsParameters)
    {
        try
        {
            // An empty NumberFormatInfo parses the id with invariant-style number rules regardless
            // of the current culture; a non-numeric id throws here.
            var ticketId = Convert.ToInt32(ticket.Id, new NumberFormatInfo());

            _taskManager.Write("FillNotes, Ticket #" + ticket.Id);
            await FillNotes(ticketId, ticket, importTicketsParameters);

            _taskManager.Write("FillTasks, Ticket #" + ticket.Id);
            await FillTasks(ticketId, ticket, importTicketsParameters);

            _taskManager.Write("FillTimes, Ticket #" + ticket.Id);
            await FillTimes(ticketId, ticket, importTicketsParameters);

            _taskManager.Write("FillSchedules, Ticket #" + ticket.Id);
            await FillSchedules(ticketId, ticket, importTicketsParameters);

            _taskManager.Write("FillMergedChildsTicketIds, Ticket #" + ticket.Id);
            await FillMergedChildsTicketIds(ticketId, ticket, importTicketsParameters);

            _taskManager.Write($"TelrivanSkipAfterHours, Ticket #{ticket.Id} = {ticket.TelrivanSkipAfterHours}. ({importTicketsParameters.SkipAfterHours})");
            // Keeps a non-null value copied by CopyIndexFields and uses the parameter only when
            // that value is null.
            ticket.TelrivanSkipAfterHours ??= importTicketsParameters.SkipAfterHours;
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "Can't import ticket " + ticket.Id + ", please fix it in connect wise and try again.");
            throw;
        }
    }

    /// <summary>
    /// Reads up to MaxPageSize notes and splits them into three disjoint groups. On a failed
    /// request the error is recorded and the note fields, Resolution and texts are left untouched.
    /// </summary>
    private async Task FillNotes(int ticketId, TicketIndex ticket, ImportTicketsParameters importTicketsParameters)
    {
        importTicketsParameters.CancellationToken.ThrowIfCancellationRequested();

        ICollection<ServiceNote> notes;
        try
        {
            notes = await _apiService.GetClient().GetServiceTicketsByParentIdNotesAsync(
                id: ticketId,
                conditions: $"ticketId = {ticketId}",
                orderBy: ""
                , childConditions: "",
                customFieldConditions: "",
                fields: "",
                page: 1,
                pageSize: MaxPageSize,
                pageId: null,
                clientId: _apiService.GetClientId(),
                cancellationToken: importTicketsParameters.CancellationToken);
        }
        catch (Exception e)
        {
            AddTicketError(ticketId, "Notes and Resolution", e);
            return;
        }

        // Internal: InternalFlag is true and InternalAnalysisFlag is missing or false. Example:
        // InternalFlag true with InternalAnalysisFlag true goes to plan notes, not here.
        var internalNotes = notes
                   .Where(n => n.InternalFlag.HasValue == true &&
                               n.InternalFlag.Value == true &&
                               (!n.InternalAnalysisFlag.HasValue ||
                                n.InternalAnalysisFlag.Value == false))
                   .ToArray();

        // Plan: InternalAnalysisFlag is true, whatever InternalFlag says.
        var planNotes = notes
            .Where(n => n.InternalAnalysisFlag.HasValue &&
                        n.InternalAnalysisFlag.Value == true)
            .ToArray();

        // Public: everything in neither group above, including notes whose InternalFlag is missing
        // or false. Contains works here because the arrays hold the same items taken from notes.
        var publicNotes = notes
           .Where(n => !internalNotes.Contains(n) &&
                       !planNotes.Contains(n))
           .ToArray();

        ticket.InternalNotes = internalNotes.ToArray(EsMapper.ToServiceNoteIndex);
        ticket.PlanNotes = planNotes.ToArray(EsMapper.ToServiceNoteIndex);
        ticket.PublicNotes = publicNotes.ToArray(EsMapper.ToServiceNoteIndex);

        // Takes only the first resolution-flagged note; with none, Resolution becomes an empty
        // string, which FillTimes may later append to.
        ticket.Resolution = notes.FirstOrDefault(n => n.ResolutionFlag == true)?.Text ?? "";

        ticket.InternalNotesText = GetNotesText(ticket.InternalNotes);
        ticket.PlanNotesText = GetNotesText(ticket.PlanNotes);
        ticket.PublicNotesText = GetNotesText(ticket.PublicNotes);

    }

    private async Task FillTasks(int ticketId, TicketIndex ticket, ImportTicketsParameters importTicketsParameters)
    {
        importTicketsParameters.CancellationToken.ThrowIfCancellationRequested();

        ICollection<ServiceTask> serviceTasks;
        try
        {
            serviceTasks = await _apiService.GetClient().GetServiceTicketsByParentIdTasksAsync(
                id: ticketId,
                conditions: $"ticketId = {ticketId}",
                orderBy: ""
                , childConditions: "",
                customFieldConditions: "",
                fields: "",
                page: 1,
                pageSize: MaxPageSize,
                pageId: null,
                clientId: _apiService.GetClientId(),
                cancellationToken: importTicketsParameters.CancellationToken);
        }
        catch (Exception e)
        {
            AddTicketError(ticketId, "Tasks", e);
            return;
        }

        ticket.Tasks = serviceTasks.ToArray(EsMapper.ToTaskIndex);

        // Each task becomes "Summary", a line break, then "Notes; Resolution". Tasks are separated
        // by a blank line, and null values render as empty text.
        ticket.TasksText = string.Join("\r\n\r\n", ticket.Tasks.Select(n => $"{n.Summary}\r\n{n.Notes}; {n.Resolution}").ToArray());
    }

    /// <summary>
    /// Lists tickets whose merged parent is this ticket and stores their ids as strings. On failure
    /// the error is recorded and MergedChildTicketsIds is left as it was.
    /// </summary>
    private async Task FillMergedChildsTicketIds(int ticketId, TicketIndex ticket, ImportTicketsParameters importTicketsParameters)
    {
        importTicketsParameters.CancellationToken.ThrowIfCancellationRequested();

        try
        {
            List<string> mergedChildTickets = (await _apiService.GetClient().GetServiceTicketsAsync(
                conditions: $"mergedParentTicket/id = {ticketId}",
                orderBy: "",
                childConditions: "",
                customFieldConditions: "",
                fields: "",
                page: 1,
                pageSize: MaxPageSize,
                pageId: null,
                clientId: _apiService.GetClientId(),
                cancellationToken: importTicketsParameters.CancellationToken)).Select(mc => mc.Id.ToString()).ToList();

            ticket.MergedChildTicketsIds = mergedChildTickets;
        }
        catch (Exception e)
        {
            AddTicketError(ticketId, "MergedChildTickets", e);
        }

    }

    /// <summary>
    /// Uses two requests. The per-ticket references give the set of ids, and the full time entries
    /// are then fetched by ticket and kept only when their id is in that set. With no references,
    /// nothing is changed and the second request is skipped.
    /// </summary>
    private async Task FillTimes(int ticketId, TicketIndex ticket, ImportTicketsParameters importTicketsParameters)
    {
        importTicketsParameters.CancellationToken.ThrowIfCancellationRequested();

        ICollection<TimeEntryReference> timeRefs;
        try
        {
            timeRefs = await _apiService.GetClient().GetServiceTicketsByParentIdTimeentriesAsync(
                id: ticketId,
                conditions: "",
                orderBy: "",
                childConditions: "",
                customFieldConditions: "",
                fields: "",
                page: 1,
                pageSize: MaxPageSize,
                pageId: null,
                clientId: _apiService.GetClientId(),
                cancellationToken: importTicketsParameters.CancellationToken);
        }
        catch (Exception e)
        {
            AddTicketError(ticketId, "Times", e);
            return;
        }

        if (!timeRefs.Any()) return;

        ICollection<TimeEntry> timeEntries;
        try
        {
            timeEntries = await _apiService.GetClient().GetTimeEntriesAsync(
                conditions: $"ticket/id = {ticketId}",
                orderBy: "",
                childConditions: "",
                customFieldConditions: "",
                page: 1,
                pageSize: MaxPageSize,
                pageId: null,
                clientId: _apiService.GetClientId(),
                cancellationToken: importTicketsParameters.CancellationToken);
        }
        catch (Exception e)
        {
            AddTicketError(ticketId, "Time Details", e);
            return;
        }

        // Each entry is matched against all references, so the cost grows with entries times
        // references, bounded by MaxPageSize each.
        TimeEntry[] serviceTimeEntries = timeEntries
            .Where(t => timeRefs.Any(tr => tr.Id == t.Id))
            .ToArray();

        ticket.Times = serviceTimeEntries.ToArray(EsMapper.ToTimeEntryIndex);
        // Appends the notes of the first flagged time entry directly, with no separator. Example:
        // "Fixed." and "Rebooted" give "Fixed.Rebooted". Without a flagged entry, null is
        // appended, which adds nothing.
        ticket.Resolution += ticket.Times.FirstOrDefault(t => t.AddToResolutionFlag.GetValueOrDefault())?.Notes;

        ticket.TimesText = string.Join("\r\n\r\n", ticket.Times.Select(n => n.Notes ?? "").ToArray());
        ticket.TimesInternalText = string.Join("\r\n\r\n", ticket.Times.Select(n => n.InternalNotes ?? "").ToArray());
    }

    /// <summary>
    /// Same two-step pattern as FillTimes: references for the ticket first, then full schedule
    /// entries by objectId, filtered to the referenced ids. The texts use each entry's Name.
    /// </summary>
    private async Task FillSchedules(int ticketId, TicketIndex ticket, ImportTicketsParameters importTicketsParameters)
    {
        importTicketsParameters.CancellationToken.ThrowIfCancellationRequested();

        ICollection<ScheduleEntryReference> scheduleRefs;
        try
        {
            scheduleRefs = await _apiService.GetClient().GetServiceTicketsByParentIdScheduleentriesAsync(
                id: ticketId,
                conditions: "",
                orderBy: "",
                childConditions: "",
                customFieldConditions: "",
                fields: "",
                page: 1,
                pageSize: MaxPageSize,
                pageId: null,
                clientId: _apiService.GetClientId(),
                cancellationToken: importTicketsParameters.CancellationToken);
        }
        catch (Exception e)
        {
            AddTicketError(ticketId, "Schedules", e);
            return;
        }

        if (!scheduleRefs.Any()) return;

        ICollection<ScheduleEntry> scheduleEntries;
        try
        {
            scheduleEntries = await _apiService.GetClient().GetScheduleEntriesAsync(
                conditions: $"objectId = {ticketId}",
                orderBy: "",
                childConditions: "",
                customFieldConditions: "",
                page: 1,
                pageSize: MaxPageSize,
                pageId: null,
                clientId: _apiService.GetClientId(),
                cancellationToken: importTicketsParameters.CancellationToken);
        }
        catch (Exception e)
        {
            AddTicketError(ticketId, "Schedule Details", e);
            return;
        }

        ScheduleEntry[] serviceScheduleEntries = scheduleEntries
            .Where(s => scheduleRefs.Any(sr => sr.Id == s.Id))
            .ToArray();

        ticket.Schedules = serviceScheduleEntries.ToArray(EsMapper.ToScheduleEntryIndex);
        ticket.SchedulesText = string.Join("\r\n\r\n", ticket.Schedules.Select(n => n.Name ?? "").ToArray());
    }

    /// <summary>
    /// Counts all tickets with no conditions; the value is read from the generated Count1 property.
    /// </summary>
    private async Task<int> GetConnectWiseTicketsCount(CancellationToken cancellationToken)
    {
        var serviceCountResult = await _apiService.GetClient().GetServiceTicketsCountAsync(
            conditions: "",
            orderBy: "",
            childConditions: "",
            customFieldConditions: "",
            page: null,
            pageSize: null,
            pageId: null,
            clientId: _apiService.GetClientId(),
            cancellationToken: cancellationToken);
        return serviceCountResult.Count1;
    }

    /// <summary>
    /// Logs the full exception, then stores a short form: the section name plus the message cut by
    /// AutoEllipses(60). A second failure for the same ticket is appended on a new line, for
    /// example "Tasks can't be loaded (…)" below "Times can't be loaded (…)".
    /// </summary>
    private void AddTicketError(int ticketId, string type, Exception e)
    {
        _taskManager.WriteError(e, $"Unexpected ConnectWise error on loading {type} for ticket {ticketId}");
        string eMessage = " can't be loaded (" + e.Message?.AutoEllipses(60) + ")";
        string ticketErrors = type + eMessage;

        if (_ticketErrors.ContainsKey(ticketId))
        {
            _ticketErrors[ticketId] += "\r\n" + ticketErrors;
        }
        else
        {
            _ticketErrors.Add(ticketId, ticketErrors);
        }
    }

    /// <summary>
    /// Sends one message per ticket in a single call, with the ticket id as both key and data. A
    /// failure is logged with all ids and rethrown, after the index has already been updated.
    /// </summary>
    private async Task SendBusMessages(
    IReadOnlyCollection<TicketIndex> tickets,
    ImportTicketsParameters importTicketsParameters)
    {
        var messages = tickets
            .Select(t => new TicketBusMessage
            {
                TicketId = t.Id,
                MessageData = t.Id,
                DelayMinutes = t.CreatedLessThanXMinutesAgo(7) ? 7 : null // TemporaryAzureDelayHack
            })
            .ToArray();

        try
        {
            await _azureBusConnector.SendMessages(
                importTicketsParameters.Queue,
                messages,
                importTicketsParameters.CancellationToken);
        }
        catch (Exception e)
        {
            _taskManager.WriteError(
                e,
                "Can't send Azure Service Bus message to queue for ticket " + String.Join(", ", tickets.Select(t => t.Id)) + ", please fix ticket in connect wise or your service bus and try again.");
            throw;
        }
    }

    /// <summary>
    /// Joins note texts with a blank line between them; a null text counts as empty, so an empty
    /// input gives an empty string.
    /// </summary>
    internal static string GetNotesText(IEnumerable<ServiceNoteIndex> noteIndexes)
    {
        return string.Join("\r\n\r\n", noteIndexes.Select(n => n.Text ?? "").ToArray());
    }
}
