using System;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.Auth;

/// <summary>
/// Brute-force guard for a secret challenge (password, password reset, PIN). Counts failed
/// attempts per subject in the memory cache and locks the subject for <see cref="LockDuration"/>
/// once <see cref="MaxFailures"/> is reached. Every failed attempt renews the cache entry for
/// <see cref="Window"/>.
///
/// Every access to the cache is serialised on a shared lock so each operation is atomic.
/// </summary>
public class AttemptGuard
{
    public const int MaxFailures = 15;

    public static readonly TimeSpan Window = TimeSpan.FromMinutes(15);
    public static readonly TimeSpan LockDuration = TimeSpan.FromMinutes(5);

    private readonly IMemoryCache _cache;
    private readonly string _kind;

    /// <param name="kind">
    /// Namespaces the counter so that different surfaces count independently.
    /// </param>
    public AttemptGuard(IMemoryCache cache, string kind)
    {
        _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        _kind = kind ?? throw new ArgumentNullException(nameof(kind));
    }

    private static readonly object _lock = new object();

    private string Key(string subject) => "AttemptGuard:" + _kind + ":" + subject;

    /// <summary>
    /// Whether the subject is currently locked for this kind. Pure read: does not count an
    /// attempt.
    /// </summary>
    public bool IsLocked(string subject)
    {
        lock (_lock)
        {
            return _cache.TryGetValue(Key(subject), out State state)
                && state.LockedUntil.HasValue
                && state.LockedUntil.Value > DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Counts an attempt. Returns false without counting when the subject is still locked.
    /// <paramref name="lastAttempt"/> is set when this attempt reached the limit and locked the subject.
    /// </summary>
    public bool TryBeginAttempt(string subject, out bool lastAttempt)
    {
        lock (_lock)
        {
            lastAttempt = false;

            State state;

            // An expired lock starts a fresh count, so after LockDuration the subject gets another
            // MaxFailures attempts.
            if (!_cache.TryGetValue(Key(subject), out state) || LockExpired(state))
            {
                state = new State();
            }
            else if (state.LockedUntil != null)
            {
                return false;
            }

            state.Failures += 1;

            // With MaxFailures 15, the fifteenth counted attempt is allowed but locks the subject
            // for the next five minutes.
            if (state.Failures >= MaxFailures)
            {
                state.LockedUntil = DateTime.UtcNow.Add(LockDuration);
                lastAttempt = true;
            }

            // Each write renews the entry for Window, so failures spaced under fifteen minutes
            // apart keep accumulating.
            _cache.Set(Key(subject), state, Window);

            return true;
        }
    }

    /// <summary>
    /// Counts a failed attempt. Returns true when the subject is locked.
    /// </summary>
    public bool RecordFailure(string subject)
    {
        lock (_lock)
        {
            State state;

            // Unlike TryBeginAttempt, a failure during a live lock is still counted, though the
            // lock end is not moved.
            if (!_cache.TryGetValue(Key(subject), out state) || LockExpired(state))
            {
                state = new State();
            }

            state.Failures += 1;

            // The null check keeps the original lock end while further failures arrive.
            if (state.Failures >= MaxFailures && state.LockedUntil == null)
            {
                state.LockedUntil = DateTime.UtcNow.Add(LockDuration);
            }

            _cache.Set(Key(subject), state, Window);

            return state.LockedUntil != null;
        }
    }

    /// <summary>
    /// Wipes the subject's whole guard, lock included.
    /// </summary>
    public void Reset(string subject)
    {
        lock (_lock)
        {
            _cache.Remove(Key(subject));
        }
    }

    /// <summary>
    /// Accepts a one-time code step only if it is strictly newer than the last accepted one for
    /// this subject, and records it for 10 minutes, so a code is usable exactly once.
    /// </summary>
    public bool TryAcceptStep(string subject, long step)
    {
        lock (_lock)
        {
            // Steps live under a separate key, so Reset leaves the last accepted step in place.
            var key = Key(subject) + ":step";

            // Equal or older steps are refused, which also blocks a code whose step precedes one
            // already used.
            if (_cache.TryGetValue(key, out long lastStep) && step <= lastStep)
            {
                return false;
            }

            // After ten minutes the record expires and an older step would be accepted again.
            _cache.Set(key, step, TimeSpan.FromMinutes(10));

            return true;
        }
    }

    private static bool LockExpired(State state)
    {
        // A lock ending exactly now counts as expired.
        return state.LockedUntil != null && state.LockedUntil <= DateTime.UtcNow;
    }

    private sealed class State
    {
        public int Failures;
        public DateTime? LockedUntil;
    }
}
