using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Consumer;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Telemetry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Telemetry
{
    /// <summary>
    /// The server side of live telemetry streaming: it reads the Event Hub behind every Azure IoT Hub
    /// that the Windows agents are configured to write their telemetry into, and forwards the events
    /// to the open telemetry streams.
    ///
    /// - No stream open -> no Event Hub reader runs.
    /// - The first stream opens a reader that starts at the END of each partition
    ///   (<see cref="EventPosition.Latest"/>), so nothing that already happened is read again.
    /// - Every 5 minutes the service reads the telemetry consumer group setting and the stored Azure
    ///   IoT Hub connection strings again and creates or drops readers to match.
    ///
    /// One reader per Event Hub, one read loop per partition. Every read passes a maximum wait, so a
    /// read also ends when the hub is silent.
    /// </summary>
    public sealed class TelemetryRelayService : BackgroundService
    {
        /// <summary>How long the relay keeps reading with no stream open before it stops.</summary>
        public static readonly TimeSpan IdleStop = TimeSpan.FromMinutes(1);

        /// <summary>How often the settings (and therefore the set of Event Hubs) are read again.</summary>
        public static readonly TimeSpan RefreshEvery = TimeSpan.FromMinutes(5);

        /// <summary>
        /// How soon the settings are read again after a refresh that could not read them (database down)
        /// or could not attach to a hub. A steady state keeps <see cref="RefreshEvery"/>.
        /// </summary>
        public static readonly TimeSpan RetryRefreshEvery = TimeSpan.FromSeconds(30);

        /// <summary>Maximum wait of a partition read, so a silent partition still yields regularly.</summary>
        private static readonly TimeSpan HeartbeatEvery = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Matches the key name and its value up to the next ';', '&amp;' or whitespace, so Redact
        /// keeps the name and masks only the value, e.g. "SharedAccessKey=abc;" becomes
        /// "SharedAccessKey=***;".
        /// </summary>
        private static readonly Regex SecretExpression = new Regex(
            @"(SharedAccessKey|SharedAccessSignature|sig)\s*=\s*[^;&\s]+",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Captures everything after HostName= up to the next ';', giving the label used in logs
        /// and status messages.
        /// </summary>
        private static readonly Regex HostExpression = new Regex(
            @"HostName\s*=\s*(?<host>[^;]+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private readonly ITelemetryRelay _relay;
        private readonly TelemetryEventRouter _router;
        private readonly IotHubEventHubResolver _resolver;
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILogger<TelemetryRelayService> _logger;

        /// <summary>
        /// Holds one Event Hub client together with the token source that stops all of its
        /// partition loops.
        /// </summary>
        private sealed class Reader
        {
            public Reader(EventHubConsumerClient client, CancellationTokenSource cts, string consumerGroup, string host)
            {
                Client = client;
                Cts = cts;
                ConsumerGroup = consumerGroup;
                Host = host;
            }

            public EventHubConsumerClient Client { get; }
            public CancellationTokenSource Cts { get; }

            /// <summary>Consumer group currently read, to tell when the setting changes.</summary>
            public string ConsumerGroup { get; }

            /// <summary>IoT Hub host name, for logging.</summary>
            public string Host { get; }
        }

        /// <summary>IoT Hub -> Event Hub that serves it.</summary>
        private readonly Dictionary<string, string> _resolved = new Dictionary<string, string>();

        /// <summary>Event Hub connection string -> its reader.</summary>
        private readonly Dictionary<string, Reader> _readers = new Dictionary<string, Reader>();

        /// <summary>Why a given hub is not reported, keyed like _readers (Event Hub, or IoT Hub before it resolved).</summary>
        private readonly ConcurrentDictionary<string, string> _problems = new ConcurrentDictionary<string, string>();

        /// <summary>Event Hub connection string -> true once a live read loop has connected.</summary>
        private readonly ConcurrentDictionary<string, bool> _connected = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Set when a hub could not be resolved, a reader could not be created or a stored setting could
        /// not be read, so the next refresh comes after <see cref="RetryRefreshEvery"/>.
        /// </summary>
        private bool _needsRetry;

        public TelemetryRelayService(ITelemetryRelay relay, TelemetryEventRouter router,
            IotHubEventHubResolver resolver, IServiceScopeFactory scopeFactory,
            ILogger<TelemetryRelayService> logger)
        {
            _relay = relay;
            _router = router;
            _resolver = resolver;
            _scopeFactory = scopeFactory;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    // With no stream open the loop only waits, so no Event Hub connection is held
                    // while nobody watches.
                    if (!_relay.HasSubscribers)
                    {
                        await WaitForChangeAsync(stoppingToken);
                        continue;
                    }

                    try
                    {
                        await RunWhileFollowedAsync(stoppingToken);
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        // Log it and start again rather than kill the relay.
                        _logger.LogError(ex, "Telemetry relay: the Event Hub reader failed unexpectedly, restarting it in 5s");
                        // The status is cleared first so open streams do not keep showing a
                        // connection that no longer exists.
                        _relay.SetStatus(connected: false, message: "The Enterprise Server's live telemetry reader failed unexpectedly and is restarting. See the Enterprise Server log.");
                        await Task.Delay(TimeSpan.FromSeconds(5), stoppingToken);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // host shutting down
            }
            finally
            {
                // Runs on every exit, including shutdown, so no client or read loop outlives the
                // service.
                await DisposeReadersAsync();
                // Called after the readers are gone, so no event reaches a stream after it is
                // completed.
                _relay.CompleteAll();
            }
        }

        /// <summary>
        /// Sleeps until a stream opens or closes, but never longer than 30 s.
        /// </summary>
        private async Task WaitForChangeAsync(CancellationToken ct)
        {
            try
            {
                // The 30 s cap lets the caller check idle time and refresh deadlines even when no
                // stream opens or closes.
                await _relay.WaitForChangeAsync(TimeSpan.FromSeconds(30), ct);
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                // the wait timed out, the host is not shutting down
            }
        }

        /// <summary>
        /// The part that only runs while somebody is watching: reads the settings every 5 minutes,
        /// reconciles the Event Hub readers against them, and stops again after <see cref="IdleStop"/>
        /// without a stream.
        /// </summary>
        private async Task RunWhileFollowedAsync(CancellationToken ct)
        {
            _logger.LogInformation("Telemetry relay: a live telemetry stream was opened, starting the Event Hub reader");
            // Start every run from what the settings say now.
            _resolved.Clear();

            // MinValue makes the first pass refresh at once.
            var nextRefresh = DateTime.MinValue;
            DateTime? idleSince = null;
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    if (_relay.HasSubscribers)
                    {
                        idleSince = null;
                    }
                    else
                    {
                        // Records only the first moment without subscribers; a stream opening in
                        // between resets it above, so IdleStop counts continuous idleness.
                        idleSince ??= DateTime.UtcNow;
                        if (DateTime.UtcNow - idleSince >= IdleStop)
                        {
                            break;
                        }
                    }

                    if (DateTime.UtcNow >= nextRefresh)
                    {
                        bool refreshed = true;
                        try
                        {
                            await RefreshAsync(ct);
                        }
                        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                        {
                            // a database call timed out, not the host shutting down
                        }
                        catch (Exception ex) when (ex is not OperationCanceledException)
                        {
                            refreshed = false;
                            _logger.LogError(ex, "Telemetry relay: reading the telemetry settings failed");
                            _relay.SetStatus(false, "The Enterprise Server could not read the Azure IoT Hub settings: " + Redact(ex.Message));
                        }

                        // After a failure the next attempt comes much sooner.
                        LogCounters();
                        // For example, a refresh that could not resolve one hub sets _needsRetry,
                        // so the next one comes after 30 s instead of 5 minutes.
                        nextRefresh = DateTime.UtcNow + (refreshed && !_needsRetry ? RefreshEvery : RetryRefreshEvery);
                    }

                    await WaitForChangeAsync(ct);
                }
            }
            finally
            {
                LogCounters();
                // Readers are dropped when the run ends, so the next run reconnects from the
                // latest position rather than resuming.
                await DisposeReadersAsync();
                _relay.SetStatus(connected: false, message: null);
                _logger.LogInformation("Telemetry relay: no stream is open any more, the Event Hub reader stopped");
            }
        }

        private async Task RefreshAsync(CancellationToken ct)
        {
            // Reset at the start; HubOf and the resolve and create failures below set it again
            // during this refresh.
            _needsRetry = false;

            string[] hubs;
            string consumerGroup;
            Dictionary<string, int> devices;
            {
                // The scope is closed in this block, before any awaited network call, so scoped
                // database services are not held during resolution.
                using var scope = _scopeFactory.CreateScope();
                var agentProvider = scope.ServiceProvider.GetRequiredService<Code.Data.WindowsAgentDataProvider>();
                var systemController = scope.ServiceProvider.GetRequiredService<ISystemController>();

                // IoT Hubs referenced by the stored connection strings, each once.
                hubs = agentProvider.GetAzureIotConnectionStrings()
                    .Where(s => !string.IsNullOrEmpty(s))
                    .Select(HubOf)
                    .Where(s => !string.IsNullOrEmpty(s))
                    .Distinct()
                    .ToArray();

                devices = agentProvider.GetActiveDeviceIoTNameMappings();

                var settings = systemController.GetSystemSettingsInternal("TelemetrySettings", false);
                // A missing row, missing key and blank value all fall back to the same default
                // group.
                string configured = settings?.GetValueOrDefault("ConsumerGroup", "tallerex-realtime");
                consumerGroup = string.IsNullOrWhiteSpace(configured) ? "tallerex-realtime" : configured;
            }

            // The device map is updated even when no hub is configured, so routing follows the
            // current devices.
            _router.SetMap(devices);

            _logger.LogInformation("Telemetry relay: {Hubs} IoT Hub(s), {Devices} device(s) with an IoT name, consumer group '{ConsumerGroup}'",
                hubs.Length, devices.Count, consumerGroup);

            if (hubs.Length == 0)
            {
                // No reader would be created below, so readers from an earlier refresh are dropped here.
                await DisposeReadersAsync();

                // Nobody set an Azure IoT Hub in the Windows agent settings, so no agent writes telemetry anywhere.
                _relay.SetStatus(false, "No Azure IoT Hub connection string is configured, so there is no telemetry to stream. "
                    + "Set the 'Azure IoT Hub connection string' in the Windows agent settings.");
                return;
            }

            // Drop readers whose Event Hub is no longer referenced or whose consumer group changed.
            foreach (var key in _readers.Keys.ToArray())
            {
                var reader = _readers[key];
                // A reader is kept only if some hub that is still configured resolved to its key
                // in this run; _resolved was cleared at run start, so unresolved hubs do not keep
                // readers alive.
                bool stillWanted = hubs.Any(h => _resolved.TryGetValue(h, out var id) && id == key);
                // The consumer group is fixed when the client is created, so a changed setting
                // means a new client.
                if (!stillWanted || reader.ConsumerGroup != consumerGroup)
                {
                    await DisposeReaderAsync(reader);
                    _readers.Remove(key);

                    // drop the status of the disposed reader
                    _problems.TryRemove(key, out _);
                    _connected.TryRemove(key, out _);
                }
            }

            foreach (var hub in hubs)
            {
                ct.ThrowIfCancellationRequested();

                string host = HostOf(hub);
                // Resolution is cached per hub for the whole run, so each hub is resolved only
                // once per run.
                if (!_resolved.TryGetValue(hub, out string eventHubConnectionString))
                {
                    try
                    {
                        eventHubConnectionString = await _resolver.ResolveAsync(hub);
                        _resolved[hub] = eventHubConnectionString;
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        _logger.LogError(ex, "Telemetry relay: could not find the Event Hub behind IoT Hub {Host}", host);
                        // Keyed by the IoT Hub string because no Event Hub key exists yet; the
                        // TryRemove below clears it once it resolves.
                        _problems[hub] = $"Could not reach IoT Hub {host} to find its Event Hub ({ex.GetType().Name}: {Redact(ex.Message)}). "
                            + "Check the 'Azure IoT Hub connection string' in the Windows agent settings and that this server can reach "
                            + "*.azure-devices.net and *.servicebus.windows.net on port 5671 (AMQP over TLS).";
                        _needsRetry = true;
                        UpdateStatus();
                        continue;
                    }
                }
                _problems.TryRemove(hub, out _);

                // Several IoT Hub strings can resolve to the same Event Hub; only one reader is
                // made for it.
                if (_readers.ContainsKey(eventHubConnectionString))
                {
                    continue;
                }

                try
                {
                    var client = new EventHubConsumerClient(consumerGroup, eventHubConnectionString);
                    // Linked to the run token so host shutdown also stops this reader's loops.
                    var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                    var reader = new Reader(client, cts, consumerGroup, host);
                    // Stored before the loop starts so DisposeReadersAsync can always find and
                    // cancel it.
                    _readers[eventHubConnectionString] = reader;

                    // fire and forget: the loop ends when its token is cancelled
                    _ = ReadAllPartitionsAsync(eventHubConnectionString, reader, cts.Token);

                    _logger.LogInformation("Telemetry relay: Event Hub reader created for IoT Hub {Host} (consumer group '{ConsumerGroup}')", host, consumerGroup);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger.LogError(ex, "Telemetry relay: could not create the Event Hub reader for IoT Hub {Host}", host);
                    _problems[eventHubConnectionString] = $"Could not create the Event Hub reader for IoT Hub {host}: {ex.GetType().Name}: {Redact(ex.Message)}";
                    _needsRetry = true;
                }
            }

            UpdateStatus();
        }

        /// <summary>
        /// Connects to one Event Hub and reads each of its partitions in its own loop. Reconnects after a
        /// growing delay when that fails.
        /// </summary>
        private async Task ReadAllPartitionsAsync(string key, Reader reader, CancellationToken ct)
        {
            var retryDelay = TimeSpan.FromSeconds(5);
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    // Success here is what marks the hub as connected; a failure retries after 5,
                    // 10, 20, 40, then 60 s at most.
                    var partitions = await reader.Client.GetPartitionIdsAsync(ct);
                    _logger.LogInformation("Telemetry relay: IoT Hub {Host} connected, reading {Count} partition(s): [{Partitions}]",
                        reader.Host, partitions.Length, string.Join(", ", partitions));

                    _connected[key] = true;
                    _problems.TryRemove(key, out _);
                    UpdateStatus();

                    await Task.WhenAll(partitions.Select(id => ReadPartitionAsync(key, reader, id, ct)));
                    // Returns only when all partition loops end, which happens only on
                    // cancellation since each loop retries on its own.
                    return;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Telemetry relay: the Event Hub reader of IoT Hub {Host} failed, retrying in {Delay}s",
                        reader.Host, retryDelay.TotalSeconds);
                    _connected.TryRemove(key, out _);
                    _problems[key] = Describe(ex, reader);
                    UpdateStatus();
                }

                try
                {
                    await Task.Delay(retryDelay, ct);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                retryDelay = TimeSpan.FromSeconds(Math.Min(retryDelay.TotalSeconds * 2, 60));
            }
        }

        private async Task ReadPartitionAsync(string key, Reader reader, string partitionId, CancellationToken ct)
        {
            var retryDelay = TimeSpan.FromSeconds(5);
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var options = new ReadEventOptions { MaximumWaitTime = HeartbeatEvery };

                    await foreach (var partitionEvent in reader.Client.ReadEventsFromPartitionAsync(
                        partitionId, EventPosition.Latest, options, ct))
                    {
                        // Any item received resets the backoff to 5 s.
                        retryDelay = TimeSpan.FromSeconds(5);

                        // Every item, also an empty one after the maximum wait, shows that the
                        // partition can be read.
                        if (_problems.ContainsKey(key))
                        {
                            _connected[key] = true;
                            _problems.TryRemove(key, out _);
                            UpdateStatus();
                        }

                        var data = partitionEvent.Data;
                        // Events are still read but dropped while no stream is open, keeping the
                        // position at the live end during the idle minute.
                        if (data is null || !_relay.HasSubscribers)
                        {
                            continue;
                        }

                        try
                        {
                            string deviceId = data.SystemProperties.TryGetValue("iothub-connection-device-id", out var id)
                                ? id?.ToString() : null;

                            var result = _router.Route(deviceId, data.Properties.ContainsKey("Telemetry"),
                                data.Body, data.EnqueuedTime.UtcDateTime);

                            _logger.LogDebug("Telemetry relay: partition {Partition}: event from '{Device}' -> {Result}",
                                partitionId, deviceId, result);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogWarning(ex, "Telemetry relay: partition {Partition}: an event could not be processed", partitionId);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (EventHubsException ex) when (ex.Reason == EventHubsException.FailureReason.ConsumerDisconnected)
                {
                    // another reader of the same consumer group took this partition over; retry quietly
                    _logger.LogWarning("Telemetry relay: partition {Partition}: consumer disconnected (another reader took the slot), retrying in {Delay}s",
                        partitionId, retryDelay.TotalSeconds);
                }
                catch (EventHubsException ex) when (ex.Reason is EventHubsException.FailureReason.ResourceNotFound or EventHubsException.FailureReason.QuotaExceeded)
                {
                    _logger.LogError(ex, "Telemetry relay: partition {Partition}: {Reason}", partitionId, ex.Reason);

                    // Publish the cause; the loop retries after the delay below.
                    _connected.TryRemove(key, out _);
                    _problems[key] = Describe(ex, reader);
                    UpdateStatus();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Telemetry relay: partition {Partition}: error reading events, retrying in {Delay}s",
                        partitionId, retryDelay.TotalSeconds);
                }

                try
                {
                    await Task.Delay(retryDelay, ct);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                // Backoff doubles up to 60 s: 5, 10, 20, 40, 60, 60.
                retryDelay = TimeSpan.FromSeconds(Math.Min(retryDelay.TotalSeconds * 2, 60));
            }
        }

        /// <summary>A message a customer can act on, for the most common Event Hub failures.</summary>
        public static string Describe(Exception ex, string host, string consumerGroup)
        {
            if (ex is EventHubsException eventHubs && eventHubs.Reason == EventHubsException.FailureReason.ResourceNotFound)
            {
                return $"IoT Hub {host} has no consumer group '{consumerGroup}'. Create it in the Azure portal (IoT Hub > Built-in endpoints > "
                    + "Consumer groups), or change the Consumer group in Settings > System settings > Telemetry.";
            }

            if (ex is EventHubsException throttled && throttled.Reason == EventHubsException.FailureReason.QuotaExceeded)
            {
                return $"Consumer group '{consumerGroup}' of IoT Hub {host} already has the maximum of 5 readers per partition. "
                    + "Give this server its own consumer group in Settings > System settings > Telemetry.";
            }

            if (ex is UnauthorizedAccessException)
            {
                return $"IoT Hub {host} refused the connection string: the key may have been revoked, or it lacks the "
                    + "'service connect' permission. Check the 'Azure IoT Hub connection string' in the Windows agent settings.";
            }

            return $"IoT Hub {host} cannot be read ({ex.GetType().Name}: {Redact(ex.Message)}). Check the 'Azure IoT Hub connection string', "
                + $"that consumer group '{consumerGroup}' exists, and that this server can reach *.servicebus.windows.net on port 5671.";
        }

        private static string Describe(Exception ex, Reader reader) => Describe(ex, reader.Host, reader.ConsumerGroup);

        /// <summary>
        /// Removes keys and signatures from exception text. HostName= stays so the customer still knows
        /// WHICH hub is wrong; only the secret values are masked.
        /// </summary>
        public static string Redact(string message) => SecretExpression.Replace(message ?? string.Empty, "$1=***");

        /// <summary>The HostName= part of a stored connection string; used as a label.</summary>
        private static string HostOf(string hubConnectionString)
        {
            var match = HostExpression.Match(hubConnectionString);
            // The placeholder keeps messages readable when the string has no HostName= part.
            return match.Success ? match.Groups["host"].Value : "(unknown host)";
        }

        /// <summary>
        /// Returns null on a parse failure; the caller filters nulls, and the flag makes the next
        /// refresh come sooner.
        /// </summary>
        private string HubOf(string stored)
        {
            try
            {
                return IoTConnectionString.Parse(stored).IotHub;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Telemetry relay: a stored Azure IoT Hub setting cannot be read and is skipped");
                _needsRetry = true;

                // skipped by the caller
                return null;
            }
        }

        /// <summary>Publishes connected-and-problem for the status API, derived from _problems/_connected.</summary>
        private void UpdateStatus()
        {
            // Reports connected if at least one Event Hub is connected, even while another has a
            // problem.
            bool connected = !_connected.IsEmpty;
            // Only one problem is shown; which one is not fixed when several exist.
            string problem = _problems.Values.FirstOrDefault();
            _relay.SetStatus(connected, string.IsNullOrEmpty(problem) ? null : problem);
        }

        private void LogCounters()
        {
            var counts = _router.TakeCounters();
            // Nothing is logged for periods without events, which keeps idle logs quiet.
            if (counts.Received == 0)
            {
                return;
            }

            _logger.LogInformation("Telemetry relay: {Received} event(s) read, {Delivered} delivered, "
                + "{Unmapped} from IoT devices not mapped to an TalleRex device [{Names}], {Invalid} invalid; "
                + "{Mapped} device(s) mapped, {Streams} stream(s) open",
                counts.Received, counts.Delivered, counts.Unmapped, string.Join(", ", counts.UnmappedNames), counts.Invalid, _router.MappedDevices, _relay.Status.Streams);
        }

        private async Task DisposeReadersAsync()
        {
            foreach (var reader in _readers.Values.ToArray())
            {
                await DisposeReaderAsync(reader);
            }
            _readers.Clear();
            _problems.Clear();
            _connected.Clear();
        }

        private async Task DisposeReaderAsync(Reader reader)
        {
            // Cancel the read loops before closing the client so they end instead of retrying.
            reader.Cts.Cancel();

            try
            {
                using var disposeCts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                // The wait is limited to 3 s so a hanging close cannot block shutdown or a
                // refresh; a timeout is only logged.
                await reader.Client.DisposeAsync().AsTask().WaitAsync(disposeCts.Token);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Telemetry relay: disposing the Event Hub reader of IoT Hub {Host} did not finish cleanly", reader.Host);
            }

            reader.Cts.Dispose();
        }
    }
}
