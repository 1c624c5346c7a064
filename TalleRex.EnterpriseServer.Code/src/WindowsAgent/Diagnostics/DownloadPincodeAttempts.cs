using System;
using System.Collections.Concurrent;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Counts wrong pincodes per issued download link and locks the link after a handful of them within
/// a time window, so a leaked URL cannot be used to guess the pincode.
///
/// Kept in memory; the counts do not survive a restart.
/// </summary>
internal static class DownloadPincodeAttempts
{
    internal static readonly TimeSpan Window = TimeSpan.FromHours(1);
    internal const int MaxWrongAttempts = 5;

    private static readonly ConcurrentDictionary<Guid, (int Wrong, DateTime FirstAtUtc)> Attempts = new();

    public static bool IsLocked(Guid token)
    {
        // A lock lapses on its own once the window since the first wrong pincode has passed, even
        // before the entry is removed.
        return Attempts.TryGetValue(token, out var entry)
            && DateTime.UtcNow - entry.FirstAtUtc < Window
            && entry.Wrong >= MaxWrongAttempts;
    }

    public static void RecordFailure(Guid token)
    {
        var now = DateTime.UtcNow;
        // The window is fixed from the first failure, not sliding: a failure after an hour
        // restarts the count at 1 rather than adding to it.
        Attempts.AddOrUpdate(
            token,
            _ => (1, now),
            (_, entry) => now - entry.FirstAtUtc >= Window ? (1, now) : (entry.Wrong + 1, entry.FirstAtUtc));

        // Bounded best-effort sweep so attempts against links that never existed do not accumulate.
        if (Attempts.Count > 1000)
        {
            // The sweep only happens above 1000 entries, and removes only entries whose window has
            // passed, so live locks are kept.
            foreach (var key in Attempts.Where(a => now - a.Value.FirstAtUtc >= Window).Select(a => a.Key).ToList())
            {
                Attempts.TryRemove(key, out _);
            }
        }
    }

    /// <summary>
    /// Removing the entry clears both the count and any lock for this link.
    /// </summary>
    public static void Reset(Guid token)
    {
        Attempts.TryRemove(token, out _);
    }
}
