#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Bot;

/// <summary>
/// The indicator-only (egress fence) action list of an MCP server (McpServers/OrganizationMcpServers.IndicatorOnlyActions,
/// migration 4996), as McpServersController stores and reads it.
/// </summary>
public static class McpIndicatorOnlyActions
{
    /// <summary>
    /// Trimmed, blanks dropped, duplicates (case-insensitive) dropped, first spelling and order kept.
    /// </summary>
    public static List<string> Normalize(IEnumerable<string?>? actions)
    {
        var result = new List<string>();
        if (actions == null) return result;
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var a in actions)
        {
            var name = a?.Trim();
            if (!string.IsNullOrEmpty(name) && seen.Add(name)) result.Add(name);
        }
        return result;
    }

    /// <summary>
    /// Null when the (normalized) list can be stored; otherwise the reason, which the controller throws as ArgumentException.
    /// Only the form is checked: an action is one name, without whitespace.
    /// </summary>
    public static string? Validate(IReadOnlyCollection<string>? actions)
    {
        if (actions == null) return null;
        var bad = actions.FirstOrDefault(a => string.IsNullOrWhiteSpace(a) || a.Any(char.IsWhiteSpace));
        return bad == null ? null : $"Invalid indicator-only action '{bad}': an action is a single name without spaces.";
    }

    /// <summary>
    /// The list a server has when none is stored (a null column or one that does not read): empty, no action is
    /// indicator-only by default.
    /// </summary>
    public static List<string> Defaults() => new List<string>();
}
