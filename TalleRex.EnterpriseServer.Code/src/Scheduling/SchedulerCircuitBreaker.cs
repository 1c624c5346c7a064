using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Base;
using System;

namespace TalleRex.EnterpriseServer.Code.Scheduling;

/// <summary>
/// Circuit breaker for scheduler operations. Tracks consecutive failures and
/// automatically blocks retries when a persistent failure condition is detected.
/// Uses a three-state model: Closed (normal) → Open (failing, cooldown) → HalfOpen (probing).
/// </summary>
public class SchedulerCircuitBreaker
{
    private readonly object _lock = new();
    private CircuitBreakerState _state;
    private int _consecutiveFailures;
    private DateTime _lastFailureTime = DateTime.MinValue;
    /// <summary>
    /// Shares RecoveryTimeout as its interval, so changing the cooldown also changes how often
    /// warnings are logged.
    /// </summary>
    private DateTime _lastLogTime = DateTime.MinValue;
    private DateTime _halfOpenEnteredTime = DateTime.MinValue;

    /// <summary>
    /// Consecutive failures before opening circuit. Configurable via Scheduler:CircuitBreaker:FailureThreshold. Default: 3.
    /// </summary>
    public int FailureThreshold { get; }

    /// <summary>
    /// Cooldown before transitioning Open → HalfOpen. Configurable via Scheduler:CircuitBreaker:RecoveryTimeoutSeconds. Default: 60s.
    /// </summary>
    public TimeSpan RecoveryTimeout { get; }

    /// <summary>Current circuit breaker state. Thread-safe read.</summary>
    public CircuitBreakerState State
    {
        get { lock (_lock) { return _state; } }
    }

    /// <summary>True when the breaker is Open (blocking requests).</summary>
    public bool IsOpen => State == CircuitBreakerState.Open;

    /// <summary>
    /// Initializes a new instance of <see cref="SchedulerCircuitBreaker"/> from application settings.
    /// </summary>
    /// <param name="configuration">Application configuration for circuit breaker settings.</param>
    public SchedulerCircuitBreaker(IConfiguration configuration)
    {
        IConfigurationSection? section = configuration?.GetSection("Scheduler:CircuitBreaker");
        // Missing or empty settings fall back to the defaults. A null configuration gives the
        // defaults as well.
        FailureThreshold = section?.GetValue<int?>("FailureThreshold") ?? 3;
        int recoverySeconds = section?.GetValue<int?>("RecoveryTimeoutSeconds") ?? 60;
        RecoveryTimeout = TimeSpan.FromSeconds(recoverySeconds);
    }

    /// <summary>
    /// Determines whether a new request should be allowed through the circuit breaker.
    /// Checks Closed/Open/HalfOpen transitions and enforces the single-probe constraint.
    /// </summary>
    /// <returns><c>true</c> if the request is allowed; otherwise <c>false</c>.</returns>
    public bool AllowRequest()
    {
        lock (_lock)
        {
            switch (_state)
            {
                case CircuitBreakerState.Closed:
                    return true;
                case CircuitBreakerState.Open:
                    // The cooldown counts from the most recent failure, and RecordFailure still
                    // stamps the failure time while Open, so failures reported during Open push
                    // the trial attempt further out.
                    if (DateTime.UtcNow - _lastFailureTime >= RecoveryTimeout)
                    {
                        _state = CircuitBreakerState.HalfOpen;
                        _halfOpenEnteredTime = DateTime.UtcNow;
                        return true;
                    }
                    return false;
                case CircuitBreakerState.HalfOpen:
                    // Stays HalfOpen until RecordSuccess or RecordFailure is called. If the probe
                    // never reports back, another probe is let through after each RecoveryTimeout,
                    // so an abandoned probe cannot block the breaker forever.
                    if (DateTime.UtcNow - _halfOpenEnteredTime >= RecoveryTimeout)
                    {
                        _halfOpenEnteredTime = DateTime.UtcNow;
                        return true;
                    }
                    return false;
                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// Records a successful request. Resets failure count and transitions to Closed.
    /// </summary>
    public void RecordSuccess()
    {
        lock (_lock)
        {
            // A single success clears all failures seen so far, so the threshold counts
            // consecutive failures, not total ones.
            _consecutiveFailures = 0;
            _state = CircuitBreakerState.Closed;
        }
    }

    /// <summary>
    /// Records a failed request. Increments failure count and opens circuit if threshold is reached.
    /// </summary>
    public void RecordFailure()
    {
        lock (_lock)
        {
            _consecutiveFailures++;
            _lastFailureTime = DateTime.UtcNow;

            // One failed probe reopens the circuit immediately, whatever the threshold. The count
            // keeps rising here and is cleared only by a success.
            if (_state == CircuitBreakerState.HalfOpen)
            {
                _state = CircuitBreakerState.Open;
                return;
            }

            // Uses >= rather than == so later failures keep the circuit Open. With a threshold of
            // zero or less, the first failure opens it.
            if (_consecutiveFailures >= FailureThreshold)
            {
                _state = CircuitBreakerState.Open;
            }
        }
    }

    /// <summary>
    /// Determines whether a warning log should be emitted. Returns true at most once per recovery timeout period.
    /// </summary>
    /// <returns><c>true</c> if a log should be emitted; otherwise <c>false</c>.</returns>
    public bool ShouldLogWarning()
    {
        lock (_lock)
        {
            // Starting from MinValue makes the first call always return true. With the default of
            // 60 seconds, a call at 10 s and one at 65 s give true then false, and the next true
            // comes at 70 s or later.
            if (DateTime.UtcNow - _lastLogTime >= RecoveryTimeout)
            {
                _lastLogTime = DateTime.UtcNow;
                return true;
            }
            return false;
        }
    }
}
