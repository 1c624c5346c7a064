using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.MvcWebApi;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// Turns requested changes to Profile settings into Id/Value edits on the settings the profile already
/// holds, and says what it could not apply.
/// <para>
/// Kept apart from the store and from the Graph calls so the decision is checkable without a database.
/// </para>
/// </summary>
internal static class IntuneProfileSettingEdits
{
    /// <summary>The most setting changes one request may carry.</summary>
    internal const int MaxChanges = 200;

    /// <summary>
    /// Applies the changes to a copy of <paramref name="current"/>, in order; a repeated Id and a setting
    /// that cannot hold a value are named, not applied.
    /// </summary>
    internal static (Dictionary<int, string> Declared, List<ProfileSettingNotApplied> NotApplied) Apply(
        Dictionary<int, string> current,
        IEnumerable<IntuneSettingValueChange> changes,
        Func<int, string?> whyNotValid)
    {
        // Works on a copy so the caller's current settings stay untouched when a change is
        // refused.
        var declared = new Dictionary<int, string>(current);
        var notApplied = new List<ProfileSettingNotApplied>();
        var seen = new HashSet<int>();
        void LeaveOut(int id, string why) => notApplied.Add(new ProfileSettingNotApplied { Setting = id.ToString(), Reason = why });

        foreach (var change in changes ?? Enumerable.Empty<IntuneSettingValueChange>())
        {
            if (change is null)
            {
                continue;
            }

            // Only the first mention of an Id is used; every repeat is refused, even when the
            // repeat is a Remove.
            if (!seen.Add(change.SettingId))
            {
                LeaveOut(change.SettingId, "named twice in one request");
            }
            else if (change.Remove)
            {
                // Removing is not checked with whyNotValid, so a setting that cannot hold a value
                // can still be taken out.
                if (!declared.Remove(change.SettingId))
                {
                    LeaveOut(change.SettingId, "the profile does not hold this setting");
                }
            }
            else if (whyNotValid(change.SettingId) is { } never)
            {
                LeaveOut(change.SettingId, never);
            }
            else if (change.Value is null)
            {
                LeaveOut(change.SettingId, "give a Value, or set Remove to take the setting out");
            }
            else
            {
                // A setting the profile did not hold yet is added.
                declared[change.SettingId] = change.Value;
            }
        }

        return (declared, notApplied);
    }

    /// <summary>The setting ids whose value differs between the two declarations, in id order.</summary>
    internal static string[] Differences(IReadOnlyDictionary<int, string> before, IReadOnlyDictionary<int, string> after) =>
        before.Keys.Union(after.Keys).Where(id => !before.TryGetValue(id, out var old) || !after.TryGetValue(id, out var now) || !string.Equals(old, now, StringComparison.Ordinal))
            .OrderBy(id => id).Select(id => id.ToString()).ToArray();

    /// <summary>Fails when reading the profile back shows different settings than those it was asked for.</summary>
    internal static void EnsureSaved(IReadOnlyDictionary<int, string> intended, IReadOnlyDictionary<int, string>? stored, string what)
    {
        // A null read-back is treated as a failed save, not as an empty profile.
        if (stored is null || Differences(intended, stored).Length != 0)
        {
            throw new InvalidOperationException($"The {what} was not saved as asked: reading it back shows different settings. The Audit Log has the error.").Mark(500);
        }
    }

    /// <summary>A request that names nothing at all, or too many settings, is refused outright.</summary>
    internal static void EnsureSomething(IReadOnlyCollection<IntuneSettingValueChange>? changes, bool otherChange)
    {
        // A request with no setting changes passes when it carries some other change.
        if ((changes is null || changes.Count == 0) && !otherChange)
        {
            throw new ArgumentException("Name at least one setting to change.").Mark(400);
        }

        // Checked separately, so a request of 201 changes is refused even when it carries other
        // changes too.
        if (changes is not null && changes.Count > MaxChanges)
        {
            throw new ArgumentException($"At most {MaxChanges} settings per request.").Mark(400);
        }
    }

    /// <summary>The refusal for an id that is not there.</summary>
    internal static Exception NotFound(string what, int id) => new ArgumentException($"No {what} with id {id}.").Mark(400);
}
