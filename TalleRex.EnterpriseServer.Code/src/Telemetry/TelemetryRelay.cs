using System.Collections.Concurrent;
using System.Threading.Channels;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Telemetry;

/// <summary>
/// Hub for the telemetry relay. Each open relay stream is subscribed
/// to one device id; telemetry published for a device is handed to
/// every stream subscribed to it, and changes in the consumer state
/// are fanned out as status messages.
/// </summary>
public sealed class TelemetryRelay : ITelemetryRelay
{
    /// <summary>
    /// Ceiling on concurrent streams. Each holds a buffered channel,
    /// so growth is bounded.
    /// </summary>
    public const int MaxStreams = 100;

    /// <summary>Per-stream buffer between the delivery and send loops.</summary>
    private const int StreamBuffer = 200;

    private readonly object _lock = new();
    private readonly Dictionary<int, List<TelemetrySubscription>> _byDevice = new();
    /// <summary>
    /// Capacity one makes the semaphore a doorbell: any number of changes between waits collapse
    /// into a single wake-up, so waiters must re-read state.
    /// </summary>
    private readonly SemaphoreSlim _changed = new(0, 1);

    private bool _connected;
    private string _message;
    private int _streams;
    private bool _completed;
    /// <summary>
    /// Kept so a stream opened later starts with the latest consumer state instead of waiting for
    /// the next change.
    /// </summary>
    private TelemetryRelayMessage _statusMessage = TelemetryRelayMessage.Status(false, null);

    /// <summary>A snapshot of the consumer state.</summary>
    public TelemetryRelayStatus Status
    {
        get
        {
            lock (_lock)
            {
                return new TelemetryRelayStatus
                {
                    Connected = _connected,
                    Message = _message ?? string.Empty,
                    Streams = _streams,
                    Devices = _byDevice.Count
                };
            }
        }
    }

    /// <summary>True when any stream is open.</summary>
    public bool HasSubscribers
    {
        get
        {
            lock (_lock)
            {
                return _streams > 0;
            }
        }
    }

    /// <summary>True when a live stream is subscribed to a device.</summary>
    public bool IsSubscribed(int deviceId)
    {
        lock (_lock)
        {
            return _byDevice.ContainsKey(deviceId);
        }
    }

    /// <summary>
    /// Registers a new stream for one device id. Returns null when the
    /// relay is shutting down or at the stream ceiling. The new
    /// stream's channel is seeded with the current status.
    /// </summary>
    public TelemetrySubscription TrySubscribe(int deviceId)
    {
        TelemetrySubscription subscription;

        lock (_lock)
        {
            if (_completed || _streams >= MaxStreams)
            {
                return null;
            }

            Channel<TelemetryRelayMessage> channel = Channel.CreateBounded<TelemetryRelayMessage>(new BoundedChannelOptions(StreamBuffer)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                SingleReader = true,
                SingleWriter = false
            });

            subscription = new TelemetrySubscription(deviceId, channel, Release);

            if (!_byDevice.TryGetValue(deviceId, out List<TelemetrySubscription> siblings))
            {
                siblings = new List<TelemetrySubscription>();
                _byDevice[deviceId] = siblings;
            }

            siblings.Add(subscription);
            _streams++;
            // Written inside the lock so a concurrent SetStatus cannot slip between registration
            // and seeding and leave the stream with a stale status first.
            channel.Writer.TryWrite(_statusMessage);
        }

        // Rung outside the lock; waiters woken here take the lock when they re-read Status.
        SignalChange();

        return subscription;
    }

    /// <summary>
    /// Hands a telemetry message to every stream subscribed to the
    /// message's device. Returns how many streams were offered it.
    /// </summary>
    public int Publish(int deviceId, TelemetryRelayMessage message)
    {
        TelemetrySubscription[] targets;

        lock (_lock)
        {
            // Copied under the lock so writes happen outside it and a concurrent Release cannot
            // modify the list mid-iteration.
            targets = _byDevice.TryGetValue(deviceId, out List<TelemetrySubscription> siblings)
                ? siblings.ToArray()
                : Array.Empty<TelemetrySubscription>();
        }

        foreach (TelemetrySubscription subscription in targets)
        {
            subscription.Channel.Writer.TryWrite(message);
        }

        // Counts streams offered the message, not ones that kept it: a full channel drops its
        // oldest entry and a completed one refuses the write.
        return targets.Length;
    }

    /// <summary>
    /// Records the consumer state, and fans a status message out to
    /// every live stream. Unchanged state is a no-op.
    /// </summary>
    public void SetStatus(bool connected, string message)
    {
        TelemetryRelayMessage status;
        TelemetrySubscription[] targets;

        lock (_lock)
        {
            // Ordinal comparison, so a null message equals only null; null and empty count as a
            // change even though Status reports both as empty.
            if (_connected == connected
                && string.Equals(_message, message, StringComparison.Ordinal))
            {
                return;
            }

            _connected = connected;
            _message = message;
            status = _statusMessage = TelemetryRelayMessage.Status(connected, message);
            // All streams get the status regardless of device, unlike Publish, which targets one
            // device.
            targets = _byDevice.Values.SelectMany(l => l).ToArray();
        }

        foreach (TelemetrySubscription subscription in targets)
        {
            subscription.Channel.Writer.TryWrite(status);
        }
    }

    /// <summary>
    /// Waits until the subscriber set changes, or the timeout lapses.
    /// Doorbell only: callers re-read the state rather than tracking
    /// deltas.
    /// </summary>
    public async Task WaitForChangeAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Returns without error on timeout; the wait result is discarded, so callers cannot tell a
        // ring from a lapse.
        await _changed.WaitAsync(timeout, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Completes every stream and refuses new subscriptions.
    /// </summary>
    public void CompleteAll()
    {
        TelemetrySubscription[] targets;

        lock (_lock)
        {
            // Set before completing so TrySubscribe refuses new streams; existing entries stay in
            // the map until each stream's Release removes them.
            _completed = true;
            targets = _byDevice.Values.SelectMany(l => l).ToArray();
        }

        foreach (TelemetrySubscription subscription in targets)
        {
            subscription.Channel.Writer.TryComplete();
        }

        SignalChange();
    }

    private void Release(TelemetrySubscription subscription)
    {
        lock (_lock)
        {
            // The Remove check makes a second release of the same stream a no-op for the count, so
            // _streams never drops twice for it.
            if (_byDevice.TryGetValue(subscription.DeviceId, out List<TelemetrySubscription> siblings)
                && siblings.Remove(subscription))
            {
                _streams--;
                if (siblings.Count == 0)
                {
                    // Empty lists are removed so IsSubscribed and the Devices count reflect only
                    // devices with live streams.
                    _byDevice.Remove(subscription.DeviceId);
                }
            }
        }

        subscription.Channel.Writer.TryComplete();
        SignalChange();
    }

    private void SignalChange()
    {
        // Release fails if the doorbell is already rung; that is the
        // collapse behaviour, not an error.
        try
        {
            _changed.Release();
        }
        catch (SemaphoreFullException)
        {
        }
    }
}
