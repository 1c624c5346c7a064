using Azure;
using Azure.Messaging.EventHubs.Consumer;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Common.Exceptions;
using Microsoft.Azure.Devices.Shared;
using Microsoft.Hadoop.Avro;
using Microsoft.Hadoop.Avro.Container;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Code.Data;
using Azure.Storage.Blobs.Specialized;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

public class AzureIoTHubItem
{
    /// <summary>
    /// The iothub-message-source value that marks a connection-state message. It is compared
    /// case-insensitively against each scanned event's source and is also the key looked up in the
    /// per-source counts when the summary picks its warning.
    /// </summary>
    private const string ConnectionStateSource = "deviceConnectionStateEvents";
    /// <summary>
    /// Caps the discard warnings that include a message body at five per scan attempt. Later
    /// discards are still counted in droppedCount and show up only in the summary total.
    /// </summary>
    private const int MaxDiscardsLogged = 5;

    /// <summary>
    /// Set once in the constructor. IotHub feeds every registry and service client, Storage,
    /// StorageContainer and DexEventsContainer feed the blob reads and the stats container, and
    /// PartitionCount feeds the consumer's fallback partition list.
    /// </summary>
    private readonly IoTConnectionString _connectionString;
    private readonly WindowsAgentDataProvider _windowsAgentDataProvider;
    /// <summary>
    /// Null when IsNull is true. Otherwise it lives as long as this object, so a namespace it
    /// caches from a redirect during one scan is still there for later scans.
    /// </summary>
    private readonly IoTHubEventHubConsumer _eventHubConsumer;

    public AzureIoTHubItem(WindowsAgentDataProvider windowsAgentDataProvider, string connectionString)
    {
        // IsNull treats both a null parse result and an empty IotHub field as "no hub", so every
        // later use of _connectionString depends on that check.
        _connectionString = IoTConnectionString.Parse(connectionString);
        _windowsAgentDataProvider = windowsAgentDataProvider;
        // Must come after _connectionString is assigned, because IsNull reads it.
        // BuildEventHubConsumer throws InvalidOperationException when any of its three keys is
        // missing, so such a hub string makes the constructor itself fail.
        _eventHubConsumer = IsNull ? null : BuildEventHubConsumer(_connectionString);
    }

    public bool IsNull => _connectionString == null || string.IsNullOrEmpty(_connectionString.IotHub);

    /// <summary>
    /// Reads through the consumer, so it only works on an instance whose IsNull was false when it
    /// was constructed.
    /// </summary>
    public string HostName => _eventHubConsumer.HostName;

    private string GetConnectionString()
    {
        return _connectionString.IotHub;
    }

    private static IoTHubEventHubConsumer BuildEventHubConsumer(IoTConnectionString cs)
    {
        // Splits on ';' and then each part on the first '=' only, so a value containing '=' keeps
        // its tail. For example, "SharedAccessKey=abc=" yields the key "abc=". Parts without '='
        // are dropped, and keys are trimmed and matched case-insensitively. A key that appears
        // twice makes ToDictionary throw ArgumentException.
        var parts = cs.IotHub.Split(';')
            .Select(p => p.Split(['='], 2))
            .Where(p => p.Length == 2)
            .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
        parts.TryGetValue("HostName", out var hostName);
        parts.TryGetValue("SharedAccessKeyName", out var keyName);
        parts.TryGetValue("SharedAccessKey", out var key);
        // All three values are needed to authenticate against the built-in endpoint. An empty
        // value counts the same as a missing one.
        if (string.IsNullOrEmpty(hostName) || string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(key))
            throw new InvalidOperationException("IoT Hub connection string must contain HostName, SharedAccessKeyName and SharedAccessKey.");
        // The partition count from the connection string is what the consumer can offer as
        // fallback partition ids before the real ids have been learnt from the hub.
        return new IoTHubEventHubConsumer(hostName, keyName, key, cs.PartitionCount);
    }

