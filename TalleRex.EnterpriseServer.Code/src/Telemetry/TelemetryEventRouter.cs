/*
 * Filters each IoT Hub event through ordered checks: any subscriber at all, the telemetry flag, a
 * device name, a mapped device id, a subscriber for that id, then valid JSON objects. The first
 * check that fails decides the returned result. SetMap swaps the whole name-to-id map at once
 * while Route reads it concurrently. Plain counters use Interlocked and the unmapped tally uses a
 * lock. TakeCounters returns a snapshot and resets everything for the next period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Telemetry;

/// <summary>
/// Turns the device‑to‑cloud events of the IoT Hub into relayable telemetry: looks up the device, de‑serializes
/// the JSON body, and publishes the result to the <see cref="ITelemetryRelay"/> for the TalleRex device id.
/// Dropped events are counted and handed out by <see cref="TakeCounters"/>, so a bad message
/// never kills the consumer.
/// </summary>
public sealed class TelemetryEventRouter
{
	/// <summary>
	/// Caps how many distinct unmapped names are kept per counters period.
	/// </summary>
	private const int MaxUnmappedNames = 10;

	private readonly ITelemetryRelay _relay;
	private readonly ILogger<TelemetryEventRouter> _logger;

	/// <summary>
	/// The map is only ever replaced, never changed in place, so volatile lets Route see either the
	/// old or the new map whole.
	/// </summary>
	private volatile IReadOnlyDictionary<string, int> _nameToDeviceId = new Dictionary<string, int>();

	private int _received;
	private int _delivered;
	private int _unmappedCount;
	private int _invalid;
	private readonly HashSet<string> _unmapped = new HashSet<string>(StringComparer.Ordinal);
	private readonly object _countersLock = new object();

	public TelemetryEventRouter(ITelemetryRelay relay, ILogger<TelemetryEventRouter> logger)
	{
		_relay = relay;
		_logger = logger;
	}

	public int MappedDevices => _nameToDeviceId.Count;

	public void SetMap(IReadOnlyDictionary<string, int> nameToDeviceId)
	{
		// Null clears the map rather than leaving a null for Route to dereference.
		_nameToDeviceId = nameToDeviceId ?? new Dictionary<string, int>();
	}

	public TelemetryRouteResult Route(string iotDeviceName, bool hasTelemetryProperty, ReadOnlyMemory<byte> body, DateTime enqueuedUtc)
	{
		// Every call counts as received, including ones that return NoSubscribers right below.
		Interlocked.Increment(ref _received);

		// With no subscribers at all, no lookup happens, so unknown devices are not tallied as
		// unmapped.
		if (!_relay.HasSubscribers)
			return TelemetryRouteResult.NoSubscribers;

		if (!hasTelemetryProperty)
			return TelemetryRouteResult.NotTelemetry;

		if (string.IsNullOrEmpty(iotDeviceName))
		{
			_logger.LogWarning("Telemetry relay: an event has no 'iothub-connection-device-id' system property, skipped");
			return TelemetryRouteResult.NoDeviceName;
		}

		if (!_nameToDeviceId.TryGetValue(iotDeviceName, out var deviceId))
		{
			lock (_countersLock)
			{
				// Every miss is counted, but only the first ten distinct names are kept. Repeats
				// of a kept name take no new slot because the set ignores duplicates.
				_unmappedCount++;
				if (_unmapped.Count < MaxUnmappedNames)
					_unmapped.Add(iotDeviceName);
			}
			_logger.LogDebug("Telemetry relay: IoT device '{IotName}' is not mapped to an TalleRex device", iotDeviceName);
			return TelemetryRouteResult.UnknownDevice;
		}

		if (!_relay.IsSubscribed(deviceId))
			return TelemetryRouteResult.NoSubscribers;

		var bodyText = Encoding.UTF8.GetString(body.Span);

		JToken parsed;
		try
		{
			parsed = JToken.Parse(bodyText);
		}
		catch (JsonReaderException e)
		{
			Interlocked.Increment(ref _invalid);
			_logger.LogWarning(e, "Telemetry relay: the telemetry of IoT device '{IotName}' (device {DeviceId}) is not valid JSON: {Json}",
				iotDeviceName, deviceId, bodyText.Length > 300 ? bodyText.Substring(0, 300) + "..." : bodyText);
			return TelemetryRouteResult.InvalidJson;
		}

		// An array keeps only its objects: [{"a":1},5] publishes one message and [1,2] becomes
		// empty and counts as invalid. A non-array body becomes a one-item list, so 42 fails the
		// object check.
		var messages = (parsed is JArray array ? array.Where(t => t is JObject).ToList() : new List<JToken> { parsed });
		if (messages.Count == 0 || messages.Any(s => !(s is JObject)))
		{
			Interlocked.Increment(ref _invalid);
			_logger.LogWarning("Telemetry relay: the telemetry of IoT device '{IotName}' (device {DeviceId}) is not a JSON object", iotDeviceName, deviceId);
			return TelemetryRouteResult.InvalidJson;
		}

		foreach (var data in messages)
			_relay.Publish(deviceId, TelemetryRelayMessage.Telemetry(deviceId, enqueuedUtc, data));

		// Counts events, not messages; an array of three objects adds one.
		Interlocked.Increment(ref _delivered);

		return TelemetryRouteResult.Delivered;
	}

	/// <summary>
	/// Each counter is swapped for zero atomically, so a concurrent increment lands in this
	/// snapshot or the next and is never lost. The lock keeps the unmapped count and names
	/// consistent with each other.
	/// </summary>
	public TelemetryRouteCounters TakeCounters()
	{
		lock (_countersLock)
		{
			var counters = new TelemetryRouteCounters
			{
				Received = Interlocked.Exchange(ref _received, 0),
				Delivered = Interlocked.Exchange(ref _delivered, 0),
				Unmapped = _unmappedCount,
				Invalid = Interlocked.Exchange(ref _invalid, 0),
				UnmappedNames = _unmapped.ToArray(),
			};
			_unmappedCount = 0;
			_unmapped.Clear();
			return counters;
		}
	}
}

public sealed class TelemetryRouteCounters
{
	public int Received { get; set; }
	public int Delivered { get; set; }
	public int Unmapped { get; set; }
	public int Invalid { get; set; }

	public string[] UnmappedNames { get; set; } = Array.Empty<string>();
}
