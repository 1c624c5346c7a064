using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

/// <summary>
/// Enforces Azure AI Search's limit on complex-collection elements per document.
/// Azure's hard cap is 3000 elements summed over ALL complex collections of a document. When exceeded,
/// the entire document is rejected. This limiter trims complex-collection elements from a ticket until
/// the total is within the configured safety target, so indexing does not fail.
/// Trim order: the largest collection is trimmed first, one element at a time. Note and time entry,
/// task and schedule collections lose items from the end of the list; history loses its oldest
/// entries. The *Text aggregated fields and the embedding are NOT touched.
/// </summary>
public static class TicketIndexCollectionLimiter
{
    // Azure's hard limit is 3000; we keep a safety margin.
    private const int MaxComplexCollectionElements = 2800;

    /// <summary>
    /// Trims complex-collection elements in place until the total is within the safety target.
    /// No-op if the ticket is below the limit.
    /// </summary>
    public static void EnforceComplexCollectionLimit(TicketIndex ticket, ITaskManager? taskManager)
    {
        // A null ticket is left untouched and logs nothing.
        if (ticket is null)
        {
            return;
        }

        var buckets = new List<CollectionBucket>();

        // Each bucket works on a copy; the ticket's arrays change only when WriteBack runs, and a
        // null array comes back as an empty one.
        void AddBucket<T>(string name, T[]? items, Action<T[]> writeBack)
        {
            var list = items != null ? new List<T>(items) : new List<T>();
            buckets.Add(new CollectionBucket(name, () => list.Count, () => list.RemoveAt(list.Count - 1), () => writeBack(list.ToArray())));
        }

        AddBucket("InternalNotes", ticket.InternalNotes, value => ticket.InternalNotes = value);
        AddBucket("PlanNotes", ticket.PlanNotes, value => ticket.PlanNotes = value);
        AddBucket("PublicNotes", ticket.PublicNotes, value => ticket.PublicNotes = value);
        AddBucket("Times", ticket.Times, value => ticket.Times = value);
        AddBucket("Tasks", ticket.Tasks, value => ticket.Tasks = value);
        AddBucket("Schedules", ticket.Schedules, value => ticket.Schedules = value);

        // History is trimmed on its list directly, and a null history is written back as an empty
        // list.
        if (ticket is TicketIndexWithHistory withHistory)
        {
            var history = withHistory.History ?? [];

            buckets.Add(new CollectionBucket("History", () => history.Count,
                () => history.RemoveAt(0), () => withHistory.History = history));
        }

        int totalElements = buckets.Sum(bucket => bucket.Count());
        if (totalElements <= MaxComplexCollectionElements)
        {
            return;
        }

        int remaining = totalElements;
        var removedByField = new Dictionary<string, int>();

        // Each pass removes one element from whichever collection is currently largest, so sizes
        // even out; for example 2000 notes and 900 times drop to 1900 and 900.
        for (; remaining > MaxComplexCollectionElements; remaining--)
        {
            var largest = buckets.OrderByDescending(bucket => bucket.Count()).First();
            // When the largest bucket is empty, nothing is left to remove and the loop stops
            // early.
            if (largest.Count() == 0)
            {
                break;
            }

            largest.RemoveLast();
            removedByField[largest.Name] = removedByField.TryGetValue(largest.Name, out var existing) ? existing + 1 : 1;
        }

        // Every bucket is written back, including untrimmed ones, so null arrays become empty
        // arrays on trimmed tickets.
        foreach (var bucket in buckets)
        {
            bucket.WriteBack();
        }

        taskManager?.WriteWarning(
            $"Ticket {ticket.Id}: complex-collection elements ({totalElements}) exceeded the Azure Search " +
            $"limit of 3000; trimmed {totalElements - remaining} element(s) down to {remaining} (target {MaxComplexCollectionElements}). " +
            $"Removed: {string.Join(", ", removedByField.Select(kvp => $"{kvp.Key}={kvp.Value}"))}. " +
            "Aggregated *Text fields and the embedding are unaffected.");
    }

    // View of one complex collection carrying its own read/mutate/write-back hooks.
    private sealed class CollectionBucket(string name, Func<int> count, Action removeLast, Action writeBack)
    {
        public string Name { get; } = name;

        public Func<int> Count { get; } = count;

        public Action RemoveLast { get; } = removeLast;

        public Action WriteBack { get; } = writeBack;
    }
}
