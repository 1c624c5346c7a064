namespace TalleRex.EnterpriseServer.Models
{
    /// <summary>
    /// Bound from the RateLimiting configuration section: a per-user token bucket, a per-IP fixed
    /// window, a global concurrency limit, and a separate profile for MCP tool calls.
    /// </summary>
    public class RateLimitingOptions
    {
        /// <summary>
        /// Name of the configuration section these options are bound from.
        /// </summary>
        public const string SectionName = "RateLimiting";

        public bool Enabled { get; set; } = true;

        public PerUserLimits PerUser { get; set; } = new PerUserLimits();
        public PerIpLimits PerIp { get; set; } = new PerIpLimits();
        public GlobalConcurrencyLimits GlobalConcurrency { get; set; } = new GlobalConcurrencyLimits();
        public McpLimits Mcp { get; set; } = new McpLimits();

        /// <summary>
        /// Retry-After, in seconds, returned with a 429 response.
        /// </summary>
        public int RetryAfterSeconds { get; set; } = 5;
    }

    /// <summary>
    /// Per-user token bucket. Allows a 200-request burst, refilled at 100 tokens per 60-second window.
    /// </summary>
    public class PerUserLimits
    {
        /// <summary>
        /// TokenLimit is the burst size; TokensPerPeriod is added back each
        /// ReplenishmentPeriodSeconds, so a steady 100 requests a minute per user can continue
        /// after the burst.
        /// </summary>
        public int TokenLimit { get; set; } = 200;
        public int TokensPerPeriod { get; set; } = 100;
        public int ReplenishmentPeriodSeconds { get; set; } = 60;
        /// <summary>
        /// Up to this many requests wait for a token; more are rejected with 429.
        /// </summary>
        public int QueueLimit { get; set; } = 10;
    }

    /// <summary>
    /// Per-IP fixed window.
    /// </summary>
    public class PerIpLimits
    {
        /// <summary>
        /// With the defaults an IP gets 30 requests per 60-second window, with 5 more queued.
        /// </summary>
        public int PermitLimit { get; set; } = 30;
        public int WindowSeconds { get; set; } = 60;
        public int QueueLimit { get; set; } = 5;
    }

    /// <summary>
    /// Global concurrency limiter: bounds the process-wide count of in-flight requests.
    /// </summary>
    public class GlobalConcurrencyLimits
    {
        /// <summary>
        /// At most 500 requests run at once across the process and 100 wait; further ones get 429.
        /// </summary>
        public int PermitLimit { get; set; } = 500;
        public int QueueLimit { get; set; } = 100;
    }

    /// <summary>
    /// Rate limits for MCP tool calls, shaped like PerUserLimits.
    /// </summary>
    public class McpLimits
    {
        /// <summary>
        /// Lets MCP limits be turned off alone; whether the top Enabled switch overrides it is
        /// decided by the code that applies these options.
        /// </summary>
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Smaller than the per-user defaults: a 60-call burst refilled at 30 per minute.
        /// </summary>
        public int TokenLimit { get; set; } = 60;
        public int TokensPerPeriod { get; set; } = 30;
        public int ReplenishmentPeriodSeconds { get; set; } = 60;
        public int QueueLimit { get; set; } = 5;
    }
}
