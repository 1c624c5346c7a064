/*
 * Hands out one AzureIoTHubItem per connection string and caches them in a concurrent dictionary,
 * so the same string returns the same item. Every item is built from a WindowsAgentDataProvider
 * resolved from one service scope, which lives until Dispose.
 */
using System.Collections.Concurrent;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Common;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

public class AzureIoTHub : IDisposable
{
    private readonly IServiceScope _scope;
    private readonly ConcurrentDictionary<string, AzureIoTHubItem> _items = new();

    public AzureIoTHub(IServiceScopeFactory serviceScopeFactory)
    {
        _scope = serviceScopeFactory.CreateScope();
        // The scope's SecurityContext is initialized right after the scope is created, before any
        // item can resolve the data provider from that scope.
        _scope.ServiceProvider.GetService<SecurityContext>()!.Initialize(1, null, null, true, null);
    }

    public AzureIoTHubItem this[string connectionString]
    {
        get
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException();
            }

            // If several threads ask for a new string at once, GetOrAdd may run the factory more
            // than once, but only one item is stored and returned for that string.
            var azureIoTHubItem = _items.GetOrAdd(connectionString,
                key => new AzureIoTHubItem(_scope.ServiceProvider.GetService<WindowsAgentDataProvider>(), connectionString));
            return azureIoTHubItem;
        }
    }

    public void Dispose()
    {
        _scope.Dispose();
    }
}
