using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    /// <summary>
    /// How long one attempt to deliver a diagnostic request may run before it is given up on.
    /// </summary>
    public static class DiagnosticDelivery
    {
        /// <summary>
        /// Together with the grace below, an attempt is only treated as dead 40 minutes after its
        /// recorded deadline is set from this lifetime.
        /// </summary>
        public static readonly TimeSpan AttemptLifetime = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Slack the server allows past the recorded attempt deadline before treating the attempt as dead.
        /// </summary>
        public static readonly TimeSpan AttemptGrace = TimeSpan.FromMinutes(10);

        /// <summary>
        /// How long, from the request's issue time, a pending request without a recorded deadline is
        /// treated as alive.
        /// </summary>
        public static readonly TimeSpan UnrecordedAttemptLifetime = TimeSpan.FromHours(1);

        /// <summary>
        /// How many attempts are made before the request is given up on.
        /// </summary>
        public const int MaxAttempts = 5;

        /// <summary>
        /// How long a request is still worth delivering, measured from when it was issued.
        /// </summary>
        public static readonly TimeSpan DeliveryWindow = TimeSpan.FromDays(7);

        /// <summary>
        /// Where a request is in its life, flattened to the values the rules below look at.
        /// </summary>
        public readonly record struct State(
            DiagnosticBundleStatus Status,
            DateTime? ProgressAtUtc,
            DateTime? CollectedAtUtc,
            DateTime RequestedAtUtc,
            DateTime? AttemptExpiresAtUtc,
            int Attempts);

        /// <summary>The instant after which delivering the request is no longer expected to help.</summary>
        public static DateTime DeliverUntil(DateTime requestedAtUtc) =>
            requestedAtUtc + DeliveryWindow;

        /// <summary>
        /// True while the request has never been picked up: it is still pending, and the agent has
        /// reported neither progress nor a collection for it.
        /// </summary>
        public static bool IsUndelivered(State state) =>
            state.Status == DiagnosticBundleStatus.Pending &&
            state.ProgressAtUtc is null &&
            state.CollectedAtUtc is null;

        /// <summary>
        /// True when another delivery attempt should be made now: the request is undelivered, the last
        /// attempt is dead, the attempt cap is not reached and the delivery window is still open.
        /// </summary>
        public static bool IsDueForAttempt(State state, DateTime nowUtc) =>
            IsUndelivered(state) &&
            LastAttemptIsDead(state, nowUtc) &&
            state.Attempts < MaxAttempts &&
            nowUtc < DeliverUntil(state.RequestedAtUtc);

        /// <summary>
        /// Why the request should now be answered with a notice rather than left to expire.
        ///
        /// Null while there is still a chance of the device collecting.
        /// </summary>
        public static string GiveUpReason(State state, DateTime nowUtc)
        {
            if (!IsUndelivered(state))
            {
                return null;
            }

            // The window is checked before the attempt cap, so a request that is both out of time
            // and out of attempts is reported as out of time.
            if (nowUtc >= DeliverUntil(state.RequestedAtUtc))
            {
                // Casting TotalDays to int prints whole days only; with the 7-day window the text
                // says 7.
                return string.Format(global::System.Globalization.CultureInfo.InvariantCulture,
                    "The device did not come online to collect this within {0} days of the request.",
                    (int)DeliveryWindow.TotalDays);
            }

            // Reaching the cap alone is not enough: the fifth attempt must also be dead, or the
            // device could still be collecting against it.
            if (state.Attempts >= MaxAttempts && LastAttemptIsDead(state, nowUtc))
            {
                return string.Format(global::System.Globalization.CultureInfo.InvariantCulture,
                    "The request was sent to the device {0} times and the collection never started. The agent may be too old to collect against this request.",
                    state.Attempts);
            }

            // A request inside its window with attempts left stays open here, even when
            // IsDueForAttempt is false because the last attempt is still alive.
            return null;
        }

        /// <summary>
        /// Whether the last attempt the server knows of has already given up.
        ///
        /// Reads the recorded attempt deadline where there is one, and otherwise falls back to a longer
        /// timer from the request's own issue time.
        /// </summary>
        private static bool LastAttemptIsDead(State state, DateTime nowUtc) =>
            (state.AttemptExpiresAtUtc ?? state.RequestedAtUtc + UnrecordedAttemptLifetime) + AttemptGrace <= nowUtc;
    }
}
