using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// Decides what a serial number read from the hardware means: a real one, or the placeholder the maker put
/// there instead of leaving it empty. Placeholders count as no serial at all.
/// </summary>
internal static class HardwareSerial
{
    /// <summary>The values a firmware settings table holds instead of a serial when the device is built without one, or was left at its default.</summary>
    private static readonly HashSet<string> Placeholders = new(StringComparer.OrdinalIgnoreCase)
    {
        "System Serial Number", "System Serial", "Serial Number", "Base Board Serial Number", "Chassis Serial Number",
        "Default string", "Default", "To be filled by O.E.M.", "To be filled by OEM", "To Be Filled By O.E.M.",
        "Not Applicable", "Not Specified", "Not Available", "None", "N/A", "NA", "Unknown", "OEM", "INVALID",
    };

    /// <summary>The trimmed serial, or <c>null</c> when there is no real one.</summary>
    public static string? Normalize(string? serial)
    {
        if (string.IsNullOrWhiteSpace(serial))
        {
            return null;
        }

        var trimmed = serial.Trim();
        if (Placeholders.Contains(trimmed))
        {
            return null;
        }

        // Only letters and digits count, so "0-000" and "---" are both treated as absent.
        var digits = trimmed.Where(char.IsLetterOrDigit).ToArray();
        // No letters or digits, or nothing but zeros, reads as absent.
        return digits.Length == 0 || digits.All(c => c == '0') ? null : trimmed;
    }

    /// <summary>Whether the hardware serial is a real one.</summary>
    public static bool IsUsable(string? serial) => Normalize(serial) is not null;
}
