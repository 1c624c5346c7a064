using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using global::Azure.Messaging.EventHubs.Consumer;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

/// <summary>
/// Reads an IoT hub's built-in (Event Hub-compatible) endpoint with the hub's own shared access policy. The first
/// connection goes to the hub's host, which answers with an AMQP link redirect naming the Event Hubs namespace and
/// hub behind it; that address is kept (per hub, for the process) and later clients connect to it directly.
/// </summary>
public class IoTHubEventHubConsumer
{
    /// <summary>An IoT hub's built-in endpoint has four partitions unless it was created with another count.</summary>
    public const int DefaultPartitionCount = 4;

    private const string ConsumerGroup = EventHubConsumerClient.DefaultConsumerGroupName;

    private static readonly ConcurrentDictionary<string, (string Namespace, string EventHub)> Redirects =
        new(StringComparer.OrdinalIgnoreCase);

    // amqps://<namespace>.servicebus.windows.net:5671/<event hub name>/...
    private static readonly Regex RedirectAddress = new(@"amqps://(?<host>[^:/\s'""]+)(:\d+)?/(?<hub>[^/\s'""?]+)",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private readonly string _keyName;
    private readonly string _key;
    private readonly int _partitionCount;

    public IoTHubEventHubConsumer(string hostName, string keyName, string key, int? partitionCount)
    {
        HostName = hostName;
        _keyName = keyName;
        _key = key;
        _partitionCount = partitionCount > 0 ? partitionCount.Value : DefaultPartitionCount;
    }

    public string HostName { get; }

    /// <summary>True once a redirect told where the hub's events are, so partitions can be asked for.</summary>
    public bool HasCachedNamespace => Redirects.ContainsKey(HostName);

    public EventHubConsumerClient CreateClient()
    {
        string connectionString = Redirects.TryGetValue(HostName, out var target)
            ? $"Endpoint=sb://{target.Namespace}/;SharedAccessKeyName={_keyName};SharedAccessKey={_key};EntityPath={target.EventHub}"
            : $"Endpoint=sb://{HostName}/;SharedAccessKeyName={_keyName};SharedAccessKey={_key};EntityPath=messages/events";
        return new EventHubConsumerClient(ConsumerGroup, connectionString);
    }

    /// <summary>"0" to the configured count less one, for reads before the namespace is known.</summary>
    public string[] GetFallbackPartitionIds()
    {
        return Enumerable.Range(0, _partitionCount).Select(i => i.ToString()).ToArray();
    }

    /// <summary>
    /// Keeps the Event Hubs namespace and hub that a redirect names and returns the namespace host; null when the
    /// exception names none.
    /// </summary>
    public string TryCacheRedirect(Exception exception)
    {
        for (var current = exception; current != null; current = current.InnerException)
        {
            var match = RedirectAddress.Match(current.Message ?? string.Empty);
            if (match.Success)
            {
                Redirects[HostName] = (match.Groups["host"].Value, match.Groups["hub"].Value);
                return match.Groups["host"].Value;
            }
        }
        return null;
    }

    public static bool IsRedirectException(Exception exception)
    {
        return Messages(exception).Any(m => m.Contains("amqp:link:redirect", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A read of a partition the hub does not have (a fallback count larger than the hub's).</summary>
    public static bool IsInvalidPartitionException(Exception exception)
    {
        for (var current = exception; current != null; current = current.InnerException)
        {
            if (current is ArgumentOutOfRangeException)
                return true;
        }
        return Messages(exception).Any(m => m.Contains("partition", StringComparison.OrdinalIgnoreCase)
            && (m.Contains("invalid", StringComparison.OrdinalIgnoreCase) || m.Contains("should be between", StringComparison.OrdinalIgnoreCase)));
    }

    private static IEnumerable<string> Messages(Exception exception)
    {
        for (var current = exception; current != null; current = current.InnerException)
            yield return current.Message ?? string.Empty;
    }
}
