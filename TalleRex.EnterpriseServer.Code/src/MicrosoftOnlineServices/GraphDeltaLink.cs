namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

using System;
using global::System.Text.RegularExpressions;

/// <summary>
/// Graph "directory object" delta links can expire or stop being supported for certain
/// parameter combinations. Detects error messages that say so, so the caller can fall back
/// to a plain GET in that case.
/// </summary>
internal static class GraphDeltaLink
{
    /// <summary>
    /// Bounds each match so an unusually long or odd message cannot stall the caller; a timeout
    /// throws RegexMatchTimeoutException rather than returning false.
    /// </summary>
    private static readonly TimeSpan RegexTimeout = TimeSpan.FromSeconds(5);

    public static bool IsUnusable(string errorMessage)
    {
        // Null or empty means no known reason to drop the link, so the caller keeps using it.
        if (string.IsNullOrEmpty(errorMessage))
            return false;

        return Regex.IsMatch(errorMessage, "DeltaLink .* is not supported", RegexOptions.IgnoreCase, RegexTimeout) ||
               Regex.IsMatch(errorMessage, "Invalid deltaLink", RegexOptions.IgnoreCase, RegexTimeout);
    }
}
