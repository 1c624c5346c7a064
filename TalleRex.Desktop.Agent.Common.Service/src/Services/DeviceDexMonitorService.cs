/*
 * Watches Windows event log channels for events that configured rules select, turns each match
 * into a report item, and keeps those items in a list that is mirrored to a JSON file in the temp
 * folder. Start reloads that file and loads the rules. It then back-fills events since the last
 * successful sync, or the last seven days, and attaches one live watcher per channel. The history
 * scan, the watcher callbacks and FlushToServer all reach the shared list under one lock, and each
 * change to the list rewrites the file. FlushToServer sends the list in size-capped batches
 * through the IoT service and holds back a small trailing batch until it fills or has waited 30
 * minutes.
 */
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Diagnostics
{
    /// <summary>
    /// The private constructor stops outside code from creating instances, so callers reach the one
    /// shared instance through the Singleton base.
    /// </summary>
    public class DeviceDexMonitorService : Singleton<DeviceDexMonitorService>
    {
        /// <summary>
        /// Look-back window for the history scan when no last sync time has been stored.
        /// </summary>
        private const int DefaultHistoryDays = 7;
        /// <summary>
        /// When the list holds this many items, the oldest one is dropped before each new item is
        /// added.
        /// </summary>
        private const int MaxBufferSize = 5000;
        /// <summary>
        /// The estimated body size counts 2 bytes for the brackets, plus each item's UTF-8 JSON
        /// length, plus 1 byte for its separator.
        /// </summary>
        private const int MaxBatchBodyBytes = 204800; // 200KB
        private const int MaxBatchEvents = 200;
        /// <summary>
        /// A trailing batch smaller than MaxBatchEvents is deferred until this much time has passed
        /// since it was first deferred.
        /// </summary>
        private const int PartialBatchMaxAgeMinutes = 30;

        /// <summary>
        /// Set when a partial batch is first deferred. It is cleared once that batch is sent or the
        /// list empties.
        /// </summary>
        private DateTime? _partialBatchSinceUtc;
        /// <summary>
        /// Null until Start reads the file or AddToBuffer creates the list.
        /// </summary>
        private List<DeviceDexEventReportItem> _buffer;
        private bool _started;
        private DeviceDexEventRule[] _rules;
        private readonly object _lockObj = new object();
        private readonly List<IDisposable> _watchers = new List<IDisposable>();
        private readonly string _bufferPath = Path.Combine(Path.GetTempPath(), "TalleRex.Autopilot.DexEvents.buffer");

        private DeviceDexMonitorService()
        {
        }

        public void Start()
        {
            // Repeated calls are ignored until Stop resets the flag.
            if (_started)
                return;

            Log.Info("DeviceDexMonitorService starting...");
            // The list is restored before the history scan so that the scan can skip records
            // already held from an earlier run.
            _buffer = ReadBuffer();
            _rules = LoadRules();
            Log.Info($"DeviceDexMonitorService loaded {_rules.Length} rules.");

            // The service is still marked started here, so a later ReloadRules that brings in
            // rules can start the watchers.
            if (_rules.Length == 0)
            {
                Log.Warn("DeviceDexMonitorService: no rules configured, service will not monitor events.");
                _started = true;
                return;
            }

            try
            {
                // A failed history scan is logged and does not keep the live watchers from
                // starting.
                ScanHistoricalEvents();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to scan historical events");
            }

            StartWatchers();
            _started = true;
            Log.Info("DeviceDexMonitorService started.");
        }

        /// <summary>
        /// Stop leaves the list in memory and on disk, and a later Start reloads it from the file.
        /// </summary>
        public void Stop()
        {
            Log.Info("DeviceDexMonitorService stopping...");
            StopWatchers();
            _started = false;
            Log.Info("DeviceDexMonitorService stopped.");
        }

        public void ReloadRules()
        {
            if (!_started)
                return;

            try
            {
                var newRules = LoadRules();
                // Comparing the JSON of both arrays detects any change in content or order;
                // identical rules cause no restart.
                if (JsonConvert.SerializeObject(_rules) == JsonConvert.SerializeObject(newRules))
                    return;

                Log.Info("DeviceDexMonitorService: rules changed, restarting watchers...");
                // The old watchers are disposed before the new ones are built, so a channel is
                // never watched twice.
                StopWatchers();
                _rules = newRules;
                StartWatchers();
                Log.Info($"DeviceDexMonitorService: reloaded {_rules.Length} rules.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DeviceDexMonitorService ReloadRules failed");
            }
        }

        private void StartWatchers()
        {
            if (_rules.Length == 0)
                return;

            // Rules are grouped by channel without regard to case, giving one watcher per channel
            // that covers the union of their event IDs. For example, rules for "Application" with
            // 1000 and for "application" with 1000 and 1002 give one watcher on "Application" for
            // 1000 and 1002.
            foreach (var group in _rules.GroupBy(r => r.Channel, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    string channel = group.Key;
                    int[] eventIds = group.SelectMany(r => r.EventIds).Distinct().ToArray();
                    // The query only filters by event ID; provider and level are checked later by
                    // DexEventClassifier in CreateReportItem.
                    string xpath = BuildEventIdXPath(eventIds);

                    var watcher = new EventLogWatcher(new EventLogQuery(channel, PathType.LogName, xpath));
                    // Each handler captures its own channel, so the callback can tag items with
                    // the channel they came from.
                    watcher.EventRecordWritten += (sender, e) => OnEventRecordWritten(e, channel);
                    watcher.Enabled = true;
                    _watchers.Add(watcher);

                    Log.Info("Watcher started for '" + channel + "', EventIDs: " + string.Join(",", eventIds));
                }
                catch (EventLogNotFoundException)
                {
                    // A channel missing on this machine is skipped, and the other channels still
                    // get watchers.
                    Log.Info("Skipping watcher for '" + group.Key + "' — event channel not present on this device.");
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to start watcher for '" + group.Key + "'");
                }
            }
        }

        private void StopWatchers()
        {
            // Only StartWatchers adds to this list, and it adds only EventLogWatcher objects, so
            // the cast below holds.
            foreach (var watcher in _watchers)
            {
                try
                {
                    ((EventLogWatcher)watcher).Enabled = false;
                    watcher.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error disposing event watcher");
                }
            }
            // The list is cleared even when a dispose failed, so a restart builds every watcher
            // fresh.
            _watchers.Clear();
        }

        private void ScanHistoricalEvents()
        {
            DateTime? lastSync = DeviceSettingsHelper.Get<DateTime?>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.DexLastSyncUtcTime);
            // The stored last sync time is written by FlushToServer after a successful send.
            DateTime scanFrom = lastSync ?? DateTime.UtcNow.AddDays(-DefaultHistoryDays);
            Log.Info($"DeviceDexMonitorService scanning historical events from {scanFrom:O}");

            // The keys take the form "channel:recordId", for example "System:4521". They stop the
            // scan from re-adding records that were persisted from a previous run.
            var bufferedKeys = new HashSet<string>();
            lock (_lockObj)
            {
                if (_buffer != null)
                {
                    foreach (var item in _buffer)
                    {
                        if (item.RecordId.HasValue && item.Channel != null)
                            bufferedKeys.Add($"{item.Channel}:{item.RecordId}");
                    }
                }
            }

            int found = 0;
            foreach (var group in _rules.GroupBy(r => r.Channel, StringComparer.OrdinalIgnoreCase))
            {
                string logName = group.Key;
                string xpath = BuildEventIdXPath(group.SelectMany(r => r.EventIds).Distinct().ToArray());
                found += ScanLogHistory(logName, xpath, scanFrom, bufferedKeys);
            }

            Log.Info($"DeviceDexMonitorService historical scan complete: {found} events found.");
        }

        private int ScanLogHistory(string logName, string xpathQuery, DateTime scanFrom, HashSet<string> bufferedKeys)
        {
            int found = 0;
            try
            {
                string timeFilter = $" and TimeCreated[@SystemTime>='{scanFrom:yyyy-MM-ddTHH:mm:ss.fffffffZ}']";
                // The time condition goes inside the closing "]]" of the event-ID query. For
                // example, "*[System[(EventID=1000)]]" becomes "*[System[(EventID=1000) and
                // TimeCreated[@SystemTime>='…']]]".
                string query = xpathQuery.Replace("]]", timeFilter + "]]");

                using (var reader = new EventLogReader(new EventLogQuery(logName, PathType.LogName, query)))
                {
                    EventRecord record;
                    while ((record = reader.ReadEvent()) != null)
                    {
                        using (record)
                        {
                            // A record without a RecordId cannot form a dedup key, so it is not
                            // collected.
                            if (!record.RecordId.HasValue)
                                continue;

                            string key = $"{logName}:{record.RecordId}";
                            if (bufferedKeys.Contains(key))
                                continue;

                            var item = CreateReportItem(record, logName);
                            if (item != null)
                            {
                                AddToBuffer(item);
                                // The new key is recorded so the same record is not added twice
                                // within this scan.
                                bufferedKeys.Add(key);
                                found++;
                            }
                        }
                    }
                }
            }
            catch (EventLogNotFoundException)
            {
                Log.Info("Skipping historical scan for '" + logName + "' — event channel not present on this device.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to scan historical events from " + logName);
            }
            return found;
        }

        private DeviceDexEventRule[] LoadRules()
        {
            // Missing org settings or rules yield an empty array, which leaves monitoring off.
            return Singleton<SystemSettingsService>.Inst.OrgSettings?.DexEventSettings?.Rules ?? Array.Empty<DeviceDexEventRule>();
        }

        /// <summary>
        /// For example, IDs [1000, 1002] give "*[System[(EventID=1000 or EventID=1002)]]".
        /// </summary>
        private static string BuildEventIdXPath(int[] eventIds)
        {
            string conditions = string.Join(" or ", eventIds.Select(id => $"EventID={id}"));
            return "*[System[(" + conditions + ")]]";
        }

        private void OnEventRecordWritten(EventRecordWrittenEventArgs e, string channel)
        {
            try
            {
                // A notification without a record is ignored.
                if (e.EventRecord == null)
                    return;

                using (e.EventRecord)
                {
                    var item = CreateReportItem(e.EventRecord, channel);
                    if (item != null)
                        AddToBuffer(item);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "OnEventRecordWritten (" + channel + ")");
            }
        }

        private DeviceDexEventReportItem CreateReportItem(EventRecord record, string channel)
        {
            int eventId = record.Id;
            // The raw level number is cast straight to DeviceDexEventLevel, and a missing level
            // stays null.
            DeviceDexEventLevel? level = record.Level.HasValue
                ? (DeviceDexEventLevel)record.Level.Value
                : (DeviceDexEventLevel?)null;

            // Events that pass the XPath filter are dropped here when no rule matches their
            // channel, ID, provider and level.
            var rule = DexEventClassifier.Match(_rules, channel, eventId, record.ProviderName, level);
            if (rule == null)
                return null;

            string xml = record.ToXml();
            string applicationName = null;
            string summary = null;

            // Only Application channel events are parsed for an application name; other channels
            // get a generic summary.
            if (string.Equals(channel, "Application", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var doc = XDocument.Parse(xml);
                    // The event XML uses a default namespace, so element lookups must be qualified
                    // with it to match anything.
                    XNamespace ns = doc.Root?.GetDefaultNamespace();
                    // Named Data elements become a name-to-value map. Duplicate names make
                    // ToDictionary throw, which lands in the catch below.
                    var data = doc.Descendants(ns + "Data").ToList()
                        .Where(d => d.Attribute("Name") != null)
                        .ToDictionary(d => d.Attribute("Name").Value, d => d.Value);

                    if (data.Count > 0)
                    {
                        // param1 is preferred over AppName. For example, param1 "Foo.exe", param4
                        // "Bar.dll" and param6 "X" give "<Category>: Foo.exe (module: Bar.dll)
                        // code: X".
                        data.TryGetValue("param1", out applicationName);
                        if (applicationName == null)
                            data.TryGetValue("AppName", out applicationName);

                        data.TryGetValue("param4", out string module);
                        data.TryGetValue("param6", out string code);

                        if (applicationName != null)
                        {
                            summary = rule.Category + ": " + applicationName
                                + (module != null ? " (module: " + module + ")" : "")
                                + (code != null ? " code: " + code : "");
                        }
                    }

                    // Without a name in the data, the Provider element's Name is used, then
                    // record.ProviderName.
                    if (applicationName == null)
                    {
                        applicationName = doc.Descendants(ns + "Provider").FirstOrDefault()?.Attribute("Name")?.Value ?? record.ProviderName;
                        summary = rule.Category + ": " + applicationName;
                    }
                }
                catch (Exception ex)
                {
                    // If parsing fails, the item is still produced, using the provider name or
                    // "Unknown".
                    Log.Warn(ex, "Failed to parse event XML");
                    applicationName = record.ProviderName;
                    summary = rule.Category + ": " + (applicationName ?? "Unknown");
                }
            }
            else
            {
                // For example, this gives "<Category> detected (Event ID 41)".
                summary = $"{rule.Category} detected (Event ID {eventId})";
            }

            return new DeviceDexEventReportItem
            {
                Category = rule.Category,
                Severity = rule.Severity,
                Source = DeviceDexEventSource.WindowsEventLog,
                EventId = eventId,
                Level = level,
                RecordId = record.RecordId,
                Channel = channel,
                Summary = summary ?? rule.Category + " detected",
                Details = xml,
                OccurredAt = record.TimeCreated ?? DateTime.UtcNow,
                ApplicationName = applicationName,
            };
        }

        private void AddToBuffer(DeviceDexEventReportItem item)
        {
            Log.Info("DeviceDexMonitorService AddToBuffer: " + item.Category + " - " + item.Summary);
            // Adding to the list and rewriting the file happen under the lock, so the file matches
            // the list after each add.
            lock (_lockObj)
            {
                if (_buffer == null)
                    _buffer = new List<DeviceDexEventReportItem>();

                if (_buffer.Count >= MaxBufferSize)
                {
                    Log.Warn($"DeviceDexMonitorService buffer full ({MaxBufferSize}), dropping oldest event.");
                    // Index 0 is the earliest added item, because items are only appended.
                    _buffer.RemoveAt(0);
                }

                _buffer.Add(item);
                SaveBuffer();
            }
        }

        /// <summary>
        /// Sends the buffered items in order and removes each batch from the list only after it is
        /// accepted. The first failed send stops the run, and everything unsent stays buffered for
        /// the next call.
        /// </summary>
        public void FlushToServer()
        {
            Log.Info("DeviceDexMonitorService FlushToServer started...");
            try
            {
                DeviceDexEventReportItem[] pending;
                lock (_lockObj)
                {
                    if (_buffer == null || _buffer.Count == 0)
                    {
                        Log.Info("DeviceDexMonitorService FlushToServer: no events to send.");
                        return;
                    }
                    // The snapshot lets sending run outside the lock. Items that arrive during the
                    // send stay in the list for the next flush.
                    pending = _buffer.ToArray();
                }

                // With IoT disabled, nothing is removed, and the items wait in the list and on
                // disk.
                if (!Singleton<AzureIoTService>.Inst.IsIoTEnabled())
                {
                    Log.Info("DeviceDexMonitorService FlushToServer: IoT is not enabled, skipping.");
                    return;
                }

                int sent = 0;
                var batch = new List<DeviceDexEventReportItem>(Math.Min(pending.Length, MaxBatchEvents));
                // Starts at 2 for the JSON array brackets and is reset to 2 after each sent batch.
                int batchBytes = 2;

                bool TryFlushBatch()
                {
                    // An empty batch counts as success.
                    if (batch.Count == 0)
                        return true;

                    if (!Singleton<AzureIoTService>.Inst.SendDexEvents(batch))
                        return false;

                    // Only the items that were actually sent are removed, so items added meanwhile
                    // stay buffered.
                    lock (_lockObj)
                    {
                        foreach (var sentItem in batch)
                            _buffer.Remove(sentItem);
                        SaveBuffer();
                    }

                    sent += batch.Count;
                    batch.Clear();
                    batchBytes = 2;
                    return true;
                }

                bool failed = false;
                foreach (var item in pending)
                {
                    int itemBytes = Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(item)) + 1;
                    // The current batch is closed before adding an item that would push it past
                    // 204800 bytes or 200 items. Because of the Count check, an oversized item
                    // still travels alone in its own batch.
                    if (batch.Count > 0 && (batchBytes + itemBytes > MaxBatchBodyBytes || batch.Count >= MaxBatchEvents))
                    {
                        if (!TryFlushBatch())
                        {
                            failed = true;
                            // The failed batch and every later item stay in the list for the next
                            // flush.
                            break;
                        }
                    }
                    batch.Add(item);
                    batchBytes += itemBytes;
                }

                if (!failed && batch.Count > 0)
                {
                    // A trailing batch that reached 200 items is sent at once.
                    bool isFull = batch.Count >= MaxBatchEvents;
                    DateTime now = DateTime.UtcNow;
                    if (!_partialBatchSinceUtc.HasValue)
                        _partialBatchSinceUtc = now;

                    // For example, if the trailing batch was first deferred at one flush, a flush
                    // 30 or more minutes later sends it even if it holds only a few items.
                    bool isAged = !isFull && (now - _partialBatchSinceUtc.Value).TotalMinutes >= PartialBatchMaxAgeMinutes;
                    if (isFull || isAged)
                    {
                        // The timer is kept when the send fails, so the next flush treats the
                        // batch as aged and tries again.
                        if (TryFlushBatch())
                            _partialBatchSinceUtc = null;
                    }
                    else
                    {
                        Log.Info($"DeviceDexMonitorService FlushToServer: deferring partial batch ({batch.Count} events, "
                            + $"waiting since {_partialBatchSinceUtc.Value:O}); will send once full or after "
                            + $"{PartialBatchMaxAgeMinutes} min.");
                    }
                }

                lock (_lockObj)
                {
                    // An emptied list resets the deferral timer.
                    if (_buffer == null || _buffer.Count == 0)
                        _partialBatchSinceUtc = null;
                }

                // The sync time moves forward only when something was sent, and the next Start
                // scans history from it.
                if (sent > 0)
                    DeviceSettingsHelper.Set<DateTime>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.DexLastSyncUtcTime, DateTime.UtcNow);

                Log.Info($"DeviceDexMonitorService FlushToServer: sent {sent}/{pending.Length} events.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DeviceDexMonitorService FlushToServer failed");
            }
        }

        /// <summary>
        /// A missing, unreadable or null file gives an empty list, and the error is logged instead
        /// of thrown.
        /// </summary>
        private List<DeviceDexEventReportItem> ReadBuffer()
        {
            try
            {
                if (!File.Exists(_bufferPath))
                    return new List<DeviceDexEventReportItem>();

                return JsonConvert.DeserializeObject<List<DeviceDexEventReportItem>>(File.ReadAllText(_bufferPath, Encoding.UTF8))
                    ?? new List<DeviceDexEventReportItem>();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DeviceDexMonitorService ReadBuffer");
                return new List<DeviceDexEventReportItem>();
            }
        }

        private void SaveBuffer()
        {
            try
            {
                // An empty list deletes the file, so a restart does not restore items that were
                // already sent.
                if (_buffer == null || _buffer.Count == 0)
                {
                    if (File.Exists(_bufferPath))
                        File.Delete(_bufferPath);
                    return;
                }

                File.WriteAllText(_bufferPath, JsonConvert.SerializeObject(_buffer), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DeviceDexMonitorService SaveBuffer");
            }
        }
    }
}
