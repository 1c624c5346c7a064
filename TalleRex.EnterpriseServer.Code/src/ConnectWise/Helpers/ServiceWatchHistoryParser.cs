using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;

/// <summary>
/// A single status transition on a ticket: the status moved from <see cref="FromStatus"/> to
/// <see cref="ToStatus"/> at <see cref="Date"/>, attributed to <see cref="MemberName"/>.
/// </summary>
public sealed record ServiceWatchStatusTransition(
    string FromStatus,
    string ToStatus,
    DateTimeOffset Date,
    string MemberIdentifier,
    string MemberName);

/// <summary>
/// Walks a ticket's history (JSON-patch revert entries) to reconstruct status transitions.
/// </summary>
public static class ServiceWatchHistoryParser
{
    /// <summary>
    /// Extracts the ordered status transitions from a ticket history.
    /// </summary>
    /// <param name="history">Full ticket history.</param>
    /// <param name="currentStatus">The ticket's current status — the fallback &quot;To&quot; for
    /// the most recent revision whose patch carries a <c>/Status/Name</c> entry.</param>
    /// <param name="currentUpdatedBy">The member who last updated the ticket.</param>
    /// <returns>Transitions (oldest → newest), each attributed to the actor who made the edit at the
    /// moment it happened.</returns>
    public static List<ServiceWatchStatusTransition> GetStatusTransitions(IEnumerable<HistoryItemField>? history, string? currentStatus, string? currentUpdatedBy)
    {
        List<ServiceWatchStatusTransition> transitions = [];

        if (history == null)
        {
            return transitions;
        }

        // Entries without a revert patch carry no status or actor change, so they are dropped;
        // sorting newest first lets the walk undo each edit from the present backwards.
        List<HistoryItemField> revisions = history
            .Where(h => h.RevertPatch != null)
            .OrderByDescending(h => h.Revision)
            .ToList();

        string? currentStatusName = currentStatus;
        // The actor on the ticket right now — used for the final (most recent) segment.
        string? nextActor = currentUpdatedBy;
        string? nextActorName = currentUpdatedBy;

        foreach (HistoryItemField historyItem in revisions)
        {
            // A revert patch holds the value before the edit, so a /Status/Name entry here is the
            // status the ticket left.
            string? previousStatus = ExtractStatusChange(historyItem.RevertPatch);
            var memberInfo = ExtractMemberInfo(historyItem.RevertPatch);

            // Revisions that touch other fields add no transition but can still move the actor
            // cursor below.
            if (previousStatus != null)
            {
                // The status moved from previousStatus → currentStatusName, and the segment that
                // follows (toward the present) was made by nextActor.
                transitions.Add(new ServiceWatchStatusTransition(previousStatus, currentStatusName ?? "Unknown", historyItem.Date, nextActor!, nextActorName!));
                // Step the status cursor back so the next older status change ends at this one's
                // "from" value.
                currentStatusName = previousStatus;
            }

            // Whoever made this edit made the segment that follows it, so step the actor cursor back.
            if (memberInfo.HasValue)
            {
                // Only an /UpdatedBy entry moves the cursor; edits without one keep the actor of
                // the newer segment.
                nextActor = memberInfo.Value.MemberId;
                nextActorName = memberInfo.Value.MemberName;
            }
        }

        // Revisions were walked newest first; reverse to chronological order.
        transitions.Reverse();

        return transitions;
    }

    private static string? ExtractStatusChange(string[] revertPatch)
    {
        if (revertPatch == null || revertPatch.Length == 0)
        {
            return null;
        }

        foreach (string patch in revertPatch)
        {
            try
            {
                // Patch entries that fail to parse are skipped, so one malformed entry does not
                // hide a status change in the others.
                JsonElement json = JsonSerializer.Deserialize<JsonElement>(patch);
                if (json.TryGetProperty("path", out JsonElement pathElement))
                {
                    string? path = pathElement.GetString();
                    // Contains rather than equality, so any path ending in or nesting /Status/Name
                    // matches; the first match wins.
                    if (path?.Contains("/Status/Name") == true && json.TryGetProperty("value", out JsonElement valueElement))
                    {
                        return valueElement.GetString();
                    }
                }
            }
            catch
            {
                continue;
            }
        }

        return null;
    }

    private static (string MemberId, string MemberName)? ExtractMemberInfo(string[] revertPatch)
    {
        if (revertPatch == null || revertPatch.Length == 0)
        {
            return null;
        }

        foreach (string patch in revertPatch)
        {
            try
            {
                JsonElement json = JsonSerializer.Deserialize<JsonElement>(patch);
                if (json.TryGetProperty("path", out JsonElement pathElement))
                {
                    string? path = pathElement.GetString();
                    if (path?.Contains("/UpdatedBy") == true && json.TryGetProperty("value", out JsonElement valueElement))
                    {
                        // The history carries only the updater's name here, so it stands in for
                        // both the identifier and the display name.
                        string memberName = valueElement.GetString()!;
                        return (memberName, memberName);
                    }
                }
            }
            catch
            {
                continue;
            }
        }

        return null;
    }
}
