using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// Lists the system accounts that must be skipped when tickets are handed out round-robin.
/// </summary>
public static class ConnectWiseSystemMembers
{
    /// <summary>
    /// This hashed set includes ConnectWise identifiers of members which are considered as
    /// system accounts and need to be omitted in auto assigning (round-robin)
    /// </summary>
    private static readonly HashSet<string> Identifiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "cwmngservice",
        "Workflow",
        "syteracp",
        "Timezest",
        "Email Connector",
        "TopLeft",
        "Portal",
        "CalendarSync"
    };

    /// <summary>
    /// Returns false for null. Matching ignores case, so "workflow" counts the same as "Workflow".
    /// </summary>
    public static bool IsSystemMember(string memberIdentifier)
    {
        return memberIdentifier != null && Identifiers.Contains(memberIdentifier);
    }
}
