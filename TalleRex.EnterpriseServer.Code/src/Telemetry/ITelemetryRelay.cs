using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Telemetry
{
    /// <summary>In-memory telemetry pub/sub plus relay connection status.</summary>
    public interface ITelemetryRelay
    {
        TelemetryRelayStatus Status { get; }
        bool HasSubscribers { get; }
        /// <summary>
        /// Checking this and then subscribing is not atomic. Use the null result of TrySubscribe as
        /// the cap signal.
        /// </summary>
        bool IsSubscribed(int deviceId);

        /// <summary>Atomically checks the device-tunnel cap and subscribes. Returns null when at cap.</summary>
        TelemetrySubscription TrySubscribe(int deviceId);

        /// <summary>Routes a decrypted frame to the right subscriber. Returns how many received it.</summary>
        int Publish(int deviceId, TelemetryRelayMessage message);

        /// <summary>
        /// Status changes made here are among the changes WaitForChangeAsync waits for, along with
        /// changes to the subscription set.
        /// </summary>
        void SetStatus(bool connected, string message);

        /// <summary>
        /// Blocks until the relay status or subscription set changes, or the timeout elapses.
        /// Lets a poll endpoint long-poll instead of hammering the server every second.
        /// </summary>
        Task WaitForChangeAsync(global::System.TimeSpan timeout, CancellationToken cancellationToken);

        /// <summary>Completes every subscriber queue (server slot recycling / shutdown).</summary>
        void CompleteAll();
    }
}
