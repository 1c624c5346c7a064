/*
 * Chooses which subscription a request acts on, refusing ids outside the organization's list.
 */
using System;
using System.Linq;
using TalleRex.Providers.Base.Exceptions;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public static class AzureSubscriptionScope
{
    public const string ForeignSubscriptionMessage = "does not belong to this organization";

    /// <summary>
    /// Throws when the list is null or empty and returns the first id for a blank request.
    /// Otherwise the trimmed request is matched ignoring case and the list's own spelling is
    /// returned, so " ABC " against ["abc"] gives "abc"; no match throws with
    /// ForeignSubscriptionMessage in the text.
    /// </summary>
    public static string Resolve(string[] organizationSubscriptionIds, string requestedSubscriptionId)
    {
        if (organizationSubscriptionIds == null || organizationSubscriptionIds.Length == 0)
        {
            throw new BasePanelException("No Azure subscription resolved for this organization.");
        }

        if (string.IsNullOrWhiteSpace(requestedSubscriptionId))
        {
            return organizationSubscriptionIds[0];
        }

        var requested = requestedSubscriptionId.Trim();
        var match = organizationSubscriptionIds
            .FirstOrDefault(id => string.Equals(id, requested, StringComparison.OrdinalIgnoreCase));

        if (match == null)
        {
            throw new BasePanelException($"Azure subscription '{requested}' {ForeignSubscriptionMessage}.");
        }

        return match;
    }
}
