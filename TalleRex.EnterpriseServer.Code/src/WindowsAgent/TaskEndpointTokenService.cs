namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// Names the telemetry relay endpoint reads its token under. No issuer or portal caller names the query
    /// parameter, so the relay controller's own name stands here.
    /// </summary>
    public static class TaskEndpointTokenService
    {
        /// <summary>The query string parameter that carries the token from <see cref="ITelemetryHubTokenService.Issue"/>.</summary>
        public const string QueryParameterName = "token";
    }
}