    /// <summary>
    /// Downloads the whole blob into memory and walks the Avro container block by block. Only
    /// records from the given device that carry a Telemetry application property are kept. The list
    /// is fully built before it is returned, so each call holds one blob's records at a time.
    /// </summary>
    private static IEnumerable<TelemetryInfo> ReadTelemetryFromBlob(BlobContainerClient conteiner, BlobItem file, string deviceId)
    {
        using (var stream = new MemoryStream())
        {
            conteiner.GetBlobClient(file.Name).DownloadTo(stream);
            // DownloadTo leaves the stream at its end, so the reader needs the position reset to
            // zero to see the Avro header.
            stream.Seek(0, SeekOrigin.Begin);
            using (var reader = AvroContainer.CreateGenericReader(stream))
            {
                var result = new List<TelemetryInfo>();
                while (reader.MoveNext())
                {
                    // connectionDeviceId is compared with a dynamic ==, which here is an exact,
                    // case-sensitive string match.
                    var records = reader.Current.Objects.Cast<dynamic>()
                        .Where(@record =>
                        @record.SystemProperties["connectionDeviceId"] == deviceId &&
                        @record.Properties.ContainsKey("Telemetry"));
                    foreach (var record in records)
                    {
                        // The body bytes are decoded as UTF-8 before the JSON shape check. An
                        // empty body falls through to the single-object branch.
                        var json = (string)Encoding.UTF8.GetString(record.Body);
                        // A message may carry a JSON array or a single JSON object payload.
                        // JsonConvert.DeserializeObject<T>() on a top-level array throws JsonException; we must branch.
                        int idx = 0;
                        while (idx < json.Length && char.IsWhiteSpace(json[idx])) idx++;
                        if (idx < json.Length && json[idx] == '[')
                        {
                            var batch = JsonConvert.DeserializeObject<List<TelemetryInfo>>(json);
                            if (batch != null)
                                result.AddRange(batch);
                        }
                        else
                        {
                            result.Add(JsonConvert.DeserializeObject<TelemetryInfo>(json));
                        }
                    }
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Works like the telemetry reader, but matches the DexEvent property and stamps each item's
    /// ReportedAt with the Avro record's enqueue time, normalised to UTC by ReadEnqueuedTimeUtc.
    /// </summary>
    private static IEnumerable<DeviceDexEventReportItem> ReadDexEventsFromBlob(BlobContainerClient conteiner, BlobItem file, string deviceId)
    {
        using (var stream = new MemoryStream())
        {
            conteiner.GetBlobClient(file.Name).DownloadTo(stream);
            stream.Seek(0, SeekOrigin.Begin);
            using (var reader = AvroContainer.CreateGenericReader(stream))
            {
                var result = new List<DeviceDexEventReportItem>();
                while (reader.MoveNext())
                {
                    var records = reader.Current.Objects.Cast<dynamic>()
                        .Where(@record =>
                        @record.SystemProperties["connectionDeviceId"] == deviceId &&
                        @record.Properties.ContainsKey("DexEvent"));
                    foreach (var record in records)
                    {
                        var json = (string)Encoding.UTF8.GetString(record.Body);
                        // Read once per record, so every item in an array body gets the same
                        // ReportedAt. The value is null when the record has no usable enqueue
                        // time.
                        DateTime? enqueuedTime = ReadEnqueuedTimeUtc(record);

                        // A message may carry a JSON array or a single JSON object payload (same as telemetry path above).
                        int startIndex = 0;
                        while (startIndex < json.Length && char.IsWhiteSpace(json[startIndex])) startIndex++;
                        if (startIndex < json.Length && json[startIndex] == '[')
                        {
                            var batch = JsonConvert.DeserializeObject<List<DeviceDexEventReportItem>>(json);
                            if (batch != null)
                            {
                                foreach (var item in batch.Where(i => i != null))
                                    item.ReportedAt = enqueuedTime;
                                result.AddRange(batch);
                            }
                        }
                        else
                        {
                            var single = JsonConvert.DeserializeObject<DeviceDexEventReportItem>(json);
                            if (single != null)
                                single.ReportedAt = enqueuedTime;
                            result.Add(single);
                        }
                    }
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Checks Storage and then StorageContainer, throwing InvalidOperationException with setup
    /// guidance when either one is empty. It then takes the first virtual folder at the container
    /// root as the root for the window listing. The window's hour folders are listed eagerly
    /// through EnumerateWindowFiles.
    /// </summary>
    public IEnumerable<TelemetryInfo> GetTelemetry(string ioTName, DateTime startDate, DateTime endTime)
    {
        DateTime date1 = startDate;
        DateTime date2 = endTime;
        var deviceId = ioTName;
        var storageConnectionString = _connectionString.Storage;
        var containerName = _connectionString.StorageContainer;
        if (string.IsNullOrEmpty(storageConnectionString))
        {
            throw new InvalidOperationException("Azure Blob Storage connection string is not configured. Set the 'Storage' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        }
        if (string.IsNullOrEmpty(containerName))
        {
            throw new InvalidOperationException("Azure Blob Storage container name is not configured. Set the 'StorageContainer' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        }
        var container = new BlobContainerClient(storageConnectionString, containerName);
        // A '/' hierarchy listing returns root-level prefixes and blobs. Only the first prefix is
        // used, so blobs stored directly at the root and any further root folders are never read.
        var prefix = container.GetBlobsByHierarchy(delimiter: "/").FirstOrDefault(o => o.IsPrefix);
        if (prefix == null)
        {
            throw new InvalidOperationException($"Azure Blob Storage container '{containerName}' is empty. Make sure you created in Azure > IoT Hub > Message Routing new Route 'telemetry' with custom Storage endpoint pointed to your StorageContainer from Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        }
        // The window's blobs are listed here; the PLINQ read is unordered and lazy, so blobs are
        // downloaded only when the caller enumerates it, and records come back in no fixed order.
        return EnumerateWindowFiles(container, prefix.Prefix, date1, date2)
            .AsParallel().SelectMany(file => ReadTelemetryFromBlob(container, file, deviceId));
    }

    /// <summary>
    /// Shares its checks and lazy parallel read with GetTelemetry. The difference is that
    /// DexEventsContainer, when set, replaces StorageContainer, so DEX events can be routed to
    /// their own container.
    /// </summary>
    public IEnumerable<DeviceDexEventReportItem> GetDexEvents(string ioTName, DateTime startDate, DateTime endTime)
    {
        DateTime date1 = startDate;
        DateTime date2 = endTime;
        var deviceId = ioTName;
        var storageConnectionString = _connectionString.Storage;
        var containerName = string.IsNullOrEmpty(_connectionString.DexEventsContainer)
            ? _connectionString.StorageContainer
            : _connectionString.DexEventsContainer;
        if (string.IsNullOrEmpty(storageConnectionString))
        {
            throw new InvalidOperationException("Azure Blob Storage connection string is not configured. Set the 'Storage' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        }
        if (string.IsNullOrEmpty(containerName))
        {
            throw new InvalidOperationException("Azure Blob Storage container name is not configured. Set 'StorageContainer' (or optionally 'DexEventsContainer') in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        }
        var container = new BlobContainerClient(storageConnectionString, containerName);
        var prefix = container.GetBlobsByHierarchy(delimiter: "/").FirstOrDefault(o => o.IsPrefix);
        if (prefix == null)
        {
            throw new InvalidOperationException($"Azure Blob Storage container '{containerName}' is empty. Make sure you created in Azure > IoT Hub > Message Routing new Route 'telemetry' with custom Storage endpoint pointed to your StorageContainer from Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        }
        // Like the telemetry read, this is unordered and deferred. Nothing is downloaded until the
        // caller enumerates it, and a failed download surfaces during that enumeration.
        return EnumerateWindowFiles(container, prefix.Prefix, date1, date2)
            .AsParallel().SelectMany(file => ReadDexEventsFromBlob(container, file, deviceId));
    }

    // Connects to the IoT Hub built-in endpoint via the AMQP EventHubConsumerClient and reads
    // deviceConnectionStateEvents starting from a given point in time.
    public async Task<(DateTime agentLastScanUtc, List<DeviceConnectionEvent> Events)> ReadDeviceConnectionEventsAsync(DateTime startDate, DateTime endDate, ITaskManager taskManager)
    {
        // syncTime is both the upper bound for accepted events and the timestamp that is returned.
        // It stays at endDate after a complete scan and is set back to startDate after a failure,
        // so the returned time never claims that an unread part of the window was covered.
        var syncTime = endDate;
        var events = new List<DeviceConnectionEvent>();

        // One retry with the namespace resolved from an AMQP redirect, for a hub host whose
        // namespace cannot be worked out up front (for example a private endpoint host).
        for (var attempt = 0; attempt < 2; attempt++)
        {
            // Reset at the top of each attempt, so a retry after a redirect does not keep events
            // or counts from the first, aborted attempt.
            events.Clear();
            syncTime = endDate;
            var totalRead = 0;
            var droppedCount = 0;
            var sampleDumped = false;
            var readBySource = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // await using disposes the client when the attempt ends, including when a redirect
                // exception leaves the try block. The retry therefore gets a fresh client.
                await using var consumer = _eventHubConsumer.CreateClient();

                // With MaximumWaitTime set, the reader yields an event whose Data is null whenever
                // ten seconds pass without a message. Those events are skipped below.
                var readOptions = new ReadEventOptions
                {
                    MaximumWaitTime = TimeSpan.FromSeconds(10)
                };

                // Use the namespace already cached from an earlier scan when there is one.
                // Only a first-ever scan falls back to the count a hub usually has - a hub with more
                // partitions than that simply costs an extra scan or two until the count is learnt.
                var partitionIds = _eventHubConsumer.HasCachedNamespace
                    ? await consumer.GetPartitionIdsAsync()
                    : _eventHubConsumer.GetFallbackPartitionIds();
                taskManager.Write($"ReadDeviceConnectionEvents: hub={_eventHubConsumer.HostName}, attempt={attempt + 1}, " +
                    $"partitions=[{string.Join(",", partitionIds)}]{(_eventHubConsumer.HasCachedNamespace ? "" : " (fallback count)")}");

                foreach (var partitionId in partitionIds)
                {
                    taskManager.Write($"ReadDeviceConnectionEvents: partition={partitionId}, start={startDate}");
                    // Each partition is read from startDate, converted to UTC, by enqueue time.
                    // Every partition starts at the same point in time rather than at a stored
                    // offset.
                    var position = EventPosition.FromEnqueuedTime(startDate.ToUniversalTime());
                    var partitionStopwatch = global::System.Diagnostics.Stopwatch.StartNew();
                    // totalRead is cumulative across partitions, so this snapshot lets the
                    // per-partition log line report only what this partition added.
                    var readBeforePartition = totalRead;

                    try
                    {
                        await foreach (var partitionEvent in consumer.ReadEventsFromPartitionAsync(partitionId, position, readOptions))
                        {
                            if (partitionEvent.Data == null)
                                continue;

                            try
                            {
                                // The DateTimeOffset is converted to local wall-clock time before
                                // it is compared with syncTime. That comparison therefore assumes
                                // endDate is given in local time.
                                DateTime enqueuedUtc = partitionEvent.Data.EnqueuedTime.ToLocalTime().DateTime;
                                // Events in a partition arrive in enqueue order, so the first
                                // event past the window ends this partition's read. Everything
                                // after it would be later still.
                                if (enqueuedUtc > syncTime)
                                    break;

                                // Count every message, so a scan that read events but found no connection event is still reported.
                                partitionEvent.Data.SystemProperties.TryGetValue("iothub-message-source", out var messageSource);
                                totalRead++;
                                // A message with no source is counted under a placeholder key, so
                                // it still shows up in the per-source summary.
                                var sourceKey = messageSource?.ToString() ?? "(no iothub-message-source)";
                                readBySource.TryGetValue(sourceKey, out var sourceCount);
                                readBySource[sourceKey] = sourceCount + 1;

                                if (!string.Equals(sourceKey, ConnectionStateSource, StringComparison.OrdinalIgnoreCase))
                                    continue;

                                // deviceId, operation type and timestamp are taken from the message properties first,
                                // then from the body, before giving up on the message.
                                string body = Encoding.UTF8.GetString(partitionEvent.Data.Body.ToArray());
                                // Only the first connection-state message of each attempt is
                                // dumped in full. This keeps the log short while still showing
                                // where the hub put the fields.
                                if (!sampleDumped)
                                {
                                    sampleDumped = true;
                                    WriteMessageSample(taskManager, partitionEvent.Data, body);
                                }
                                JObject json = TryParseJson(body);

                                // The device id comes from the first of these that has a value: a
                                // deviceId property (application properties before system
                                // properties), the body's deviceId, and then the
                                // iothub-connection-device-id system property.
                                string deviceId = ReadProperty(partitionEvent.Data, "deviceId")
                                    ?? json?["deviceId"]?.ToString()
                                    ?? ReadProperty(partitionEvent.Data, "iothub-connection-device-id");
                                // The operation comes from the opType property, then the body's
                                // operationType, then its eventType. For example,
                                // "Microsoft.Devices.DeviceDisconnected" is normalised to
                                // "deviceDisconnected".
                                string operationType = NormalizeOperationType(
                                    ReadProperty(partitionEvent.Data, "opType")
                                    ?? json?["operationType"]?.ToString()
                                    ?? json?["eventType"]?.ToString());
                                string opTimestampStr = ReadProperty(partitionEvent.Data, "operationTimestamp")
                                    ?? json?["operationTimestamp"]?.ToString();

                                // A device id and an operation are both required. A missing
                                // timestamp is not a reason to discard, because the enqueue time
                                // can stand in for it.
                                if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(operationType))
                                {
                                    droppedCount++;
                                    if (droppedCount <= MaxDiscardsLogged)
                                        taskManager.WriteWarning($"Connection event discarded: deviceId='{deviceId}', operation='{operationType}' - " +
                                            $"neither the message properties nor the body carried both values. Body: {Truncate(body)}");
                                    continue;
                                }

                                // RoundtripKind keeps a trailing Z or an offset, so a UTC or
                                // offset timestamp is converted to local time. A string that is
                                // missing or cannot be parsed falls back to the local enqueue time
                                // from above.
                                DateTime operationTimestamp =
                                    DateTime.TryParse(opTimestampStr, null, DateTimeStyles.RoundtripKind, out DateTime ts)
                                        ? ts.ToLocalTime()
                                        : enqueuedUtc;

                                events.Add(new DeviceConnectionEvent
                                {
                                    DeviceId = deviceId,
                                    OperationType = operationType,
                                    OperationTimestamp = operationTimestamp
                                });
                                taskManager.Write($"Connection event: iotName={deviceId}, operation={operationType}, at={operationTimestamp}");
                            }
                            catch (Exception ex)
                            {
                                // A failure while parsing one message is logged and the read moves
                                // on to the next message. It does not abort the partition.
                                taskManager.WriteError(ex, "ReadDeviceConnectionEventsAsync - error parsing event");
                            }
                        }

                        // events.Count is the running total across all partitions, not this
                        // partition's own count.
                        taskManager.Write($"Partition {partitionId}: {totalRead - readBeforePartition} message(s) read in " +
                            $"{partitionStopwatch.Elapsed.TotalSeconds:F1}s, {events.Count} connection event(s) collected so far");
                    }
                    catch (Exception ex) when (IoTHubEventHubConsumer.IsInvalidPartitionException(ex))
                    {
                        // Fewer partitions than the fallback count; nothing more to read. Not cached,
                        // so a later scan can still pick up the real partition count.
                        taskManager.Write($"Partition {partitionId}: out of range, scan complete ({events.Count} events total)");
                        break;
                    }
                }

                // The success path logs the summary and leaves the retry loop with syncTime still
                // equal to endDate.
                WriteReadSummary(taskManager, startDate, syncTime, totalRead, readBySource, events.Count, droppedCount);
                break;
            }
            catch (Exception ex) when (attempt == 0 && IoTHubEventHubConsumer.IsRedirectException(ex))
            {
                // TryCacheRedirect returns the host it recorded, or null. On a non-null result the
                // loop continues and the second attempt creates its client from the same consumer.
                var redirectedHost = _eventHubConsumer.TryCacheRedirect(ex);
                if (redirectedHost == null)
                {
                    // Redirect but no namespace found in the exception: treat as a break in continuity.
                    taskManager.WriteError(ex, "ReadDeviceConnectionEventsAsync - amqp:link:redirect but namespace not found in exception");
                    WriteReadSummary(taskManager, startDate, syncTime, totalRead, readBySource, events.Count, droppedCount);
                    // Setting the returned time back to startDate means no part of this window is
                    // reported as scanned.
                    syncTime = startDate;
                    break;
                }
                taskManager.Write($"ReadDeviceConnectionEventsAsync - redirected to {redirectedHost}, retrying");
            }
            catch (Exception ex)
            {
                // Covers every other failure, including errors from GetPartitionIdsAsync and a
                // second redirect. It logs the partial counts and then returns startDate as the
                // sync time.
                taskManager.WriteError(ex, "ReadDeviceConnectionEventsAsync - unexpected error");
                WriteReadSummary(taskManager, startDate, syncTime, totalRead, readBySource, events.Count, droppedCount);
                syncTime = startDate;
                break;
            }
        }

        return (syncTime, events);
    }

    /// <summary>
    /// Always logs one line with the window, the totals and the per-source counts. A warning
    /// follows only when no connection event was collected. For example, sources "telemetry=40,
    /// deviceConnectionStateEvents=3" with 3 discarded means routing works but parsing failed,
    /// while 0 messages read points at no traffic or at retention.
    /// </summary>
    private static void WriteReadSummary(ITaskManager taskManager, DateTime startDate, DateTime endDate,
        int totalRead, Dictionary<string, int> readBySource, int connectionEventCount, int discardedCount)
    {
        // Each source appears as key=count, joined with commas. An empty dictionary prints "none".
        var sources = readBySource.Count == 0
            ? "none"
            : string.Join(", ", readBySource.Select(kv => $"{kv.Key}={kv.Value}"));
        taskManager.Write($"Built-in endpoint scan {startDate:yyyy-MM-dd HH:mm:ss}..{endDate:yyyy-MM-dd HH:mm:ss}: " +
            $"{totalRead} message(s) read, sources: {sources}, {connectionEventCount} connection event(s), {discardedCount} discarded");

        if (connectionEventCount > 0)
            return;

        // Say exactly which condition was not met, instead of one generic paragraph that only fits one of it.
        readBySource.TryGetValue(ConnectionStateSource, out var connectionStateCount);
        // A non-zero count for the connection-state source means messages did arrive, so the
        // warning points at message shape rather than at routing.
        if (connectionStateCount > 0)
        {
            taskManager.WriteWarning(
                $"The IoT Hub route is working - {connectionStateCount} {ConnectionStateSource} message(s) were " +
                $"delivered - but none of them could be turned into an event ({discardedCount} discarded). " +
                "Message routing is NOT the problem; see the 'Connection event sample' line above for the properties and body the hub actually sent.");
            return;
        }

        // The two remaining cases are told apart by whether anything was read at all. Only the
        // case where messages were read gets the routing instruction.
        taskManager.WriteWarning(totalRead == 0
            ? "No messages at all on the built-in endpoint for this window. Either no device sent anything, or the window is older than the built-in endpoint retention."
            : "Messages were read, but none of them is a deviceConnectionStateEvents message. Add an IoT Hub message route with source 'Device Connection State Events' to the built-in endpoint 'events' (IoT Hub -> Message routing -> Add route), otherwise these events are never published.");
    }

    // Dump the shape of the first connection-state message of this scan: which properties
    // it carries and where the payload fields actually live.
    private static void WriteMessageSample(ITaskManager taskManager, global::Azure.Messaging.EventHubs.EventData data, string body)
    {
        // Both property bags are printed in full as key=value pairs. Only the body goes through
        // Truncate.
        var systemProperties = FormatProperties(data.SystemProperties);
        var applicationProperties = FormatProperties(data.Properties);
        taskManager.Write($"Connection event sample - system properties: [{systemProperties}], application properties: [{applicationProperties}], " +
            $"body: {Truncate(body)}");
    }

    /// <summary>
    /// Returns "none" both for a null bag and for an empty one, so the sample line never shows
    /// empty brackets.
    /// </summary>
    private static string FormatProperties(IEnumerable<KeyValuePair<string, object>> properties)
    {
        if (properties == null)
            return "none";
        var joined = string.Join(", ", properties.Select(kv => $"{kv.Key}={kv.Value}"));
        return joined.Length == 0 ? "none" : joined;
    }

    // Some hub versions publish deviceConnectionStateEvents fields as application properties instead of the
    // body, so we have to look in both places before giving up on a message.
    private static string ReadProperty(global::Azure.Messaging.EventHubs.EventData data, params string[] names)
    {
        // Tries the names in the order given. For each name, application properties are checked
        // before system properties, and null or empty values are skipped. Every caller here passes
        // a single name, and null is returned when nothing matched.
        foreach (var name in names)
        {
            if (data.Properties != null && data.Properties.TryGetValue(name, out var value) && value != null)
            {
                var text = value.ToString();
                if (!string.IsNullOrEmpty(text))
                    return text;
            }

            if (data.SystemProperties != null && data.SystemProperties.TryGetValue(name, out var systemValue) && systemValue != null)
            {
                var systemText = systemValue.ToString();
                if (!string.IsNullOrEmpty(systemText))
                    return systemText;
            }
        }
        return null;
    }

    // Strip the "Microsoft.Devices." prefix and lower-case the first letter,
    // e.g. "Microsoft.Devices.DeviceConnected" becomes "deviceConnected".
    private static string NormalizeOperationType(string operationType)
    {
        if (string.IsNullOrEmpty(operationType))
            return null;
        if (operationType.StartsWith("Microsoft.Devices.", StringComparison.OrdinalIgnoreCase))
            operationType = operationType.Substring("Microsoft.Devices.".Length);
        // A value that is empty after the prefix is stripped becomes null. For example,
        // "Microsoft.Devices." alone is treated like a missing operation.
        return operationType.Length == 0 ? null : char.ToLowerInvariant(operationType[0]) + operationType.Substring(1);
    }

    /// <summary>
    /// Returns null for an empty or whitespace body and for any body that JObject.Parse rejects,
    /// including valid JSON whose top level is not an object. Callers then use the null-conditional
    /// lookups on json.
    /// </summary>
    private static JObject TryParseJson(string body)
    {
        try
        {
            return string.IsNullOrWhiteSpace(body) ? null : JObject.Parse(body);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Null or empty becomes "(empty)". A value longer than maxLength keeps its first 512
    /// characters followed by "...".
    /// </summary>
    private static string Truncate(string value, int maxLength = 512)
    {
        if (string.IsNullOrEmpty(value)) return "(empty)";
        return value.Length <= maxLength ? value : value.Substring(0, maxLength) + "...";
    }

    /// <summary>
    /// Generates two random 32-byte keys, base64-encoded, once. Every name tried reuses them, so
    /// the device that is finally created carries these keys. Only DeviceAlreadyExistsException
    /// leads to another name, and any other registry error propagates to the caller.
    /// </summary>
    public async Task<Device> CreateIoTDevice(string deviceName, ITaskManager taskManager)
    {
        RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
        AuthenticationMechanism authentication = new AuthenticationMechanism
        {
            SymmetricKey =
            {
                PrimaryKey = Convert.ToBase64String(global::System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)),
                SecondaryKey = Convert.ToBase64String(global::System.Security.Cryptography.RandomNumberGenerator.GetBytes(32))
            }
        };

        Device iotDevice = null;
        var filtredDeviceName = GetFiltredDeviceName(deviceName);
        var currentDeviceName = filtredDeviceName;
        // Each pass tries the name set by the previous pass, and a conflict in pass ind queues the
        // suffix ind for the next pass. So pass 2 tries the bare filtered name, pass 3 tries
        // name.2, and pass 1000 tries name.999. If name.999 is also taken, the check below throws.
        for (int ind = 2; ind <= 1000; ind++)
        {
            iotDevice = new Device(currentDeviceName)
            {
                Authentication = authentication
            };
            try
            {
                await registryManager.AddDeviceAsync(iotDevice);
                break;
            }
            catch (Microsoft.Azure.Devices.Common.Exceptions.DeviceAlreadyExistsException)
            {
                // a device with this name is already registered in the IoT Hub - try the next suffixed name
                taskManager.Write($"Device '{currentDeviceName}' ({deviceName}) already exists");
                // For example, "PC01" taken in pass 2 makes pass 3 try "PC01.2".
                currentDeviceName = $"{filtredDeviceName}.{ind}";
            }
            if (ind == 1000)
            {
                throw new Exception($"Can't generate name for {deviceName}, max ind ({ind}) is exceeded.");
            }
        }
        taskManager.Write($"Device '{currentDeviceName} ({deviceName}) created");

        // The Device built here is returned, not the object that AddDeviceAsync returns. It holds
        // the Id and the keys generated above, which is what BuildDeviceConnectionString reads.
        return iotDevice;
    }
    private static string GetFiltredDeviceName(string deviceName)
    {
        // Removes every character outside ASCII letters, digits and . - + % _ # * ? ! ( ) , = @ $.
        // For example, "My PC #1" becomes "MyPC#1". A name made only of other characters becomes
        // an empty string.
        return Regex.Replace(deviceName, @"[^A-Za-z0-9.\-\+%_#\*\?!(),=@$]", string.Empty);
    }

    /// <summary>
    /// Returns null when the hub reports that the device does not exist. Any other failure is
    /// logged under its own background task and rethrown.
    /// </summary>
    public async Task<Device> GetIoTDevice(string deviceName, ITaskManager taskManager)
    {
        try
        {
            RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
            return await registryManager.GetDeviceAsync(deviceName);
        }
        catch(DeviceNotFoundException ex)
        {
            return default(Device);
        }
        catch (Exception ex)
        {
            using (RunningBackgroundTask log = taskManager.StartTask("WINDOWS_AGENT", "IOT_GETIOTDEVICE"))
            {
                taskManager.WriteError(ex, "Unexpected error on getting device " + deviceName + " \r\n");
                throw;
            }
        }
    }

    public string BuildDeviceConnectionString(Device device)
    {
        // Only HostName is taken from the service connection string. The service policy key name
        // and key are not copied into the device string.
        var builder = IotHubConnectionStringBuilder.Create(GetConnectionString());
        // Needs a Device with Authentication.SymmetricKey populated, such as one from
        // CreateIoTDevice or GetIoTDevice. The devices built in GetDevices carry only an id.
        return $"HostName={builder.HostName};DeviceId={device.Id};SharedAccessKey={device.Authentication.SymmetricKey.PrimaryKey}";
    }

    // Synchronous overload; blocks until the command has been sent.
    public void SendDeviceCommand(string deviceId, object command, ITaskManager taskManager, DateTime? expiryTimeUtc = null)
    {
        // The command's runtime type, resolved through CommandTypeHelper, becomes the CommandType
        // property. The command object itself is serialized to UTF-8 JSON as the message body.
        var properties = new Dictionary<string, string>
        {
            { "MessageType", "DeviceCommand" },
            { "CommandType", CommandTypeHelper.GetCommandTypeName(command.GetType()) }
        };

        // Wait blocks the caller until the send finishes. A failure surfaces as an
        // AggregateException wrapping the exception that the async overload rethrew.
        Task.Run(async () =>
        {
            await SendDeviceCommand(deviceId, properties, taskManager,
                Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command)), expiryTimeUtc);
        }).Wait();
    }

    /// <summary>
    /// Each send gets a new MessageId and asks only for positive delivery acknowledgements. Any
    /// failure is logged under its own background task and rethrown. The service client is created
    /// per call and is closed only after a successful send.
    /// </summary>
    public async global::System.Threading.Tasks.Task SendDeviceCommand(string deviceId, IDictionary<string, string> properties, ITaskManager taskManager, byte[] message = null, DateTime? expiryTimeUtc = null)
    {
        try
        {
            ServiceClient serviceClient = ServiceClient.CreateFromConnectionString(GetConnectionString());
            Microsoft.Azure.Devices.Message messageToSend = new Microsoft.Azure.Devices.Message(message);
            messageToSend.Ack = DeliveryAcknowledgement.PositiveOnly;
            messageToSend.MessageId = Guid.NewGuid().ToString();
            // Absolute UTC expiry set when the command was queued.
            if (expiryTimeUtc.HasValue)
            {
                // Only applied when given, so without it the message keeps the hub's default time
                // to live.
                messageToSend.ExpiryTimeUtc = expiryTimeUtc.Value;
            }
            foreach (var prop in properties)
            {
                messageToSend.Properties.Add(prop.Key, prop.Value);
            }

            await serviceClient.SendAsync(deviceId, messageToSend);

            await serviceClient.CloseAsync();
        }
        catch (Exception ex)
        {
            using (RunningBackgroundTask log = taskManager.StartTask("WINDOWS_AGENT", "IOT_SENDMESSAGE"))
            {
                taskManager.WriteError(ex, $"Unexpected error for device {deviceId} ({ex.GetType().Name})");
                throw;
            }
        }
    }

    /// <summary>
    /// Never throws to the caller. A missing device, a cancellation or timeout, and any other error
    /// are each written as a warning and turned into a null result. The content must be JSON text
    /// and defaults to an empty object.
    /// </summary>
    public async global::System.Threading.Tasks.Task<CloudToDeviceMethodResult> InvokeMethod(
        string deviceId, string methodName, ITaskManager taskManager, string content = "{}")
    {
        try
        {
            ServiceClient serviceClient = ServiceClient.CreateFromConnectionString(GetConnectionString());
            CloudToDeviceMethod method = new CloudToDeviceMethod(methodName);
            method.SetPayloadJson(content);
            CloudToDeviceMethodResult result = await serviceClient.InvokeDeviceMethodAsync(deviceId, method);
            await serviceClient.CloseAsync();
            return result;
        }
        catch (DeviceNotFoundException ex)
        {
            taskManager.WriteWarning(ex.Message);
            return null;
        }
        catch (OperationCanceledException ex)
        {
            taskManager.WriteWarning(ex.Message);
            return null;
        }
        catch (Exception ex)
        {
            taskManager.WriteWarning($"Unexpected error for device {deviceId} r\n{ex}");
            return null;
        }
    }

    /// <summary>
    /// Opens a registry session for a single twin read. Any error is logged under its own
    /// background task and returns null, so callers must check for null.
    /// </summary>
    public async global::System.Threading.Tasks.Task<Twin> GetTwin(string deviceName, ITaskManager taskManager)
    {
        try
        {
            using (RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString()))
            {
                await registryManager.OpenAsync();
                var deviceTwin = await registryManager.GetTwinAsync(deviceName);
                await registryManager.CloseAsync();
                return deviceTwin;
            }
        }
        catch (Exception ex)
        {
            using (RunningBackgroundTask log = taskManager.StartTask("WINDOWS_AGENT", "IOT_GETTWIN"))
            {
                taskManager.WriteError(ex, "Unexpected error for device " + deviceName + " r\n");
                return null;
            }
        }
    }

    /// <summary>
    /// Reads the twin, overwrites only the listed desired keys, and writes it back with the twin's
    /// ETag. A change made by someone else in between therefore fails the update, and that failure
    /// is only logged. The method returns void, so callers cannot wait for it to finish.
    /// </summary>
    public async void UpdateDesiredProperies(string deviceName, List<TwinProperty> desiredProperties, ITaskManager taskManager)
    {
        try
        {
            using (RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString()))
            {
                await registryManager.OpenAsync();
                var deviceTwin = await registryManager.GetTwinAsync(deviceName);
                foreach (var property in desiredProperties)
                {
                    deviceTwin.Properties.Desired[property.Key] = property.Value;
                }
                await registryManager.UpdateTwinAsync(deviceName, deviceTwin, deviceTwin.ETag);
                await registryManager.CloseAsync();
            }
        }
        catch (Exception ex)
        {
            using (RunningBackgroundTask log = taskManager.StartTask("WINDOWS_AGENT", "IOT_UPDATE_DESIRED_PROPERTIES"))
            {
                taskManager.WriteError(ex, $"Unexpected error for device {deviceName}, properties {JsonConvert.SerializeObject(desiredProperties)} r\n");
            }
        }
    }

    /// <summary>
    /// maxCount is both the query page size and the cap on the devices returned. On any error it
    /// logs and returns null rather than an empty list.
    /// </summary>
    public async Task<IEnumerable<Device>> GetDevices(ITaskManager taskManager, int maxCount = int.MaxValue)
    {
        try
        {
            RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
            await registryManager.OpenAsync();
            // Query pages are read until none remain or maxCount twins are collected. The devices
            // carry only their ids, with no keys or status.
            var query = registryManager.CreateQuery($"select * from devices", maxCount);
            var twins = new List<Twin>();
            while (query.HasMoreResults && twins.Count < maxCount)
                twins.AddRange(await query.GetNextAsTwinAsync());
            var devices = twins.Take(maxCount).Select(twin => new Device(twin.DeviceId));
            await registryManager.CloseAsync();
            return devices;
        }
        catch (Exception ex)
        {
            using (RunningBackgroundTask log = taskManager.StartTask("WINDOWS_AGENT", "IOT_GETDEVICES"))
            {
                taskManager.WriteError(ex, $"Unexpected error r\n");
                return null;
            }
        }

    }

    /// <summary>
    /// Removes the device from the hub and clears its stored IoT name only if the removal finishes
    /// within a minute. The device is marked deleted locally in either case, and any exception is
    /// logged and not rethrown.
    /// </summary>
    public void RemoveDevice(DeviceInfoLite device, ITaskManager taskManager)
    {
        using (RunningBackgroundTask log = taskManager.StartTask("WINDOWS_AGENT", "RemoveDevice"))
        {
            try
            {
                taskManager.Write($"Removing - {device.Id}");
                // The callback runs only after a confirmed hub removal, so a timeout leaves the
                // stored IoT name in place.
                RemoveDeviceFromIot(device.IoTName, taskManager, () => _windowsAgentDataProvider.SetDeviceIoTName(device.Id, null));
                _windowsAgentDataProvider.MarkDeviceAsDeleted(device.Id, true);
                taskManager.Write($"Removed successfully - {device.Id}");
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex, $"Unexpected error r\n");
            }
        }
    }
    /// <summary>
    /// Blocks for up to one minute on the hub removal. Wait returns false on timeout, but a faulted
    /// removal makes Wait throw, which skips the callback and the close step and leaves this
    /// method. An empty name does nothing except write a log line.
    /// </summary>
    private void RemoveDeviceFromIot(string iotName, ITaskManager taskManager, Action success)
    {
        if (string.IsNullOrEmpty(iotName))
        {
            taskManager.Write("RemoveDeviceFromIot - iotName is null or empty.");
        }
        else
        {
            using RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
            taskManager.Write("RegistryManager was created from connection string..");
            if (registryManager.RemoveDeviceAsync(iotName).Wait(TimeSpan.FromMinutes(1)))
            {
                taskManager.Write("RemoveDeviceAsync - success..");
                success?.Invoke();
                taskManager.Write("Clear IoTName - success...");
            }
            else
            {
                taskManager.Write("RemoveDeviceAsync - timout.. Device will be deleted by AzureIoTMessagesTask eventually.");
            }
            try
            {
                // Close errors are only logged, so they cannot undo a removal that has already
                // succeeded.
                registryManager.CloseAsync().Wait();
                taskManager.Write($"CloseAsync - success..");
            }
            catch (Exception ex)
            {
                taskManager.Write("CloseAsync - error: " + ex);
            }
        }
    }

    /// <summary>
    /// Filters the new name and compares it with the old hub name. When they differ in more than a
    /// numeric suffix, it creates a new hub device, copies the old desired properties onto it,
    /// stores its id as the device's IoT name, and returns the new device connection string
    /// together with the old reported properties as JSON. The old hub device is removed last.
    /// </summary>
    public async Task<DeviceRenamedResult> DeviceRenamed(int deviceId, string oldIotName, string newName, ITaskManager taskManager)
    {
        var newNameFiltered = GetFiltredDeviceName(newName);
        // && binds tighter than ||, so there are three alternatives: an exact match, a ".N" suffix
        // and a "-N" suffix. For example, with new name "A", the old name "A.2" becomes "2" after
        // Replace and parses as a number, so the method returns null.
        if (oldIotName == newNameFiltered || oldIotName.StartsWith($"{newNameFiltered}.") && int.TryParse(oldIotName.Replace($"{newNameFiltered}.", ""), out _) ||
            oldIotName.StartsWith($"{newNameFiltered}-") && int.TryParse(oldIotName.Replace($"{newNameFiltered}-", ""), out _))
        {
            return null; //сменилось только имя устройства в ОС - менять ничего не нужно
        }
        var twinOld = await GetTwin(oldIotName, taskManager);
        // May produce a suffixed name such as "A.2" if "A" is already taken. newDevice.Id is
        // therefore the name stored and used from here on.
        var newDevice = await CreateIoTDevice(newNameFiltered, taskManager);
        //сразу перенесём desired-property на новое устройство, чтобы не ждать пока сработает StateSynchronization
        if (twinOld != null)
        {
            // GetTwin returns null on error, and this line relies on the new device's twin being
            // readable straight after creation.
            var twinNew = await GetTwin(newDevice.Id, taskManager);
            foreach (var property in twinOld.Properties.Desired)
            {
                twinNew.Properties.Desired[property.Key] = property.Value;
            }
            using (RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString()))
            {
                await registryManager.OpenAsync();
                // Replacing with the just-read ETag makes the write fail if the new twin changed
                // in the meantime.
                await registryManager.ReplaceTwinAsync(newDevice.Id, twinNew, twinNew.ETag);
                await registryManager.CloseAsync();
            }
        }
        // The new name is stored before the old device is removed, so a failed or timed-out
        // removal still leaves the database pointing at the new device.
        _windowsAgentDataProvider.SetDeviceIoTName(deviceId, newDevice.Id);
        var result = new DeviceRenamedResult
        {
            ConnectionString = BuildDeviceConnectionString(newDevice),
        };
        // Null when the old twin could not be read. The caller then gets only the connection
        // string.
        result.ReportedProperties = twinOld?.Properties?.Reported?.ToJson();
        RemoveDeviceFromIot(oldIotName, taskManager, null);
        return result;
    }

    /// <summary>
    /// One decoded item from a capture blob. Exactly one of Telemetry or DexEvent is set, and
    /// ReadCaptureWindow uses which one is non-null to pick the callback.
    /// </summary>
    private sealed class DeviceCaptureRecord
    {
        public string DeviceId { get; set; }
        public TelemetryInfo Telemetry { get; set; }
        public DeviceDexEventReportItem DexEvent { get; set; }
    }

    /// <summary>
    /// Reads one time window for many devices in one pass over each container, rather than one pass
    /// per device. The callbacks run on the calling thread, one at a time, in no fixed order. A
    /// null or empty name list returns before any configuration is checked.
    /// </summary>
    public void ReadTelemetryAndDexBatch(
        IReadOnlyCollection<string> ioTNames,
        DateTime startDate,
        DateTime endTime,
        Action<string, TelemetryInfo> onTelemetry,
        Action<string, DeviceDexEventReportItem> onDexEvent)
    {
        // Names are matched exactly, so case differences and duplicates collapse only when the
        // strings are identical.
        var deviceSet = new HashSet<string>(ioTNames ?? Array.Empty<string>(), StringComparer.Ordinal);
        if (deviceSet.Count == 0)
            return;

        var storageConnectionString = _connectionString.Storage;
        if (string.IsNullOrEmpty(storageConnectionString))
            throw new InvalidOperationException("Azure Blob Storage connection string is not configured. Set the 'Storage' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        var telemetryContainerName = _connectionString.StorageContainer;
        if (string.IsNullOrEmpty(telemetryContainerName))
            throw new InvalidOperationException("Azure Blob Storage container name is not configured. Set the 'StorageContainer' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        var dexContainerName = string.IsNullOrEmpty(_connectionString.DexEventsContainer)
            ? telemetryContainerName
            : _connectionString.DexEventsContainer;
        // When both kinds share a container, one pass serves both callbacks. Otherwise each
        // container gets its own pass with only its own callback, so no blob is downloaded twice
        // for the same kind.
        bool sameContainer = string.Equals(telemetryContainerName, dexContainerName, StringComparison.OrdinalIgnoreCase);

        ReadCaptureWindow(
            storageConnectionString,
            telemetryContainerName,
            deviceSet,
            startDate,
            endTime,
            onTelemetry,
            sameContainer ? onDexEvent : null);

        if (!sameContainer)
        {
            ReadCaptureWindow(
                storageConnectionString,
                dexContainerName,
                deviceSet,
                startDate,
                endTime,
                onTelemetry: null,
                onDexEvent);
        }
    }

    /// <summary>
    /// Passing null for a callback disables parsing of that kind in ReadCaptureBlobBatch. This
    /// guarantees that the callback invoked below is never the null one. Unlike GetTelemetry, a
    /// container with no root folder yields nothing instead of throwing.
    /// </summary>
    private static void ReadCaptureWindow(
        string connectionString,
        string containerName,
        HashSet<string> ioTNames,
        DateTime startDate,
        DateTime endDate,
        Action<string, TelemetryInfo> onTelemetry,
        Action<string, DeviceDexEventReportItem> onDexEvent)
    {
        var container = new BlobContainerClient(connectionString, containerName);
        var files = EnumerateWindowFiles(container, startDate, endDate);
        var records = files
            .AsParallel()
            .SelectMany(file => ReadCaptureBlobBatch(container, file, ioTNames, onTelemetry != null, onDexEvent != null));
        // The blob downloads run in parallel, but the results are consumed here one at a time. The
        // callbacks therefore never run concurrently with each other.
        foreach (var record in records)
        {
            if (record.Telemetry != null) onTelemetry(record.DeviceId, record.Telemetry);
            else onDexEvent(record.DeviceId, record.DexEvent);
        }
    }

    /// <summary>
    /// Returns an empty list when the container has no root-level folder, using the same
    /// first-prefix rule as GetTelemetry.
    /// </summary>
    private static List<BlobItem> EnumerateWindowFiles(BlobContainerClient container, DateTime date1, DateTime date2)
    {
        var prefix = container.GetBlobsByHierarchy(delimiter: "/").FirstOrDefault(o => o.IsPrefix);
        return prefix == null ? new List<BlobItem>() : EnumerateWindowFiles(container, prefix.Prefix, date1, date2);
    }

    /// <summary>The hour folders of the window under each year folder of the root, and the blobs in them.</summary>
    private static List<BlobItem> EnumerateWindowFiles(BlobContainerClient container, string rootPrefix, DateTime date1, DateTime date2)
    {
        // Each immediate subfolder of the root gets its own set of hour folders, with
        // yyyy/MM/dd/HH/ appended to that subfolder's prefix.
        var yearFolders = container.GetBlobsByHierarchy(delimiter: "/", prefix: rootPrefix).Where(o => o.IsPrefix);
        var folders = new List<(string Folder, bool IsFirstHour, bool IsLastHour)>();
        foreach (var yearFolder in yearFolders)
        {
            // Truncating to the whole hour makes the walk cover every hour the window touches. For
            // example, 10:25 to 12:10 on the same day gives folders for hours 10, 11 and 12. Hour
            // 10 is the first hour because 10:00 <= 10:25, and hour 12 is the last because 13:00 >
            // 12:10. A window inside one hour marks that folder as both first and last.
            var currentDate = date1.Date.AddHours(date1.Hour);
            // The step starts at date1's whole hour, so every hour touched by the window up to
            // date2's hour gets a folder.
            while (currentDate <= date2)
            {
                folders.Add((
                    $"{yearFolder.Prefix}{currentDate.ToString("yyyy/MM/dd/HH/", CultureInfo.InvariantCulture)}",
                    currentDate <= date1,
                    currentDate.AddHours(1) > date2));
                currentDate = currentDate.AddHours(1);
            }
        }
        // The hour folders are listed in parallel, and ToList forces every listing to finish here.
        // Blob names are fetched eagerly, even when the caller reads the blobs lazily.
        return folders.AsParallel().SelectMany(folder =>
        {
            var files = container.GetBlobsByHierarchy(delimiter: "/", prefix: folder.Folder)
                .Where(o => o.IsBlob)
                .Select(o =>
                {
                    int? minute = null;
                    if (folder.IsFirstHour || folder.IsLastHour)
                    {
                        // The minute is taken from the blob's own file name, up to its first '_',
                        // then '.', then '-'. For example, "42.avro" gives 42. A name that does
                        // not parse gives null.
                        if (!int.TryParse(o.Blob.Name.Split(['/']).Last().Split(['_'])
                            .First().Split(['.']).First().Split(['-']).First(), out int minuteInBlob))
                            minute = null;
                        else
                            minute = minuteInBlob;
                    }
                    else
                    {
                        // Hours strictly inside the window keep all of their blobs, so their names
                        // are not parsed at all.
                        minute = 0;
                    }
                    return new { Item = o.Blob, Minute = minute };
                })
                .Where(o =>
                {
                    if (folder.IsFirstHour || folder.IsLastHour)
                    {
                        // In the example above, hour 10 keeps minutes 25 and later and hour 12
                        // keeps minutes up to 10. A null minute makes both lifted comparisons
                        // false, so a blob with an unparsable name is dropped from the first and
                        // last hours.
                        return (!folder.IsFirstHour || o.Minute >= date1.Minute) && (!folder.IsLastHour || o.Minute <= date2.Minute);
                    }
                    return true;
                })
                .Select(o => o.Item)
                .ToArray();
            return files;
        }).ToList();
    }

    /// <summary>
    /// Checks the property before the device, so records this read does not need are skipped
    /// without touching system properties. A record carrying both properties is treated as
    /// telemetry. DEX items are stamped with the record's enqueue time, and null items are dropped
    /// before records are built.
    /// </summary>
    private static IEnumerable<DeviceCaptureRecord> ReadCaptureBlobBatch(
        BlobContainerClient container,
        BlobItem file,
        HashSet<string> ioTNames,
        bool readTelemetry,
        bool readDexEvents)
    {
        using var stream = new MemoryStream();
        container.GetBlobClient(file.Name).DownloadTo(stream);
        stream.Seek(0, SeekOrigin.Begin);
        using var reader = AvroContainer.CreateGenericReader(stream);

        var result = new List<DeviceCaptureRecord>();
        while (reader.MoveNext())
        {
            foreach (var record in reader.Current.Objects.Cast<dynamic>())
            {
                bool hasTelemetry = readTelemetry &&
                    record.Properties.ContainsKey("Telemetry");
                // !hasTelemetry gives telemetry precedence, so a single record never yields both
                // kinds.
                bool hasDexEvent = !hasTelemetry && readDexEvents &&
                    record.Properties.ContainsKey("DexEvent");
                if (!hasTelemetry && !hasDexEvent)
                    continue;

                // The cast needs connectionDeviceId to be a string. A non-string value throws here
                // and fails this blob's read.
                string deviceId = (string)record.SystemProperties["connectionDeviceId"];
                if (!ioTNames.Contains(deviceId))
                    continue;

                string json = Encoding.UTF8.GetString(record.Body);
                if (hasTelemetry)
                {
                    var telemetries = new List<TelemetryInfo>();
                    AppendTelemetryFromJson(json, telemetries);
                    foreach (var telemetry in telemetries.Where(t => t != null))
                    {
                        result.Add(new DeviceCaptureRecord { DeviceId = deviceId, Telemetry = telemetry });
                    }
                    continue;
                }

                var dexItems = new List<DeviceDexEventReportItem>();
                AppendDexEventsFromJson(json, dexItems);
                var enqueuedTime = ReadEnqueuedTimeUtc(record);
                foreach (var dexItem in dexItems.Where(i => i != null))
                {
                    dexItem.ReportedAt = enqueuedTime;
                    result.Add(new DeviceCaptureRecord { DeviceId = deviceId, DexEvent = dexItem });
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Skips leading whitespace and checks for '['. An array body adds each element, while anything
    /// else, including an empty body, goes through the single-object deserializer.
    /// </summary>
    private static void AppendTelemetryFromJson(string json, List<TelemetryInfo> sink)
    {
        int startIndex = 0;
        while (startIndex < json.Length && char.IsWhiteSpace(json[startIndex])) startIndex++;
        if (startIndex < json.Length && json[startIndex] == '[')
        {
            var batch = JsonConvert.DeserializeObject<List<TelemetryInfo>>(json);
            if (batch != null)
                sink.AddRange(batch);
            return;
        }
        sink.Add(JsonConvert.DeserializeObject<TelemetryInfo>(json));
    }

    /// <summary>
    /// Uses the same array-or-object rule as AppendTelemetryFromJson, applied to DEX event items.
    /// </summary>
    private static void AppendDexEventsFromJson(string json, List<DeviceDexEventReportItem> sink)
    {
        int startIndex = 0;
        while (startIndex < json.Length && char.IsWhiteSpace(json[startIndex])) startIndex++;
        if (startIndex < json.Length && json[startIndex] == '[')
        {
            var batch = JsonConvert.DeserializeObject<List<DeviceDexEventReportItem>>(json);
            if (batch != null)
                sink.AddRange(batch);
            return;
        }
        sink.Add(JsonConvert.DeserializeObject<DeviceDexEventReportItem>(json));
    }

    /// <summary>
    /// The dynamic member access throws when the record has no EnqueuedTimeUtc, and the catch turns
    /// that into null. A DateTime with Local or Unspecified kind is converted to UTC. A string is
    /// parsed as UTC when it has no zone, and any other failure also gives null.
    /// </summary>
    private static DateTime? ReadEnqueuedTimeUtc(dynamic record)
    {
        try
        {
            object enqueued = record.EnqueuedTimeUtc;
            if (enqueued == null)
                return null;
            if (enqueued is DateTime dt)
                return dt.Kind == DateTimeKind.Utc ? dt : dt.ToUniversalTime();
            string text = enqueued.ToString();
            if (string.IsNullOrEmpty(text))
                return null;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var parsed)
                ? parsed
                : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Every stats call builds a new client and calls CreateIfNotExists, so the first use creates
    /// the container and each call costs one extra request. It throws when Storage or
    /// StorageContainer is empty.
    /// </summary>
    private BlobContainerClient GetDeviceStatsContainer()
    {
        var storageConnectionString = _connectionString.Storage;
        if (string.IsNullOrEmpty(storageConnectionString))
            throw new InvalidOperationException("Azure Blob Storage connection string is not configured. Set the 'Storage' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        // Device stats share the telemetry container (StorageContainer)
        var containerName = _connectionString.StorageContainer;
        if (string.IsNullOrEmpty(containerName))
            throw new InvalidOperationException("Telemetry storage container is not configured. Set the 'StorageContainer' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");
        var container = new BlobContainerClient(storageConnectionString, containerName);
        container.CreateIfNotExists();
        return container;
    }

    public async Task UploadDeviceStatsJsonAsync(string blobPath, string json)
    {
        var container = GetDeviceStatsContainer();
        var blob = container.GetBlobClient(blobPath);
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
        // overwrite: true replaces any existing blob without a concurrency check.
        // UploadDeviceStatsJsonIfMatchAsync is the guarded variant.
        await blob.UploadAsync(stream, overwrite: true);
    }

    /// <summary>
    /// Returns null for a missing blob. The existence check and the download are separate requests.
    /// </summary>
    public async Task<string> DownloadDeviceStatsJsonAsync(string blobPath)
    {
        var container = GetDeviceStatsContainer();
        var blob = container.GetBlobClient(blobPath);
        if (!await blob.ExistsAsync())
            return null;
        using var stream = new MemoryStream();
        await blob.DownloadToAsync(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// Uses one request and maps a 404 to a result whose Json and ETag are both null. The ETag
    /// returned here is the one to pass to UploadDeviceStatsJsonIfMatchAsync.
    /// </summary>
    public async Task<DeviceStatsJsonRead> DownloadDeviceStatsJsonWithETagAsync(string blobPath)
    {
        var blob = GetDeviceStatsContainer().GetBlobClient(blobPath);
        try
        {
            using var stream = new MemoryStream();
            var response = await blob.DownloadToAsync(stream);
            return new DeviceStatsJsonRead
            {
                Json = Encoding.UTF8.GetString(stream.ToArray()),
                ETag = response.Headers.ETag
            };
        }
        catch (global::Azure.RequestFailedException ex) when (ex.Status == 404)
        {
            return new DeviceStatsJsonRead { Json = null, ETag = null };
        }
    }

    public async Task<bool> UploadDeviceStatsJsonIfMatchAsync(string blobPath, string json, ETag? expectedETag)
    {
        var blob = GetDeviceStatsContainer().GetBlobClient(blobPath);

        // With an ETag the write only succeeds if the blob is unchanged. Without one, IfNoneMatch
        // * makes it succeed only when the blob does not exist yet. A null ETag from a 404 read
        // therefore means "create only".
        var conditions = expectedETag.HasValue
            ? new global::Azure.Storage.Blobs.Models.BlobRequestConditions { IfMatch = expectedETag.Value }
            : new global::Azure.Storage.Blobs.Models.BlobRequestConditions { IfNoneMatch = global::Azure.ETag.All };

        try
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
            await blob.UploadAsync(
                stream,
                new global::Azure.Storage.Blobs.Models.BlobUploadOptions { Conditions = conditions });
            // True means the conditional write took effect. A false result from the catch below
            // tells the caller to re-read and try again.
            return true;
        }
        catch (global::Azure.RequestFailedException ex) when (ex.Status == 412 || ex.Status == 409 || ex.Status == 404)
        {
            // 412 PreconditionFailed = ETag mismatch / blob just appeared
            // 409 Conflict = concurrent write
            // 404 = blob removed between the read and the upload
            return false;
        }
    }

    /// <summary>
    /// The returned names are full blob paths under the prefix, not names relative to it.
    /// </summary>
    public async Task<List<string>> ListDeviceStatsBlobsAsync(string prefix)
    {
        var container = GetDeviceStatsContainer();
        var names = new List<string>();
        await foreach (var item in container.GetBlobsAsync(traits: BlobTraits.None, states: BlobStates.None, prefix: prefix))
        {
            names.Add(item.Name);
        }
        return names;
    }

    public async Task DeleteDeviceStatsBlobAsync(string blobPath)
    {
        var blob = GetDeviceStatsContainer().GetBlobClient(blobPath);
        // A blob that is already gone is not an error.
        await blob.DeleteIfExistsAsync();
    }

    public async Task<int> DeleteDeviceStatsBlobsByPrefixAsync(string prefix)
    {
        var container = GetDeviceStatsContainer();
        int count = 0;
        await foreach (var item in container.GetBlobsAsync(traits: BlobTraits.None, states: BlobStates.None, prefix: prefix))
        {
            var blob = container.GetBlobClient(item.Name);
            await blob.DeleteIfExistsAsync();
            // The count includes every listed blob, including one that DeleteIfExistsAsync found
            // already removed.
            count++;
        }
        return count;
    }

    /// <summary>
    /// Result of DownloadDeviceStatsJsonWithETagAsync. Json and ETag are both null when the blob
    /// does not exist.
    /// </summary>
    public sealed class DeviceStatsJsonRead
    {
        public string Json { get; set; }
        public ETag? ETag { get; set; }
    }
}
