// An admin-initiated per-user action result.


namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorActionResultInfo
    {
        public bool Success { get; set; }
        /// <summary>
        /// Message starts empty rather than null, while ExternalUserId stays null until set.
        /// </summary>
        public string Message { get; set; } = string.Empty;
        public string ExternalUserId { get; set; }
    }
}
