/*
 * Keeps one shared AzureIoTHubItem per connection string in a process-wide singleton, creating
 * each item on first lookup through the indexer and returning that same item afterwards.
 */
using System;
using System.Collections.Concurrent;

#nullable enable

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

public class AzureIoTHub : Common.Singleton<AzureIoTHub>
{
    private readonly ConcurrentDictionary<string, AzureIoTHubItem> _items = new();

    public AzureIoTHubItem this[string connectionString]
    {
        get
        {
            // A null or empty key is rejected before the dictionary is touched.
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException();

            return _items.GetOrAdd(connectionString, (key) => new AzureIoTHubItem(connectionString));
        }
    }
}
