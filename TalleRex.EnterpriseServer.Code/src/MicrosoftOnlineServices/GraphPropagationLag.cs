namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

using System;
using global::System.Net;
using global::System.Net.Http;

/// <summary>
/// Detects Microsoft Graph "the resource we just created is not visible yet" responses, which
/// happen when the service is still propagating a write across its partitions.
///
/// Bounded retry loops use these markers to decide "this failure is the known propagation race,
/// worth sleeping out" versus "surface the error".
/// </summary>
internal static class GraphPropagationLag
{
    public static bool IsLikely(Exception e)
    {
        // Walks the whole InnerException chain, since the 404 is often wrapped by an outer
        // exception; a null e returns false.
        for (Exception? current = e; current is not null; current = current.InnerException)
        {
            // A typed 404 status is checked before any message text.
            if (current is HttpRequestException httpEx && httpEx.StatusCode == HttpStatusCode.NotFound)
                return true;

            if (!string.IsNullOrEmpty(current.Message))
            {
                // The text checks are loose: any message that merely mentions "404" or "NotFound"
                // counts, so the retry loop around it must stay bounded.
                if (current.Message.Contains("does not exist", StringComparison.OrdinalIgnoreCase) ||
                    current.Message.Contains("NotFound", StringComparison.OrdinalIgnoreCase) ||
                    current.Message.Contains("404"))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
