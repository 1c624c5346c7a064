using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Channels;
using Azure.Messaging.EventHubs.Consumer;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Telemetry;

/// <summary>
/// The live telemetry of one TalleRex device, as forwarded to the browser.
/// <see cref="Type"/> is "status", "telemetry", "ping" or "end"; the full JSON for the browser is in
/// <see cref="Line"/>.
/// </summary>
public sealed class TelemetryRelayMessage
{
	public const string StatusType = "status";
	public const string TelemetryType = "telemetry";
	public const string PingType = "ping";
	public const string EndType = "end";

	private TelemetryRelayMessage(string type, string line)
	{
		Type = type;
		Line = line;
	}

	public string Type { get; }

	public string Line { get; }

	public static TelemetryRelayMessage Telemetry(int deviceId, DateTime dateUtc, JToken data)
	{
		var obj = new JObject
		{
			["type"] = TelemetryType,
			["deviceId"] = deviceId,
			["date"] = DateTime.SpecifyKind(dateUtc, DateTimeKind.Utc),
			["data"] = data,
		};
		// Serialized once on creation, so every subscriber gets the same compact string without
		// re-serializing.
		return new TelemetryRelayMessage(TelemetryType, obj.ToString(Formatting.None));
	}

	public static TelemetryRelayMessage Status(bool connected, string message)
	{
		var obj = new JObject
		{
			["type"] = StatusType,
			["connected"] = connected,
			["message"] = message,
		};
		return new TelemetryRelayMessage(StatusType, obj.ToString(Formatting.None));
	}

	public static TelemetryRelayMessage Ping()
	{
		// A constant string avoids building a JObject for each keep-alive.
		return new TelemetryRelayMessage(PingType, "{\"type\":\"ping\"}");
	}

	public static TelemetryRelayMessage End(string reason)
	{
		var obj = new JObject
		{
			["type"] = EndType,
			["reason"] = reason,
		};
		return new TelemetryRelayMessage(EndType, obj.ToString(Formatting.None));
	}
}

/// <summary>
/// One browser session of the relay: it reads the telemetry of the device it was opened for from
/// <see cref="Reader"/> and has to be disposed when the session ends (that releases the device again).
/// </summary>
public sealed class TelemetrySubscription : IDisposable
{
	private readonly Action<TelemetrySubscription> _release;
	private int _disposed;

	internal TelemetrySubscription(int deviceId, Channel<TelemetryRelayMessage> channel, Action<TelemetrySubscription> release)
	{
		DeviceId = deviceId;
		Channel = channel;
		_release = release;
	}

	public int DeviceId { get; }

	internal Channel<TelemetryRelayMessage> Channel { get; }

	public ChannelReader<TelemetryRelayMessage> Reader => Channel.Reader;

	public void Dispose()
	{
		// The exchange makes Dispose idempotent and thread-safe: release runs once even when
		// several callers dispose at the same time.
		if (Interlocked.Exchange(ref _disposed, 1) == 0)
			_release(this);
	}

	/// <summary>
	/// The sequence of the last message a reconnecting stream already has. The relay keeps no history: a new
	/// subscription starts at the latest status, so there is nothing earlier to resume from (the relay controller's
	/// resume line is then not written).
	/// </summary>
	public int LastSequence => 0;

	/// <summary>
	/// Waits up to <paramref name="timeout"/> for a message to read from <see cref="Reader"/>; false when none came in
	/// that window (the relay controller writes a ping then). A completed channel waits the window out too, so that
	/// caller does not spin.
	/// </summary>
	public async Task<bool> WaitToReadAsync(TimeSpan timeout, CancellationToken cancellationToken)
	{
		using var window = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
		window.CancelAfter(timeout);
		try
		{
			if (await Reader.WaitToReadAsync(window.Token).ConfigureAwait(false))
				return true;
			await Task.Delay(Timeout.Infinite, window.Token).ConfigureAwait(false);
		}
		catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
		{
		}
		return false;
	}
}
