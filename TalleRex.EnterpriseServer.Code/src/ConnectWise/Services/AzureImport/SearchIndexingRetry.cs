using System.Collections.Concurrent;
using System.Reflection;

using Azure;
using Azure.Search.Documents.Indexes;
using Azure.Search.Documents.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

/// <summary>
/// Per-document indexing for the Azure AI Search index: documents the index reports back with a
/// retriable status are re-sent, up to a bounded number of retries.
/// </summary>
internal static class SearchIndexingRetry
{
    // Per-document statuses that are worth re-sending.
    internal static readonly IReadOnlyCollection<int> RetryableStatuses = [409, 422, 503];

    /// <summary>
    /// Key property per document type, found once by reflection and reused across calls and
    /// threads.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, PropertyInfo> KeyProperties = new();

    /// <summary>
    /// Indexes the batch and re-sends, with a delay, only the documents the search index reported
    /// back as retriable. Returns every document's most recent <see cref="IndexingResult"/> (matched
    /// by key, because a retry pass only re-reports the documents it re-sent), or <c>null</c> when
    /// the response carried no results.
    /// </summary>
    /// <param name="send">Issues one indexing call for the given documents.</param>
    public static async Task<IReadOnlyList<IndexingResult>> IndexAsync<T>(
        IReadOnlyList<T> documents, Func<IReadOnlyList<T>, Task<Response<IndexDocumentsResult>>> send,
        int maxRetries, Func<int, TimeSpan> delayBeforeRetry, Action<string> log, CancellationToken cancellationToken)
        where T : class
    {
        // Keyed by document key, so a retry pass overwrites the earlier failure result for the
        // same document.
        Dictionary<string, IndexingResult> final = new();
        IReadOnlyList<T> pending = documents;
        int attempt = 0;

        while (true)
        {
            var response = await send(pending);

            // A missing response or result list ends the whole call with null, even on a retry
            // pass, discarding results already gathered.
            var results = response?.Value?.Results;
            if (results == null)
            {
                return null;
            }

            var retry = new List<T>();
            foreach (IndexingResult result in results)
            {
                final[result.Key] = result;

                // Once attempt reaches maxRetries nothing is queued, so a maxRetries of 0 means a
                // single send with no retry.
                if (!result.Succeeded && attempt < maxRetries && RetryableStatuses.Contains(result.Status))
                {
                    // Only the documents of the current pass are searched, so a key reported twice
                    // or unknown to this pass is not re-sent.
                    T document = pending.FirstOrDefault(d => KeyOf(d) == result.Key);
                    if (document != null)
                    {
                        retry.Add(document);
                    }
                }
            }

            if (retry.Count == 0)
            {
                return final.Values.ToList();
            }

            // The delay is taken from the zero-based attempt: the first retry asks
            // delayBeforeRetry(0).
            TimeSpan delay = delayBeforeRetry(attempt);
            log($"Retrying {retry.Count} document(s) the search index asked to retry " +
                $"(statuses: {string.Join(", ", retry.Select(d => final[KeyOf(d)].Status).Distinct())}), " +
                $"retry {attempt + 1} of {maxRetries}, in {delay.TotalSeconds:0.#} s.");

            // Cancellation during the wait throws instead of returning the partial results.
            await Task.Delay(delay, cancellationToken);

            pending = retry;
            attempt++;
        }
    }

    /// <summary>The document's value in its <c>[SimpleField(IsKey = true)]</c> property.</summary>
    internal static string KeyOf<T>(T document) =>
        KeyProperties.GetOrAdd(typeof(T), type =>
            type.GetProperties().FirstOrDefault(p =>
                p.GetCustomAttribute<SimpleFieldAttribute>()?.IsKey ?? false)
            ?? type.GetProperty("Id")
            ?? throw new InvalidOperationException($"{type.Name} has no search key property.")).GetValue(document)?.ToString();
}
