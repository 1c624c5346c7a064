// A connector connection whose last sync failed for an authentication reason.


using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// Identifies the failed connection by its id, organization and connector, with readable names
    /// and the error text for display.
    /// </summary>
    public class ConnectorAuthFailure
    {
        public int ConnectionId { get; set; }
        public int OrgItemId { get; set; }
        public string OrganizationName { get; set; } = string.Empty;
        public string ConnectorKey { get; set; } = string.Empty;
        public string ConnectorDisplayName { get; set; } = string.Empty;
        public string ConnectionDisplayName { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to "Authentication", so an instance created without setting Category is already
        /// labeled that way.
        /// </summary>
        public string Category { get; set; } = "Authentication";
    }
}
