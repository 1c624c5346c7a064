using System.Text.RegularExpressions;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage
{
    /// <summary>Raw outcome of one Defender API call: HTTP status code, response body, and the Retry-After header when throttled.</summary>
    public class DefenderApiResponse
    {
        public int StatusCode { get; set; }

        public string Content { get; set; }

        /// <summary>Seconds until a throttled call may be retried. Null when no Retry-After header was returned.</summary>
        public int? RetryAfterSeconds { get; set; }

        /// <summary>The path that was fetched.</summary>
        public string RequestPath { get; set; }

        /// <summary>
        /// Any 2xx status counts as success; a throttling status leaves this false, with
        /// RetryAfterSeconds giving the wait.
        /// </summary>
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
    }

    /// <summary>
    /// Pure allowlist check for the read-only Defender paths.
    ///
    /// Graph root:     https://graph.microsoft.com/v1.0/&lt;this path&gt;
    ///   - any security/incidents or security/alerts_v2 path, bare or with an id
    ///     and optional query string
    /// Endpoint root:  https://api.securitycenter.microsoft.com/api/&lt;this path&gt;
    ///   - investigations, investigations/{id}, remediationTasks, indicators,
    ///     machines, machines/findbyip(...), files/{hash}, files/{hash}/stats,
    ///     ips/{address}/stats
    /// </summary>
    public static class DefenderReadPaths
    {
        /// <summary>
        /// The trailing slash matters: GraphRelativeFromNextLink strips exactly this prefix.
        /// </summary>
        public const string GraphRoot = "https://graph.microsoft.com/v1.0/";

        public const string EndpointRoot = "https://api.securitycenter.microsoft.com/api/";

        // Id charset: letters, digits, underscore, colon, hyphen
        private const string IdSegment = "[A-Za-z0-9_:\\-]+";

        /// <summary>
        /// An optional query string may contain no whitespace or "#", which keeps fragments out.
        /// </summary>
        private const string Query = "(\\?[^\\s#]*)?";

        /// <summary>
        /// Anchored at both ends so that nothing may follow the id or the query.
        /// </summary>
        private static readonly Regex GraphPattern = new Regex(
            "^security/(incidents|alerts_v2)(/" + IdSegment + ")?" + Query + "$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Hash segments accept only 40 or 64 hex characters, and the IP stats segment accepts only
        /// hex digits, colons and dots.
        /// </summary>
        private static readonly Regex EndpointPattern = new Regex(
            "^(investigations(/" + IdSegment + ")?|remediationTasks|indicators|machines"
            + "|machines/findbyip\\(ip='[0-9A-Fa-f:.]+',timestamp=[0-9TZ:.\\-]+\\)"
            + "|files/([A-Fa-f0-9]{40}|[A-Fa-f0-9]{64})(/stats)?"
            + "|ips/[0-9A-Fa-f:.]+/stats)" + Query + "$",
            RegexOptions.CultureInvariant);

        public static bool IsAllowedGraphPath(string relativePath)
        {
            // IsSafe runs first and rejects null, which the regex call would not accept.
            return IsSafe(relativePath) && GraphPattern.IsMatch(relativePath);
        }

        public static bool IsAllowedEndpointPath(string relativePath)
        {
            return IsSafe(relativePath) && EndpointPattern.IsMatch(relativePath);
        }

        /// <summary>Strips the Graph root off a paging @odata.nextLink, returning null unless it's a Graph-root URL whose remainder is itself an allowed Graph path - so paging can only ever follow a nextLink that stays inside this same allowlist.</summary>
        public static string GraphRelativeFromNextLink(string nextLink)
        {
            // The ordinal prefix check makes a nextLink on any other host or API version return
            // null.
            if (string.IsNullOrEmpty(nextLink) ||
                !nextLink.StartsWith(GraphRoot, System.StringComparison.Ordinal))
            {
                return null;
            }

            string relative = nextLink.Substring(GraphRoot.Length);

            return IsAllowedGraphPath(relative) ? relative : null;
        }

        private static bool IsSafe(string relativePath)
        {
            // Limits length to 4000 characters and rejects "..", "//" and backslashes before any
            // pattern is tried.
            return !string.IsNullOrEmpty(relativePath)
                   && relativePath.Length <= 4000
                   && relativePath.IndexOf("..", System.StringComparison.Ordinal) < 0
                   && relativePath.IndexOf("//", System.StringComparison.Ordinal) < 0
                   && relativePath.IndexOf('\\') < 0;
        }
    }
}
