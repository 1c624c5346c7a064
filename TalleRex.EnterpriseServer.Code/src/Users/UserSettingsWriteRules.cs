/*
 * Classifies user settings names for writes. IsPolicyGroup and IsSelfService split names into two
 * classes, and blank names fall into neither. RequiredPermission maps exactly two names to fixed
 * permission values. All members are static and hold no state, so calls can come in any order.
 */
using System;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users;

// Write-side rules for user settings:
//   * A setting is classified as Policy or "self-service" by its name alone.
//     The IP restrictions group counts as Policy; anything else that does
//     not end with "Policy" is self-service.
//   * Two well-known Policy groups carry their own permission; every other
//     Policy group needs none beyond the caller's access.
public static class UserSettingsWriteRules
{
    public const string WidgetViewSettingsPrefix = "WIDGET_VIEW_SETTINGS_";
    /// <summary>
    /// IsPolicyGroup trims and ignores case when comparing against this, so "
    /// talleRexIPRestrictions " counts as Policy.
    /// </summary>
    public const string IpRestrictionsSettingsName = "TalleRexIPRestrictions";

    // A "Policy" suffix (case-insensitive, surrounding whitespace ignored)
    // marks a Policy group; the IP restrictions group is one as well.
    public static bool IsPolicyGroup(string settingsName)
    {
        // IsSelfService also rejects these names, so null, empty or whitespace-only names are
        // neither Policy nor self-service.
        if (string.IsNullOrWhiteSpace(settingsName))
        {
            return false;
        }

        // Trimming first lets a name with trailing spaces, such as "CreditPolicy  ", still match
        // the suffix.
        var name = settingsName.Trim();
        return name.EndsWith("Policy", StringComparison.OrdinalIgnoreCase)
            || string.Equals(name, IpRestrictionsSettingsName, StringComparison.OrdinalIgnoreCase);
    }

    // Any non-empty name that is not a Policy group is self-service.
    public static bool IsSelfService(string settingsName)
    {
        return !string.IsNullOrWhiteSpace(settingsName) && !IsPolicyGroup(settingsName);
    }

    // The permission a Policy group demands, or null for all other groups.
    public static PeerPerm? RequiredPermission(string settingsName)
    {
        // Unlike IsPolicyGroup, matching here is ordinal with no trimming, so a name that differs
        // from the constant only in case or surrounding spaces yields null.
        if (string.Equals(settingsName, UserSettings.EC_CREDIT_LIMIT_POLICY, StringComparison.Ordinal))
        {
            return (PeerPerm)261;
        }

        if (string.Equals(settingsName, UserSettings.AUTHORIZER_POLICY, StringComparison.Ordinal))
        {
            return (PeerPerm)107;
        }

        return null;
    }
}
